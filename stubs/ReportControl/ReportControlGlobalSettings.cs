// Replaces the report control's global settings of XtremeReportControl (working replacement for
// CreatePropExchange; the licence text is only kept, since nothing here is licensed).
namespace XtremeReportControl
{
    public class ReportControlGlobalSettings
    {
        public string License { get; set; }

        public PropExchange CreatePropExchange()
        {
            return new PropExchange();
        }
    }

    public class ReportControlGlobalSettingsClass : ReportControlGlobalSettings
    {
    }
}
