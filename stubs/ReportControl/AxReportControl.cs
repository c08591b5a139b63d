// Replaces the report list ActiveX control, AxXtremeReportControl.AxReportControl (working
// replacement). It is a WinForms control, not an ActiveX host: a ListView in details view that shows
// the records as rows under the visible columns, sorted by SortOrder and grouped by GroupsOrder, with
// preview lines, icons by id, an in-place editor, and the events the program handles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using XtremeReportControl;

namespace AxXtremeReportControl
{
    public class AxReportControl : Control, ISupportInitialize
    {
        private readonly ReportListView _list;
        private readonly ImageList _icons;
        private readonly InplaceEditBox _editBox;
        private readonly Font _groupFont;

        /// <summary>
        /// True while the control changes the list itself, so that the list's own selection events
        /// are not taken for the user's.
        /// </summary>
        private bool _changingList;
        private bool _selectionChangedPending;
        private IList<ReportRow> _reportedSelection = new List<ReportRow>();
        private bool _sizingColumns;
        private bool _headerMenuPending;
        private ReportColumn _clickedColumn;
        private ReportRecordItem _editItem;
        private ReportColumn _editColumn;
        private Point? _dragStart;
        private List<ReportRow> _dragRows;
        private string _dragFormat;
        private bool _allowDrag;

        public AxReportControl()
        {
            Columns = new ReportColumns(this);
            Records = new ReportRecords(this);
            SelectedRows = new ReportSelectedRows(Rows);

            _icons = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            _list = new ReportListView(this)
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                OwnerDraw = true,
                ShowItemToolTips = true,
                AllowColumnReorder = true,
                SmallImageList = _icons
            };
            _groupFont = new Font(_list.Font, FontStyle.Bold);
            _list.DrawColumnHeader += (s, e) => e.DrawDefault = true;
            _list.DrawItem += list_DrawItem;
            _list.DrawSubItem += (s, e) => e.DrawDefault = IsRowItem(e.Item);
            _list.SelectedIndexChanged += list_SelectedIndexChanged;
            _list.ColumnClick += list_ColumnClick;
            _list.ColumnReordered += list_ColumnReordered;
            _list.ColumnWidthChanged += list_ColumnWidthChanged;
            _list.Resize += (s, e) => FitColumns();
            _list.KeyDown += list_KeyDown;
            _list.MouseDoubleClick += list_MouseDoubleClick;
            _list.MouseDown += list_MouseDown;
            _list.MouseMove += list_MouseMove;
            _list.MouseUp += (s, e) => _dragStart = null;
            _list.DragEnter += list_DragOver;
            _list.DragOver += list_DragOver;

            _editBox = new InplaceEditBox { Visible = false, BorderStyle = BorderStyle.FixedSingle };
            _editBox.KeyDown += editBox_KeyDown;
            _editBox.LostFocus += (s, e) => EndEdit(true);

            Controls.Add(_editBox);
            Controls.Add(_list);
        }

        public event _DReportControlEvents_RowDblClickEventHandler RowDblClick;
        public event _DReportControlEvents_ColumnOrderChangedExEventHandler ColumnOrderChangedEx;
        public event _DReportControlEvents_BeginEditEventHandler BeginEdit;
        public event _DReportControlEvents_EditCanceledEventHandler EditCanceled;
        public event _DReportControlEvents_BeginDragEventHandler BeginDrag;
        public event _DReportControlEvents_KeyDownEventHandler KeyDownEvent;
        public event _DReportControlEvents_OLEDragOverEventHandler OLEDragOver;
        public event _DReportControlEvents_ValueChangedEventHandler ValueChanged;
        public event _DReportControlEvents_ValueChangingEventHandler ValueChanging;
        public event _DReportControlEvents_ContextMenuEventHandler ContextMenuRequested;
        public event EventHandler SelectionChanged;

        /// <summary>
        /// The designer hands over the ActiveX state here; the list keeps none, so it takes null.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public ReportColumns Columns { get; }

        public ReportColumnOrder SortOrder { get; } = new ReportColumnOrder();

        public ReportColumnOrder GroupsOrder { get; } = new ReportColumnOrder();

        public ReportRecords Records { get; }

        public ReportRows Rows { get; } = new ReportRows();

        public ReportSelectedRows SelectedRows { get; }

        public ReportPaintManager PaintManager { get; } = new ReportPaintManager();

        public bool MultipleSelection
        {
            get { return _list.MultiSelect; }
            set { _list.MultiSelect = value; }
        }

        /// <summary>
        /// Whether each record's PreviewText shows as a line under its row, from the next Populate.
        /// </summary>
        public bool PreviewMode { get; set; }

        public OLEDropConstants OLEDropMode { get; set; }

        /// <summary>
        /// The focused row if it is selected, else the first selected row, else null. Setting a row
        /// selects and focuses it.
        /// </summary>
        public ReportRow FocusedRow
        {
            get
            {
                var row = RowOf(_list.FocusedItem);
                return row != null && row.Selected ? row : Rows.List.Find(r => r.Selected);
            }
            set
            {
                if (value != null)
                {
                    ChangeSelection(() =>
                    {
                        SelectItem(value, true);
                        _list.FocusedItem = value.Item;
                        value.Item.EnsureVisible();
                    });
                }
            }
        }

        /// <summary>
        /// The handle of the in-place edit box while an edit is open, else 0.
        /// </summary>
        public int InplaceEditHwnd
        {
            get { return _editItem != null ? _editBox.Handle.ToInt32() : 0; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Registers the image shown for an icon id (ReportRecordItem.Icon).
        /// </summary>
        public void AddIcon(int id, Image image)
        {
            _icons.Images.Add(IconKey(id), image);
        }

        /// <summary>
        /// Lays the rows out again from the records: new records appear, and rows follow the sort,
        /// grouping and preview mode. The selection and focus stay on the same records, and the list
        /// keeps its scroll position.
        /// </summary>
        public void Populate()
        {
            var selected = new HashSet<ReportRecord>(SelectedRows.Row.Select(r => r.Record));
            var focused = FocusedRow;
            int topIndex = _list.Items.Count > 0 ? _list.TopItem.Index : 0;

            var items = new List<ListViewItem>();
            Rows.List.Clear();
            ReportRecord previous = null;
            foreach (var record in Records.OrderBy(r => r, Comparer<ReportRecord>.Create(CompareRecords)))
            {
                if (GroupsOrder.List.Count > 0 && (previous == null || CompareBy(GroupsOrder, previous, record) != 0))
                {
                    items.Add(new ListViewItem(GroupText(record)) { Font = _groupFont });
                }
                previous = record;

                var row = record.Row ?? (record.Row = new ReportRow(this, record));
                row.Item = new ListViewItem { Tag = row };
                FillItem(row.Item, record);
                items.Add(row.Item);
                row.PreviewItem = null;
                if (PreviewMode && !string.IsNullOrEmpty(record.PreviewText))
                {
                    row.PreviewItem = new ListViewItem(record.PreviewText) { Tag = row, ForeColor = SystemColors.GrayText };
                    items.Add(row.PreviewItem);
                }
                Rows.List.Add(row);
            }

            ChangeList(() =>
            {
                _list.BeginUpdate();
                _list.Items.Clear();
                _list.Items.AddRange(items.ToArray());
                foreach (var row in Rows.List)
                {
                    row.Item.Selected = selected.Contains(row.Record);
                }
                if (focused != null && focused.Item.ListView == _list)
                {
                    _list.FocusedItem = focused.Item;
                }
                if (topIndex > 0 && topIndex < _list.Items.Count)
                {
                    _list.TopItem = _list.Items[topIndex];
                }
                _list.EndUpdate();
            });
            _reportedSelection = SelectedRows.Row;
        }

        /// <summary>
        /// Shows the record's new values in its row.
        /// </summary>
        public void UpdateRecord(ReportRecord record, bool updateChildren)
        {
            var row = record.Row;
            if (row != null && row.Item.ListView == _list)
            {
                FillItem(row.Item, record);
            }
        }

        /// <summary>
        /// Opens the in-place edit box on the row's cell in the column, if the item is editable and
        /// the column visible, and raises BeginEdit. Enter (or leaving the box) raises ValueChanging
        /// and then ValueChanged, or EditCanceled when ValueChanging refuses; Escape raises
        /// EditCanceled.
        /// </summary>
        public void EditItem(ReportRow row, ReportColumn column)
        {
            var item = row.Record[column.ItemIndex];
            var header = _list.Columns.Cast<ColumnHeader>().FirstOrDefault(h => h.Tag == column);
            if (item == null || !item.Editable || header == null || row.Item.ListView != _list)
            {
                return;
            }
            EndEdit(false);

            row.Item.EnsureVisible();
            var bounds = row.Item.Bounds;
            int left = bounds.Left + _list.Columns.Cast<ColumnHeader>().TakeWhile(h => h != header).Sum(h => h.Width);
            var cell = new Rectangle(left, bounds.Top, header.Width, bounds.Height);
            _editBox.Bounds = RectangleToClient(_list.RectangleToScreen(cell));
            _editBox.Text = FormatValue(item.Value);
            _editItem = item;
            _editColumn = column;
            _editBox.Visible = true;
            _editBox.BringToFront();
            _editBox.Focus();
            if (item.EditOptions == null || item.EditOptions.SelectTextOnEdit)
            {
                _editBox.SelectAll();
            }
            else
            {
                _editBox.Select(_editBox.TextLength, 0);
            }
            BeginEdit?.Invoke(this, new _DReportControlEvents_BeginEditEvent { item = item });
        }

        /// <summary>
        /// Lets the user drag the selected rows (raising BeginDrag) in the given clipboard format,
        /// and drop onto the list (see OLEDropMode).
        /// </summary>
        public void EnableDragDrop(string clipboardFormat, XTPReportDragDrop flags)
        {
            _dragFormat = clipboardFormat;
            _allowDrag = (flags & XTPReportDragDrop.xtpReportAllowDrag) != 0;
            _list.AllowDrop = (flags & XTPReportDragDrop.xtpReportAllowDrop) != 0;
        }

        /// <summary>
        /// Shows or hides a column as the user's choice, and raises ColumnOrderChangedEx with the
        /// reason.
        /// </summary>
        public void ShowColumn(ReportColumn column, bool show)
        {
            column.Visible = show;
            OnColumnOrderChanged(show ? XTPReportColumnOrderChangedReason.xtpColumnShown : XTPReportColumnOrderChangedReason.xtpColumnRemoved);
        }

        /// <summary>
        /// Loads or saves each column's position, width, visibility and sort direction, and the sort
        /// order.
        /// </summary>
        public void DoPropExchange(PropExchange propExchange)
        {
            var positions = new Dictionary<ReportColumn, int>();
            foreach (var column in Columns.List)
            {
                string name = "Column" + column.ItemIndex.ToString(CultureInfo.InvariantCulture);
                int position = Columns.List.IndexOf(column);
                int width = column.Width;
                int visible = column.Visible ? 1 : 0;
                int ascending = column.SortAscending ? 1 : 0;
                propExchange.ExchangeInt(name + ".Position", ref position, position);
                propExchange.ExchangeInt(name + ".Width", ref width, width);
                propExchange.ExchangeInt(name + ".Visible", ref visible, visible);
                propExchange.ExchangeInt(name + ".SortAscending", ref ascending, ascending);
                positions[column] = position;
                if (propExchange.IsLoading)
                {
                    column.Load(width, visible != 0, ascending != 0);
                }
            }

            int sortCount = SortOrder.List.Count;
            propExchange.ExchangeInt("SortOrder.Count", ref sortCount, sortCount);
            var sortOrder = new List<ReportColumn>();
            for (int i = 0; i < sortCount; i++)
            {
                int itemIndex = i < SortOrder.List.Count ? SortOrder.List[i].ItemIndex : -1;
                propExchange.ExchangeInt("SortOrder" + i.ToString(CultureInfo.InvariantCulture), ref itemIndex, itemIndex);
                var column = Columns.Find(itemIndex);
                if (column != null)
                {
                    sortOrder.Add(column);
                }
            }

            if (propExchange.IsLoading)
            {
                var ordered = Columns.List.OrderBy(c => positions[c]).ToList();
                Columns.List.Clear();
                Columns.List.AddRange(ordered);
                SortOrder.List.Clear();
                SortOrder.List.AddRange(sortOrder);
                OnColumnsChanged();
            }
        }

        /// <summary>
        /// Puts the visible columns into the list in order, and the rows under them.
        /// </summary>
        internal void OnColumnsChanged()
        {
            _sizingColumns = true;
            try
            {
                _list.Columns.Clear();
                foreach (var column in Columns.List.FindAll(c => c.Visible))
                {
                    _list.Columns.Add(new ColumnHeader { Text = column.Caption, Tag = column });
                }
            }
            finally
            {
                _sizingColumns = false;
            }
            FitColumns();
            Populate();
        }

        internal void SelectRow(ReportRow row, bool selected)
        {
            ChangeSelection(() => SelectItem(row, selected));
        }

        internal void RemoveRow(ReportRecord record)
        {
            var row = record.Row;
            if (row != null && Rows.List.Remove(row))
            {
                ChangeList(() =>
                {
                    _list.Items.Remove(row.Item);
                    if (row.PreviewItem != null)
                    {
                        _list.Items.Remove(row.PreviewItem);
                    }
                });
            }
        }

        internal void RemoveAllRows()
        {
            Rows.List.Clear();
            ChangeList(() => _list.Items.Clear());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _icons.Dispose();
                _groupFont.Dispose();
            }
            base.Dispose(disposing);
        }

        private static string IconKey(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        private static string FormatValue(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static ReportRow RowOf(ListViewItem item)
        {
            return item?.Tag as ReportRow;
        }

        /// <summary>
        /// False for a group heading and for a preview line, which are list items but not rows.
        /// </summary>
        private static bool IsRowItem(ListViewItem item)
        {
            var row = RowOf(item);
            return row != null && row.Item == item;
        }

        private int CompareRecords(ReportRecord a, ReportRecord b)
        {
            int result = CompareBy(GroupsOrder, a, b);
            return result != 0 ? result : CompareBy(SortOrder, a, b);
        }

        private static int CompareBy(ReportColumnOrder order, ReportRecord a, ReportRecord b)
        {
            foreach (var column in order)
            {
                int result = CompareItems(a[column.ItemIndex], b[column.ItemIndex]);
                if (result != 0)
                {
                    return column.SortAscending ? result : -result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Items with a SortPriority compare by it; values of one type by their own order; anything
        /// else, strings included, by text, ignoring case.
        /// </summary>
        private static int CompareItems(ReportRecordItem x, ReportRecordItem y)
        {
            if (x != null && y != null && x.HasSortPriority && y.HasSortPriority)
            {
                return x.SortPriority.CompareTo(y.SortPriority);
            }
            object a = x?.Value;
            object b = y?.Value;
            if (a is IComparable comparable && !(a is string) && b != null && a.GetType() == b.GetType())
            {
                return comparable.CompareTo(b);
            }
            return string.Compare(FormatValue(a), FormatValue(b), StringComparison.CurrentCultureIgnoreCase);
        }

        private string GroupText(ReportRecord record)
        {
            return string.Join(", ", GroupsOrder.Select(c => c.Caption + ": " + FormatValue(record[c.ItemIndex]?.Value)));
        }

        private void FillItem(ListViewItem item, ReportRecord record)
        {
            var visible = Columns.List.FindAll(c => c.Visible);
            for (int i = 0; i < visible.Count; i++)
            {
                string text = FormatValue(record[visible[i].ItemIndex]?.Value);
                if (i < item.SubItems.Count)
                {
                    item.SubItems[i].Text = text;
                }
                else
                {
                    item.SubItems.Add(text);
                }
            }
            var iconItem = record.Items.FirstOrDefault(x => x.Icon >= 0);
            item.ImageKey = iconItem != null ? IconKey(iconItem.Icon) : string.Empty;
            item.ToolTipText = record.Items.Select(x => x.Tooltip).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? string.Empty;
        }

        /// <summary>
        /// The visible columns share the list's width in proportion to their widths.
        /// </summary>
        private void FitColumns()
        {
            var headers = _list.Columns.Cast<ColumnHeader>().ToList();
            int total = headers.Sum(h => ((ReportColumn)h.Tag).Width);
            int space = _list.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            if (total <= 0 || space <= 0)
            {
                return;
            }
            _sizingColumns = true;
            try
            {
                foreach (var header in headers)
                {
                    header.Width = ((ReportColumn)header.Tag).Width * space / total;
                }
            }
            finally
            {
                _sizingColumns = false;
            }
        }

        private void ChangeList(Action change)
        {
            _changingList = true;
            try
            {
                change();
            }
            finally
            {
                _changingList = false;
            }
        }

        /// <summary>
        /// Changes the selection for the program and raises SelectionChanged at once if it changed.
        /// </summary>
        private void ChangeSelection(Action change)
        {
            ChangeList(change);
            NotifySelection();
        }

        /// <summary>
        /// Raises SelectionChanged if the selection differs from the one last reported.
        /// </summary>
        private void NotifySelection()
        {
            var selection = SelectedRows.Row;
            if (!selection.SequenceEqual(_reportedSelection))
            {
                _reportedSelection = selection;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects or deselects a row's item; without multiple selection, selecting it deselects the
        /// others.
        /// </summary>
        private void SelectItem(ReportRow row, bool selected)
        {
            if (selected && !_list.MultiSelect)
            {
                foreach (var other in Rows.List)
                {
                    other.Item.Selected = false;
                }
            }
            row.Item.Selected = selected;
        }

        private void OnColumnOrderChanged(XTPReportColumnOrderChangedReason reason)
        {
            ColumnOrderChangedEx?.Invoke(this, new _DReportControlEvents_ColumnOrderChangedExEvent { reason = reason });
        }

        private void OnContextMenu(IntPtr lParam)
        {
            long value = lParam.ToInt64();
            if (value == -1)
            {
                // The menu key: the program opens its own menu.
                return;
            }
            var screen = new Point((short)(value & 0xFFFF), (short)((value >> 16) & 0xFFFF));
            int rowsTop = _list.Items.Count > 0 ? _list.TopItem.Bounds.Top : _list.Font.Height + 6;
            bool header = _list.PointToClient(screen).Y < rowsTop;
            if (header)
            {
                // Some runtimes report a right-click on a header as a click on it as well, within
                // this same message; the flag keeps that from sorting.
                _headerMenuPending = true;
                BeginInvoke(new MethodInvoker(() => _headerMenuPending = false));
            }
            ContextMenuRequested?.Invoke(this, new _DReportControlEvents_ContextMenuEvent { x = screen.X, y = screen.Y, header = header });
        }

        private void list_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (IsRowItem(e.Item))
            {
                e.DrawDefault = true;
                return;
            }
            // A group heading or a preview line spans the whole row.
            e.DrawBackground();
            var bounds = Rectangle.FromLTRB(e.Bounds.Left + 16, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, bounds, e.Item.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_changingList)
            {
                return;
            }
            // Clicking a preview line selects its row; a group heading cannot be selected.
            var strays = _list.SelectedItems.Cast<ListViewItem>().Where(i => !IsRowItem(i)).ToList();
            if (strays.Count > 0)
            {
                ChangeList(() =>
                {
                    foreach (var item in strays)
                    {
                        item.Selected = false;
                        var row = RowOf(item);
                        if (row != null)
                        {
                            row.Item.Selected = true;
                        }
                    }
                });
            }

            // One user action changes the selection item by item; it is reported once.
            if (!_selectionChangedPending)
            {
                _selectionChangedPending = true;
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(NotifyPendingSelection));
                }
                else
                {
                    NotifyPendingSelection();
                }
            }
        }

        private void NotifyPendingSelection()
        {
            _selectionChangedPending = false;
            NotifySelection();
        }

        private void list_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (!_headerMenuPending)
            {
                // The sort waits for the end of this message, so that a header drag that ends in a
                // click can still call it off (list_ColumnReordered).
                _clickedColumn = (ReportColumn)_list.Columns[e.Column].Tag;
                BeginInvoke(new MethodInvoker(SortByClickedColumn));
            }
        }

        /// <summary>
        /// A click on the sorting column turns its direction; a click on another sorts by it alone,
        /// ascending.
        /// </summary>
        private void SortByClickedColumn()
        {
            var column = _clickedColumn;
            _clickedColumn = null;
            if (column == null)
            {
                return;
            }
            if (SortOrder.List.FirstOrDefault() == column)
            {
                column.SortAscending = !column.SortAscending;
            }
            else
            {
                SortOrder.DeleteAll();
                SortOrder.Add(column);
                column.SortAscending = true;
            }
            OnColumnOrderChanged(XTPReportColumnOrderChangedReason.xtpColumnSort);
            Populate();
        }

        private void list_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // The control keeps the column order itself and lays the list out again.
            e.Cancel = true;
            _clickedColumn = null;
            var visible = Columns.List.FindAll(c => c.Visible);
            var moved = (ReportColumn)e.Header.Tag;
            visible.Remove(moved);
            visible.Insert(e.NewDisplayIndex, moved);
            int next = 0;
            for (int i = 0; i < Columns.List.Count; i++)
            {
                if (Columns.List[i].Visible)
                {
                    Columns.List[i] = visible[next++];
                }
            }
            BeginInvoke(new MethodInvoker(() =>
            {
                OnColumnsChanged();
                OnColumnOrderChanged(XTPReportColumnOrderChangedReason.xtpColumnReorder);
            }));
        }

        private void list_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (!_sizingColumns)
            {
                // The user's widths become the proportions.
                foreach (ColumnHeader header in _list.Columns)
                {
                    ((ReportColumn)header.Tag).Width = header.Width;
                }
            }
        }

        private void list_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDownEvent?.Invoke(this, new _DReportControlEvents_KeyDownEvent { keyCode = (short)e.KeyCode });
        }

        private void list_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && RowOf(_list.GetItemAt(e.X, e.Y)) != null)
            {
                RowDblClick?.Invoke(this, new _DReportControlEvents_RowDblClickEvent());
            }
        }

        private void list_MouseDown(object sender, MouseEventArgs e)
        {
            _dragStart = null;
            var row = e.Button == MouseButtons.Left || e.Button == MouseButtons.Right ? RowOf(_list.GetItemAt(e.X, e.Y)) : null;
            if (row != null)
            {
                // A press on a selected row may narrow the selection to it; a drag that follows
                // takes the whole selection as it was.
                _dragStart = e.Location;
                _dragRows = row.Selected ? SelectedRows.Row.ToList() : null;
            }
        }

        private void list_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart == null || (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right))
            {
                return;
            }
            var size = SystemInformation.DragSize;
            if (Math.Abs(e.X - _dragStart.Value.X) <= size.Width / 2 && Math.Abs(e.Y - _dragStart.Value.Y) <= size.Height / 2)
            {
                return;
            }
            _dragStart = null;
            if (!_allowDrag)
            {
                return;
            }
            if (_dragRows != null)
            {
                var rows = _dragRows;
                ChangeSelection(() =>
                {
                    foreach (var row in Rows.List)
                    {
                        row.Item.Selected = rows.Contains(row);
                    }
                });
            }
            BeginDrag?.Invoke(this, new _DReportControlEvents_BeginDragEvent());
            _list.DoDragDrop(new DataObject(_dragFormat, string.Empty), DragDropEffects.Copy | DragDropEffects.Move);
        }

        private void list_DragOver(object sender, DragEventArgs e)
        {
            if (OLEDropMode != OLEDropConstants.xtpOLEDropManual)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var args = new _DReportControlEvents_OLEDragOverEvent { effect = (int)e.AllowedEffect };
            OLEDragOver?.Invoke(this, args);
            e.Effect = (DragDropEffects)args.effect & e.AllowedEffect;
        }

        private void editBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == Keys.Enter);
            }
        }

        private void EndEdit(bool commit)
        {
            var item = _editItem;
            if (item == null)
            {
                return;
            }
            _editItem = null;
            string text = _editBox.Text;
            _editBox.Visible = false;
            _list.Focus();

            if (commit)
            {
                var changing = new _DReportControlEvents_ValueChangingEvent { item = item, newValue = text };
                ValueChanging?.Invoke(this, changing);
                if (!changing.cancel)
                {
                    item.Value = text;
                    ValueChanged?.Invoke(this, new _DReportControlEvents_ValueChangedEvent { column = _editColumn, item = item });
                    // The row shows the value as the handler leaves it, which may be the old one.
                    UpdateRecord(item.Record, false);
                    return;
                }
            }
            EditCanceled?.Invoke(this, new _DReportControlEvents_EditCanceledEvent { item = item });
        }

        /// <summary>
        /// The list, which hands the context-menu message to the control.
        /// </summary>
        private sealed class ReportListView : ListView
        {
            private const int WM_CONTEXTMENU = 0x007B;
            private readonly AxReportControl _owner;

            public ReportListView(AxReportControl owner)
            {
                _owner = owner;
                DoubleBuffered = true;
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_CONTEXTMENU)
                {
                    _owner.OnContextMenu(m.LParam);
                    return;
                }
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// The in-place edit box, which keeps Enter and Escape for itself.
        /// </summary>
        private sealed class InplaceEditBox : TextBox
        {
            protected override bool IsInputKey(Keys keyData)
            {
                return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
            }
        }
    }
}
