// Replaces the options and icons of the docking pane ActiveX control (XtremeDockingPane). Plain
// stand-in: this replacement has no floating frames, docking stickers, themes or client area, so
// the options are only kept, and pane captions show no icon.
namespace XtremeDockingPane
{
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
        /// <summary>
        /// Takes no bitmap. Under Mono the int is a truncated pointer: Image.FromHbitmap on it
        /// crashes the runtime, so it is not mapped back.
        /// </summary>
        public void AddBitmap(int hBitmap, int id, XTPImageState state, bool alpha)
        {
        }
    }
}
