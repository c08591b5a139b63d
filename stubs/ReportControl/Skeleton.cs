// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using XtremeReportControl;

namespace XtremeReportControl
{
    [Flags]
    public enum XTPReportColumnOrderChangedReason
    {
        xtpGridOrderChangedHide = 0x1,
        xtpColumnRemoved = xtpGridOrderChangedHide,
        xtpGridOrderChangedDrop = 0x2,
        xtpColumnReorder = xtpGridOrderChangedDrop,
        xtpGridOrderChangedVisible = 0x4,
        xtpGridOrderChangedShow = xtpGridOrderChangedVisible,
        xtpColumnShown = xtpGridOrderChangedVisible,
        xtpGridOrderChangedSort = 0x8,
        xtpColumnSort = xtpGridOrderChangedSort,
        xtpColumnAdded = 0x10
    }

    [Flags]
    public enum XTPReportDragDrop
    {
        xtpReportAllowDrop = 0x1,
        xtpReportAllowDrag = 0x2
    }

    public enum OLEDropConstants
    {
        xtpOLEDropNone = 0,
        xtpOLEDropManual = 1
    }

    public class PropExchange
    {
        public object Value { get; set; }
        public void CreateAsXML(bool loading, string section) { throw new NotImplementedException(); }
        public void ExchangeInt(string name, ref int value, int defaultValue) { throw new NotImplementedException(); }
    }

    public class ReportControlGlobalSettings
    {
        public string License { get; set; }
        public PropExchange CreatePropExchange() { return new PropExchange(); }
    }

    public class ReportControlGlobalSettingsClass : ReportControlGlobalSettings
    {
    }

    public class ReportColumn
    {
        public bool Visible { get; set; }
        public bool AllowRemove { get; set; }
        public bool SortAscending { get; set; }
    }

    public class ReportEditOptions
    {
        public bool SelectTextOnEdit { get; set; }
    }

    public class ReportRecordItem
    {
        public object Value { get; set; }
        public int Icon { get; set; }
        public string Tooltip { get; set; }
        public int SortPriority { get; set; }
        public ReportRecord Record { get; internal set; }
        public bool Editable { get; set; }
        public bool Focusable { get; set; }
        public ReportEditOptions EditOptions { get; private set; }
        public void CreateEditOptions() { EditOptions = new ReportEditOptions(); }
    }

    public class ReportRecord
    {
        public object Tag { get; set; }
        public string PreviewText { get; set; }
        public ReportRecordItem this[int index] { get { throw new NotImplementedException(); } }
        public ReportRecordItem AddItem(object value) { throw new NotImplementedException(); }
        public void DeleteAll() { throw new NotImplementedException(); }
    }

    public class ReportRow
    {
        public ReportRecord Record { get; internal set; }
        public bool Selected { get; set; }
    }

    public class ReportColumns
    {
        public ReportColumn Add(int itemIndex, string caption, int width, bool resizable) { throw new NotImplementedException(); }
    }

    public class ReportColumnOrder
    {
        public void Add(ReportColumn column) { throw new NotImplementedException(); }
    }

    public class ReportRecords : List<ReportRecord>
    {
    }

    public class ReportRows : List<ReportRow>
    {
    }

    public class ReportSelectedRows
    {
        public int Count { get { throw new NotImplementedException(); } }
        public IList<ReportRow> Row { get { throw new NotImplementedException(); } }
    }

    public class ReportPaintManager
    {
        public string NoItemsText { get; set; }
    }
}

namespace AxXtremeReportControl
{
    public class _DReportControlEvents_RowDblClickEvent { }
    public delegate void _DReportControlEvents_RowDblClickEventHandler(object sender, _DReportControlEvents_RowDblClickEvent e);
    public class _DReportControlEvents_ColumnOrderChangedExEvent { public XTPReportColumnOrderChangedReason reason; }
    public delegate void _DReportControlEvents_ColumnOrderChangedExEventHandler(object sender, _DReportControlEvents_ColumnOrderChangedExEvent e);
    public class _DReportControlEvents_BeginEditEvent { public ReportRecordItem item; }
    public delegate void _DReportControlEvents_BeginEditEventHandler(object sender, _DReportControlEvents_BeginEditEvent e);
    public class _DReportControlEvents_EditCanceledEvent { public ReportRecordItem item; }
    public delegate void _DReportControlEvents_EditCanceledEventHandler(object sender, _DReportControlEvents_EditCanceledEvent e);
    public class _DReportControlEvents_BeginDragEvent { }
    public delegate void _DReportControlEvents_BeginDragEventHandler(object sender, _DReportControlEvents_BeginDragEvent e);
    public class _DReportControlEvents_KeyDownEvent { public short keyCode; }
    public delegate void _DReportControlEvents_KeyDownEventHandler(object sender, _DReportControlEvents_KeyDownEvent e);
    public class _DReportControlEvents_OLEDragOverEvent { public int effect; }
    public delegate void _DReportControlEvents_OLEDragOverEventHandler(object sender, _DReportControlEvents_OLEDragOverEvent e);
    public class _DReportControlEvents_ValueChangedEvent { public ReportColumn column; public ReportRecordItem item; }
    public delegate void _DReportControlEvents_ValueChangedEventHandler(object sender, _DReportControlEvents_ValueChangedEvent e);
    public class _DReportControlEvents_ValueChangingEvent { public object newValue; public bool cancel; public ReportRecordItem item; }
    public delegate void _DReportControlEvents_ValueChangingEventHandler(object sender, _DReportControlEvents_ValueChangingEvent e);

    public class AxReportControl : Control, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public AxHost.State OcxState { get; set; }

        public event _DReportControlEvents_RowDblClickEventHandler RowDblClick;
        public event _DReportControlEvents_ColumnOrderChangedExEventHandler ColumnOrderChangedEx;
        public event _DReportControlEvents_BeginEditEventHandler BeginEdit;
        public event _DReportControlEvents_EditCanceledEventHandler EditCanceled;
        public event _DReportControlEvents_BeginDragEventHandler BeginDrag;
        public event _DReportControlEvents_KeyDownEventHandler KeyDownEvent;
        public event _DReportControlEvents_OLEDragOverEventHandler OLEDragOver;
        public event _DReportControlEvents_ValueChangedEventHandler ValueChanged;
        public event _DReportControlEvents_ValueChangingEventHandler ValueChanging;
        public event EventHandler SelectionChanged;

        public ReportColumns Columns { get; } = new ReportColumns();
        public ReportColumnOrder SortOrder { get; } = new ReportColumnOrder();
        public ReportColumnOrder GroupsOrder { get; } = new ReportColumnOrder();
        public bool MultipleSelection { get; set; }
        public bool PreviewMode { get; set; }
        public ReportPaintManager PaintManager { get; } = new ReportPaintManager();
        public ReportRecords Records { get; } = new ReportRecords();
        public ReportRows Rows { get; } = new ReportRows();
        public ReportSelectedRows SelectedRows { get; } = new ReportSelectedRows();
        public ReportRow FocusedRow { get; set; }
        public int InplaceEditHwnd { get { throw new NotImplementedException(); } }
        public OLEDropConstants OLEDropMode { get; set; }
        public void Populate() { throw new NotImplementedException(); }
        public void EditItem(ReportRow row, ReportColumn column) { throw new NotImplementedException(); }
        public void EnableDragDrop(string clipboardFormat, XTPReportDragDrop flags) { throw new NotImplementedException(); }
        public void UpdateRecord(ReportRecord record, bool updateChildren) { throw new NotImplementedException(); }
        public void DoPropExchange(PropExchange propExchange) { throw new NotImplementedException(); }
    }
}
