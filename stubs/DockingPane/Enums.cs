// Replaces the enums of the docking pane ActiveX control (XtremeDockingPane). Working replacement:
// the directions are followed by AxDockingPane.CreatePane; the others are accepted as they are.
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
}
