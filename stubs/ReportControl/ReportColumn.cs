// Replaces the column types of XtremeReportControl (working replacement): the columns of the report
// list, and the column lists that sort and group its rows.
using System.Collections;
using System.Collections.Generic;
using AxXtremeReportControl;

namespace XtremeReportControl
{
    public class ReportColumn
    {
        private readonly AxReportControl _owner;
        private bool _visible = true;

        internal ReportColumn(AxReportControl owner, int itemIndex, string caption, int width)
        {
            _owner = owner;
            ItemIndex = itemIndex;
            Caption = caption;
            Width = width;
        }

        /// <summary>
        /// The index of the record item this column shows.
        /// </summary>
        public int ItemIndex { get; }

        public string Caption { get; }

        /// <summary>
        /// A relative width: the visible columns share the list's width in proportion to it.
        /// </summary>
        public int Width { get; internal set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    _owner.OnColumnsChanged();
                }
            }
        }

        /// <summary>
        /// False: the column chooser does not offer to hide the column.
        /// </summary>
        public bool AllowRemove { get; set; } = true;

        public bool SortAscending { get; set; } = true;

        /// <summary>
        /// Takes a stored layout; the control lays its columns out again once all are loaded.
        /// </summary>
        internal void Load(int width, bool visible, bool sortAscending)
        {
            Width = width;
            _visible = visible;
            SortAscending = sortAscending;
        }
    }

    /// <summary>
    /// Every column, in display order.
    /// </summary>
    public class ReportColumns : IEnumerable<ReportColumn>
    {
        private readonly AxReportControl _owner;

        internal ReportColumns(AxReportControl owner)
        {
            _owner = owner;
        }

        internal List<ReportColumn> List { get; } = new List<ReportColumn>();

        /// <summary>
        /// Adds a visible column at the end. Every column can be resized, so resizable is not kept.
        /// </summary>
        public ReportColumn Add(int itemIndex, string caption, int width, bool resizable)
        {
            var column = new ReportColumn(_owner, itemIndex, caption, width);
            List.Add(column);
            _owner.OnColumnsChanged();
            return column;
        }

        /// <summary>
        /// The column showing the given record item, or null.
        /// </summary>
        public ReportColumn Find(int itemIndex)
        {
            return List.Find(c => c.ItemIndex == itemIndex);
        }

        public IEnumerator<ReportColumn> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The columns that sort (or group) the rows, first key first. Changes show at the next Populate.
    /// </summary>
    public class ReportColumnOrder : IEnumerable<ReportColumn>
    {
        internal List<ReportColumn> List { get; } = new List<ReportColumn>();

        public void Add(ReportColumn column)
        {
            List.Add(column);
        }

        public void DeleteAll()
        {
            List.Clear();
        }

        public IEnumerator<ReportColumn> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
