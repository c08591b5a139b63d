// Replaces XtremeReportControl's paint manager (plain stand-in): the list draws nothing over an
// empty report, which is what the program asks for by setting an empty NoItemsText.
namespace XtremeReportControl
{
    public class ReportPaintManager
    {
        public string NoItemsText { get; set; }
    }
}
