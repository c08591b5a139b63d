// Replaces the global settings of the docking pane ActiveX control (XtremeDockingPane). Working
// replacement: it hands out property bags; the licence text is only kept.
namespace XtremeDockingPane
{
    public class DockingPaneGlobalSettings
    {
        public string License { get; set; }

        public PropExchange CreatePropExchange()
        {
            return new PropExchange();
        }
    }

    public class DockingPaneGlobalSettingsClass : DockingPaneGlobalSettings
    {
    }
}
