// Replaces the record types of XtremeReportControl (working replacement): the records the report
// list shows as rows, and their items (one per column index).
using System.Collections;
using System.Collections.Generic;
using AxXtremeReportControl;

namespace XtremeReportControl
{
    public class ReportRecord
    {
        private readonly List<ReportRecordItem> _items = new List<ReportRecordItem>();

        internal ReportRecord()
        {
        }

        public object Tag { get; set; }

        /// <summary>
        /// Shown as a line under the record's row while the control's PreviewMode is on.
        /// </summary>
        public string PreviewText { get; set; }

        /// <summary>
        /// The item at the given index, or null past the last one.
        /// </summary>
        public ReportRecordItem this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : null; }
        }

        internal IEnumerable<ReportRecordItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The row showing the record since its first Populate.
        /// </summary>
        internal ReportRow Row { get; set; }

        public ReportRecordItem AddItem(object value)
        {
            var item = new ReportRecordItem(this, value);
            _items.Add(item);
            return item;
        }

        public void DeleteAll()
        {
            _items.Clear();
        }
    }

    public class ReportRecordItem
    {
        private int? _sortPriority;

        internal ReportRecordItem(ReportRecord record, object value)
        {
            Record = record;
            Value = value;
        }

        public ReportRecord Record { get; }

        public object Value { get; set; }

        /// <summary>
        /// The id of the icon shown with the row (see AxReportControl.AddIcon); -1 for none.
        /// </summary>
        public int Icon { get; set; } = -1;

        public string Tooltip { get; set; }

        /// <summary>
        /// Once set, the rows sort on this number instead of the value (for example a size shown as
        /// text).
        /// </summary>
        public int SortPriority
        {
            get { return _sortPriority ?? 0; }
            set { _sortPriority = value; }
        }

        internal bool HasSortPriority
        {
            get { return _sortPriority.HasValue; }
        }

        /// <summary>
        /// EditItem edits only an editable item.
        /// </summary>
        public bool Editable { get; set; }

        public bool Focusable { get; set; }

        public ReportEditOptions EditOptions { get; private set; }

        public void CreateEditOptions()
        {
            if (EditOptions == null)
            {
                EditOptions = new ReportEditOptions();
            }
        }
    }

    public class ReportEditOptions
    {
        /// <summary>
        /// True selects the whole text when an edit begins; false puts the caret at its end.
        /// </summary>
        public bool SelectTextOnEdit { get; set; } = true;
    }

    /// <summary>
    /// The control's records. Add takes effect at the next Populate, Remove and DeleteAll at once.
    /// </summary>
    public class ReportRecords : IEnumerable<ReportRecord>
    {
        private readonly AxReportControl _owner;
        private readonly List<ReportRecord> _list = new List<ReportRecord>();

        internal ReportRecords(AxReportControl owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public ReportRecord Add()
        {
            var record = new ReportRecord();
            _list.Add(record);
            return record;
        }

        public void Remove(ReportRecord record)
        {
            if (_list.Remove(record))
            {
                _owner.RemoveRow(record);
            }
        }

        public void DeleteAll()
        {
            _list.Clear();
            _owner.RemoveAllRows();
        }

        public IEnumerator<ReportRecord> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
