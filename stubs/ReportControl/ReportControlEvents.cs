// Replaces the event delegates and event-argument classes of AxXtremeReportControl (working
// replacement). The argument classes carry public lower-case fields, as the handlers read them.
using XtremeReportControl;

namespace AxXtremeReportControl
{
    public class _DReportControlEvents_RowDblClickEvent
    {
    }

    public delegate void _DReportControlEvents_RowDblClickEventHandler(object sender, _DReportControlEvents_RowDblClickEvent e);

    public class _DReportControlEvents_ColumnOrderChangedExEvent
    {
        public XTPReportColumnOrderChangedReason reason;
    }

    public delegate void _DReportControlEvents_ColumnOrderChangedExEventHandler(object sender, _DReportControlEvents_ColumnOrderChangedExEvent e);

    public class _DReportControlEvents_BeginEditEvent
    {
        public ReportRecordItem item;
    }

    public delegate void _DReportControlEvents_BeginEditEventHandler(object sender, _DReportControlEvents_BeginEditEvent e);

    public class _DReportControlEvents_EditCanceledEvent
    {
        public ReportRecordItem item;
    }

    public delegate void _DReportControlEvents_EditCanceledEventHandler(object sender, _DReportControlEvents_EditCanceledEvent e);

    public class _DReportControlEvents_BeginDragEvent
    {
    }

    public delegate void _DReportControlEvents_BeginDragEventHandler(object sender, _DReportControlEvents_BeginDragEvent e);

    public class _DReportControlEvents_KeyDownEvent
    {
        public short keyCode;
    }

    public delegate void _DReportControlEvents_KeyDownEventHandler(object sender, _DReportControlEvents_KeyDownEvent e);

    public class _DReportControlEvents_OLEDragOverEvent
    {
        /// <summary>The drop effect (a DragDropEffects value); 0 refuses the drop.</summary>
        public int effect;
    }

    public delegate void _DReportControlEvents_OLEDragOverEventHandler(object sender, _DReportControlEvents_OLEDragOverEvent e);

    public class _DReportControlEvents_ValueChangedEvent
    {
        public ReportColumn column;
        public ReportRecordItem item;
    }

    public delegate void _DReportControlEvents_ValueChangedEventHandler(object sender, _DReportControlEvents_ValueChangedEvent e);

    /// <summary>
    /// Raised before an in-place edit is stored: item.Value still holds the old value, newValue the
    /// text typed. Setting cancel refuses it, and the edit ends as cancelled.
    /// </summary>
    public class _DReportControlEvents_ValueChangingEvent
    {
        public ReportRecordItem item;
        public object newValue;
        public bool cancel;
    }

    public delegate void _DReportControlEvents_ValueChangingEventHandler(object sender, _DReportControlEvents_ValueChangingEvent e);

    /// <summary>
    /// Raised when the user right-clicks the list: x and y are screen coordinates, header tells
    /// whether the click was on the column headers. The keyboard menu key does not raise it.
    /// </summary>
    public class _DReportControlEvents_ContextMenuEvent
    {
        public int x;
        public int y;
        public bool header;
    }

    public delegate void _DReportControlEvents_ContextMenuEventHandler(object sender, _DReportControlEvents_ContextMenuEvent e);
}
