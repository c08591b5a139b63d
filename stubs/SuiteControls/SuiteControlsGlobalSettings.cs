// Replaces the XtremeSuiteControls global settings (plain stand-in): it only keeps the licence
// text the program hands it, since no suite control is used.
namespace XtremeSuiteControls
{
    public class SuiteControlsGlobalSettings
    {
        public string License { get; set; }
    }

    public class SuiteControlsGlobalSettingsClass : SuiteControlsGlobalSettings
    {
    }
}
