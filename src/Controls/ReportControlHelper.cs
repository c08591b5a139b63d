using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian.Core.Drawing;
using XtremeReportControl;

namespace Librarian.Controls
{
    /// <summary>
    /// Runs a pane's report list: keeps its records by key (each record's Tag), remembers what
    /// changed until the next Populate, and opens the pane's context menu and column chooser.
    /// </summary>
    public class ReportControlHelper<T>
    {
        public enum ContextMenuZoneType
        {
            /// <summary>The menu was not opened by a right-click over the rows.</summary>
            DoNotShow,
            /// <summary>A right-click over the rows, or the empty space under them, opened it.</summary>
            Rows
        }

        private readonly AxReportControl _control;
        private readonly Dictionary<T, ReportRecord> _records = new Dictionary<T, ReportRecord>();
        private readonly HashSet<ReportRecord> _changed = new HashSet<ReportRecord>();
        private ContextMenuStrip _menu;
        private ToolStripMenuItem _fieldsMenu;
        private int _secondarySortOrder = -1;
        private bool _secondarySortAscending = true;

        public ReportControlHelper(AxReportControl control)
        {
            _control = control;
            _control.ContextMenuRequested += control_ContextMenuRequested;
            _control.ColumnOrderChangedEx += control_ColumnOrderChangedEx;
        }

        /// <summary>
        /// The keys of the selected rows, in display order.
        /// </summary>
        public List<T> Selection
        {
            get { return _control.SelectedRows.Row.Select(r => (T)r.Record.Tag).ToList(); }
        }

        /// <summary>
        /// Where the context menu being opened was asked for; DoNotShow outside a right-click on the
        /// rows.
        /// </summary>
        public ContextMenuZoneType ContextMenuZone { get; private set; }

        /// <summary>
        /// True from the first record added, deleted or changed until the next Populate.
        /// </summary>
        public bool IsUpdating { get; private set; }

        /// <summary>
        /// The column index that sorts rows after the column the user sorts by, or -1 for none.
        /// </summary>
        public int SecondarySortOrder
        {
            set { _secondarySortOrder = value; }
        }

        public bool SecondarySortAscending
        {
            set { _secondarySortAscending = value; }
        }

        /// <summary>
        /// The menu opens on a right-click over the rows.
        /// </summary>
        public void AttachContextMenu(ContextMenuStrip menu)
        {
            _menu = menu;
        }

        /// <summary>
        /// Fills the submenu with every column, checked while it shows; choosing one shows or hides
        /// it. The submenu also opens on a right-click over the column headers. The title is not
        /// shown: the submenu keeps its own text.
        /// </summary>
        public void InitializeFieldsMenu(ToolStripMenuItem fieldsMenu, string title)
        {
            _fieldsMenu = fieldsMenu;
            foreach (var column in _control.Columns)
            {
                var item = new ToolStripMenuItem(column.Caption) { Tag = column, Enabled = column.AllowRemove };
                item.Click += fieldsMenuItem_Click;
                fieldsMenu.DropDownItems.Add(item);
            }
            fieldsMenu.DropDown.Opening += fieldsMenu_Opening;
        }

        /// <summary>
        /// Registers the image of an icon id with the list.
        /// </summary>
        public void AddIcon(int id)
        {
            _control.AddIcon(id, ImageManager.GetImage(id));
        }

        /// <summary>
        /// Registers the images of a file type's four icon ids.
        /// </summary>
        public void AddSmallIcon(int normal, int locked, int dimmed, int @checked)
        {
            AddIcon(normal);
            AddIcon(locked);
            AddIcon(dimmed);
            AddIcon(@checked);
        }

        /// <summary>
        /// Loads or saves the list's column layout.
        /// </summary>
        public void DoPropExchange(PropExchange propExchange)
        {
            _control.DoPropExchange(propExchange);
        }

        /// <summary>
        /// The record with the key, or null.
        /// </summary>
        public ReportRecord FindRecord(T key)
        {
            ReportRecord record;
            return _records.TryGetValue(key, out record) ? record : null;
        }

        /// <summary>
        /// A new record with the key as its Tag; its row appears at the next Populate.
        /// </summary>
        public ReportRecord AddRecord(T key)
        {
            var record = _control.Records.Add();
            record.Tag = key;
            _records[key] = record;
            IsUpdating = true;
            return record;
        }

        /// <summary>
        /// Removes the record with the key, and its row.
        /// </summary>
        public void DeleteRecord(T key)
        {
            var record = FindRecord(key);
            if (record != null)
            {
                _control.Records.Remove(record);
                _records.Remove(key);
                IsUpdating = true;
            }
        }

        /// <summary>
        /// Removes every record and row. No progress text is shown: the rows simply go until the
        /// next Populate brings the new ones.
        /// </summary>
        public void DeleteAllRecords(bool showProgressMessage)
        {
            _control.Records.DeleteAll();
            _records.Clear();
            IsUpdating = true;
        }

        public void Populate()
        {
            _control.Populate();
            _changed.Clear();
            IsUpdating = false;
        }

        /// <summary>
        /// Marks the record's values as changed, for RedrawChanges.
        /// </summary>
        public void RecordChanged(ReportRecord record)
        {
            _changed.Add(record);
            IsUpdating = true;
        }

        /// <summary>
        /// Shows the changed records' values in their rows.
        /// </summary>
        public void RedrawChanges()
        {
            foreach (var record in _changed)
            {
                _control.UpdateRecord(record, false);
            }
            _changed.Clear();
        }

        /// <summary>
        /// Selects exactly the given rows and focuses one of them.
        /// </summary>
        public void SelectRows(List<ReportRow> rows, ReportRow focused)
        {
            var selected = new HashSet<ReportRow>(rows);
            foreach (var row in _control.Rows)
            {
                row.Selected = selected.Contains(row);
            }
            _control.FocusedRow = focused;
        }

        /// <summary>
        /// Files the record kept under oldKey under newKey, and makes newKey its Tag.
        /// </summary>
        public void ReassignRecord(T oldKey, T newKey)
        {
            var record = FindRecord(oldKey);
            if (record != null)
            {
                _records.Remove(oldKey);
                record.Tag = newKey;
                _records[newKey] = record;
            }
        }

        /// <summary>
        /// Groups the rows by the column showing the given index.
        /// </summary>
        public void GroupBy(int columnIndex)
        {
            var column = _control.Columns.Find(columnIndex);
            _control.GroupsOrder.DeleteAll();
            if (column != null)
            {
                _control.GroupsOrder.Add(column);
            }
        }

        private void control_ContextMenuRequested(object sender, _DReportControlEvents_ContextMenuEvent e)
        {
            var point = new Point(e.x, e.y);
            if (e.header)
            {
                _fieldsMenu.DropDown.Show(point);
            }
            else
            {
                ContextMenuZone = ContextMenuZoneType.Rows;
                try
                {
                    _menu.Show(point);
                }
                finally
                {
                    ContextMenuZone = ContextMenuZoneType.DoNotShow;
                }
            }
        }

        /// <summary>
        /// When the user sorts by a column, the secondary sort column follows it. The control sorts
        /// the rows after this.
        /// </summary>
        private void control_ColumnOrderChangedEx(object sender, _DReportControlEvents_ColumnOrderChangedExEvent e)
        {
            if ((e.reason & XTPReportColumnOrderChangedReason.xtpColumnSort) != 0 && _secondarySortOrder >= 0)
            {
                var secondary = _control.Columns.Find(_secondarySortOrder);
                if (secondary != null && !_control.SortOrder.Contains(secondary))
                {
                    secondary.SortAscending = _secondarySortAscending;
                    _control.SortOrder.Add(secondary);
                }
            }
        }

        private void fieldsMenu_Opening(object sender, CancelEventArgs e)
        {
            foreach (ToolStripMenuItem item in _fieldsMenu.DropDownItems)
            {
                item.Checked = ((ReportColumn)item.Tag).Visible;
            }
        }

        private void fieldsMenuItem_Click(object sender, EventArgs e)
        {
            var column = (ReportColumn)((ToolStripItem)sender).Tag;
            _control.ShowColumn(column, !column.Visible);
        }
    }
}
