// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using XtremeDockingPane;

namespace XtremeDockingPane
{
    public enum DockingDirection
    {
        DockLeftOf,
        DockRightOf,
        DockTopOf,
        DockBottomOf
    }

    public enum DockingPaneKeyboardNavigate
    {
        xtpPaneKeyboardUnused,
        xtpPaneKeyboardUseAll
    }

    public enum VisualTheme
    {
        ThemeDefault,
        ThemeOffice2007
    }

    public enum XTPImageState
    {
        xtpImageNormal
    }

    public class PropExchange
    {
        public object Value { get; set; }
        public void CreateAsXML(bool loading, string section) { throw new NotImplementedException(); }
        public void ExchangeInt(string name, ref int value, int defaultValue) { throw new NotImplementedException(); }
    }

    public class DockingPaneGlobalSettings
    {
        public string License { get; set; }
        public PropExchange CreatePropExchange() { return new PropExchange(); }
    }

    public class DockingPaneGlobalSettingsClass : DockingPaneGlobalSettings
    {
    }

    public class Pane
    {
        public int Id { get; internal set; }
        public int Handle { get; set; }
        public string Title { get; set; }
        public int IconId { get; set; }
        public bool Closed { get; set; }
    }

    public class DockingPaneLayout
    {
        public void DoPropExchange(PropExchange propExchange) { throw new NotImplementedException(); }
    }

    public class DockingPaneOptions
    {
        public bool AlphaDockingContext { get; set; }
        public bool ShowDockingContextStickers { get; set; }
        public bool ShowCaptionMaximizeButton { get; set; }
        public bool ThemedFloatingFrames { get; set; }
        public bool LunaColors { get; set; }
        public string FloatingFrameCaption { get; set; }
        public bool HideClient { get; set; }
    }

    public class DockingPaneIcons
    {
        public void AddBitmap(int hBitmap, int id, XTPImageState state, bool alpha) { throw new NotImplementedException(); }
    }
}

namespace AxXtremeDockingPane
{
    public class _DDockingPaneEvents_AttachPaneEvent
    {
        public Pane item;
    }

    public delegate void _DDockingPaneEvents_AttachPaneEventHandler(object sender, _DDockingPaneEvents_AttachPaneEvent e);

    public class AxDockingPane : Control, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public AxHost.State OcxState { get; set; }
        public event _DDockingPaneEvents_AttachPaneEventHandler AttachPaneEvent;
        public DockingPaneOptions Options { get; } = new DockingPaneOptions();
        public DockingPaneIcons Icons { get; } = new DockingPaneIcons();
        public VisualTheme VisualTheme { get; set; }
        public void EnableKeyboardNavigate(DockingPaneKeyboardNavigate mode) { }
        public Pane CreatePane(int id, int width, int height, DockingDirection direction, Pane neighbour) { throw new NotImplementedException(); }
        public Pane FindPane(int id) { throw new NotImplementedException(); }
        public DockingPaneLayout CreateLayout() { throw new NotImplementedException(); }
        public void SetLayout(DockingPaneLayout layout) { throw new NotImplementedException(); }
        public void GetLayout(DockingPaneLayout layout) { throw new NotImplementedException(); }
        public void RecalcLayout() { throw new NotImplementedException(); }
    }
}
