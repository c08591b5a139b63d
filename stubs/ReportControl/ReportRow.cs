// Replaces the row types of XtremeReportControl (working replacement): the rows the report list
// shows, one per record, in display order.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AxXtremeReportControl;

namespace XtremeReportControl
{
    public class ReportRow
    {
        private readonly AxReportControl _owner;

        internal ReportRow(AxReportControl owner, ReportRecord record)
        {
            _owner = owner;
            Record = record;
        }

        public ReportRecord Record { get; }

        public bool Selected
        {
            get { return Item.Selected; }
            set { _owner.SelectRow(this, value); }
        }

        /// <summary>
        /// The list item showing the row, and the one showing its preview line (or null).
        /// </summary>
        internal ListViewItem Item { get; set; }

        internal ListViewItem PreviewItem { get; set; }
    }

    public class ReportRows : IEnumerable<ReportRow>
    {
        internal List<ReportRow> List { get; } = new List<ReportRow>();

        public IEnumerator<ReportRow> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ReportSelectedRows
    {
        private readonly ReportRows _rows;

        internal ReportSelectedRows(ReportRows rows)
        {
            _rows = rows;
        }

        public int Count
        {
            get { return Row.Count; }
        }

        /// <summary>
        /// The selected rows in display order.
        /// </summary>
        public IList<ReportRow> Row
        {
            get { return _rows.List.FindAll(r => r.Selected); }
        }
    }
}
