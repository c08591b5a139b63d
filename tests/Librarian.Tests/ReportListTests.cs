using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian.Core;
using XtremeReportControl;
using Xunit;

namespace Librarian.Tests
{
    /// <summary>
    /// The Files and File History panes' report lists, filled by the main window's own refreshes.
    /// </summary>
    public class ReportListTests
    {
        private const string Folder = "vault://Labels";

        [Fact]
        public void FilesPane_ListsTheFolderSortedAndFollowsItsChanges()
        {
            using (new TestVault())
            {
                // An extension of its own: the icons of a file type are registered with the first
                // list that shows one in this process.
                PutLabels(".lbl");
                VaultManagerForm form = OpenLabels();
                try
                {
                    AxReportControl list = FileList(form);
                    Assert.Equal(new[] { 0, 1, 2, 3, 4 }, list.Columns.Where(c => c.Visible).Select(c => c.ItemIndex).OrderBy(i => i));
                    Assert.Equal(new[] { "a.txt", "B.lbl", "c.lbl" }, Names(list));
                    ReportRecord b = list.Rows.ElementAt(1).Record;
                    Assert.Equal(2, b[1].Value);
                    Assert.Equal(Utility.ToHumanReadableBytes(3000), b[2].Value);

                    // A click on the Size header sorts by bytes, not by the text shown.
                    ClickHeader(list, 2);
                    Assert.Equal(new[] { "a.txt", "c.lbl", "B.lbl" }, Names(list));

                    // A file checked out gets the checked icon (registered with the list) and a
                    // tooltip; a new revision shows in its row; a deleted file leaves.
                    int icon = b[0].Icon;
                    Vault.Lock(Folder + "/B.lbl");
                    Put(Folder + "/a.txt", 10, "second a");
                    Vault.Delete(Folder + "/c.lbl");
                    form.FilesPane.RefreshView();
                    ProgramFixture.WaitFor(() => Names(list).Length == 2 && b[0].Icon != icon);
                    Assert.Equal(icon & 0xFFFF | 1 << 20, b[0].Icon);
                    Assert.False(string.IsNullOrEmpty(b[0].Tooltip));
                    ListViewItem item = Items(list).Single(i => i.Text == "B.lbl");
                    Assert.True(item.ListView.SmallImageList.Images.ContainsKey(item.ImageKey));
                    Assert.Equal(2, list.Rows.Single(r => "a.txt".Equals(r.Record[0].Value)).Record[1].Value);

                    form.FilesPane.editMenu_SelectAll_Click(null, null);
                    Assert.Equal(2, list.SelectedRows.Count);
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void HistoryPane_GroupsTransactionsByRevisionNewestFirst_AndShowsTheirComments()
        {
            using (new TestVault())
            {
                PutLabels();
                // A comment added to revision 1 after revision 2 was checked in is the newest
                // transaction, yet it stays in revision 1's group.
                VaultItem comment = new VaultItem();
                comment.Comment = "note";
                Vault.Put(Folder + "/B.btw?r1", comment);
                VaultManagerForm form = OpenLabels();
                try
                {
                    AxReportControl list = Ui.Field<AxReportControl>(form.HistoryPane, "historyReportControl");
                    form.HistoryPane.SetCurrentFile(Folder + "/B.btw");
                    ProgramFixture.WaitFor(() => list.Rows.Count() == 3);
                    ReportRow[] rows = list.Rows.ToArray();
                    Assert.Equal(new object[] { 2, 1, 1 }, rows.Select(r => r.Record[3].Value));
                    Assert.True((DateTime)rows[1].Record[0].Value > (DateTime)rows[2].Record[0].Value);
                    Assert.Equal("note", rows[1].Record.PreviewText);

                    // Two group headings, and a comment line under each of the three rows, until
                    // View Comments hides the comments.
                    Assert.Equal(2, Items(list).Count(i => i.Tag == null));
                    Assert.Equal(8, Items(list).Length);
                    ToolStripButton viewComments = Ui.Field<ToolStripButton>(form.HistoryPane, "historyPaneToolStrip_ViewComments");
                    viewComments.PerformClick();
                    Assert.Equal(5, Items(list).Length);
                    viewComments.PerformClick();
                    Assert.Equal(8, Items(list).Length);

                    rows[0].Selected = true;
                    rows[2].Selected = true;
                    Assert.Equal(new[] { rows[2] }, list.SelectedRows.Row);
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void ColumnsChosenInTheFieldsMenuAreFetched_AndTheSavedLayoutLoadsBack()
        {
            using (new TestVault())
            {
                PutLabels();
                VaultManagerForm form = OpenLabels();
                try
                {
                    AxReportControl list = FileList(form);
                    ToolStripMenuItem fields = Ui.Field<ToolStripMenuItem>(form.FilesPane, "fileMenu_Fields");
                    Assert.Equal(list.Columns.Count(), fields.DropDownItems.Count);
                    ReportColumn commentColumn = list.Columns.Find(7);
                    ToolStripItem commentItem = fields.DropDownItems.Cast<ToolStripItem>().Single(i => i.Tag == commentColumn);

                    // Showing the column makes the pane ask for comments and fetch them.
                    commentItem.PerformClick();
                    Assert.True(commentColumn.Visible);
                    ProgramFixture.WaitFor(() => "first a".Equals(list.Rows.First().Record[7].Value));

                    ListView view = list.Controls.OfType<ListView>().Single();
                    view.Columns[1].Width = 150;
                    Ui.Call(view, "OnColumnReordered", new ColumnReorderedEventArgs(0, 2, view.Columns[0]));
                    ProgramFixture.DoEvents(100);
                    ClickHeader(list, 1);
                    int[] order = list.Columns.Select(c => c.ItemIndex).ToArray();
                    int[] widths = list.Columns.Select(c => c.Width).ToArray();
                    Assert.Equal(new[] { 1, 2, 0 }, order.Take(3));
                    form.FilesPane.SaveView("ReportListTests");

                    commentItem.PerformClick();
                    ClickHeader(list, 0);
                    form.FilesPane.LoadView("ReportListTests");
                    Assert.True(commentColumn.Visible);
                    Assert.Equal(order, list.Columns.Select(c => c.ItemIndex));
                    Assert.Equal(widths, list.Columns.Select(c => c.Width));
                    Assert.Equal(new[] { list.Columns.Find(2) }, list.SortOrder);
                    Assert.Equal(new[] { "a.txt", "c.btw", "B.btw" }, Names(list));
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void RenamingInPlace_SelectsTheName_RefusesAReservedCharacterOrATakenName_AndRenames()
        {
            using (new TestVault())
            {
                PutLabels();
                VaultManagerForm form = OpenLabels();
                try
                {
                    AxReportControl list = FileList(form);
                    // With no row selected, F2 has nothing to rename.
                    foreach (ReportRow unselected in list.Rows)
                        unselected.Selected = false;
                    Assert.Null(Rename(form, list));
                    ReportRow row = list.Rows.ElementAt(1);
                    row.Selected = true;

                    // F2 opens the edit box on the name with the part before the extension
                    // selected; Escape leaves the name as it was.
                    TextBox box = Rename(form, list);
                    Assert.Equal("B", box.SelectedText);
                    box.Text = "X.btw";
                    Press(box, Keys.Escape);
                    Assert.Equal(0, list.InplaceEditHwnd);
                    Assert.False(row.Record[0].Editable);
                    Assert.Equal("B.btw", row.Record[0].Value);

                    // A name with a reserved character is refused with a warning.
                    List<Form> warnings = new List<Form>();
                    using (ProgramFixture.AnswerEvery(form, warnings))
                    {
                        box = Rename(form, list);
                        box.Text = "B?.btw";
                        Press(box, Keys.Enter);
                        ProgramFixture.WaitFor(() => warnings.Count == 1);
                        Assert.False(row.Record[0].Editable);
                        Assert.True(Vault.Exists(Folder + "/B.btw"));

                        box = Rename(form, list);
                        box.Text = "B2.btw";
                        Press(box, Keys.Enter);
                        ProgramFixture.WaitFor(() => Names(list).Contains("B2.btw"));
                        Assert.True(Vault.Exists(Folder + "/B2.btw"));
                        Assert.False(Vault.Exists(Folder + "/B.btw"));
                        Assert.Single(warnings);

                        // The File History pane follows the file to its new name, with the rename listed.
                        AxReportControl history = Ui.Field<AxReportControl>(form.HistoryPane, "historyReportControl");
                        Func<ReportRow> renamed = () => history.Rows.FirstOrDefault(r => form.DataManager.GetVaultItem((string)r.Record.Tag)?.Action == "Renamed");
                        ProgramFixture.WaitFor(() => renamed() != null);
                        renamed().Selected = true;
                        Assert.Equal(Folder + "/B2.btw", form.HistoryPane.CurrentSelection.Path);

                        // A name already taken is refused by the vault; the row shows its name again.
                        ProgramFixture.WaitFor(() => form.DataManager.GetVaultItem(Folder + "/B2.btw") != null);
                        box = Rename(form, list);
                        box.Text = "c.btw";
                        Press(box, Keys.Enter);
                        ProgramFixture.WaitFor(() => warnings.Count == 2);
                        Assert.Equal(new[] { "a.txt", "B2.btw", "c.btw" }, Items(list).Select(i => i.Text));
                    }
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void ContextMenusOpenOnARightClickOnly_AndTheHeadersOfferTheFields()
        {
            using (new TestVault())
            {
                PutLabels();
                VaultManagerForm form = OpenLabels();
                try
                {
                    AxReportControl history = Ui.Field<AxReportControl>(form.HistoryPane, "historyReportControl");
                    form.HistoryPane.SetCurrentFile(Folder + "/B.btw");
                    ProgramFixture.WaitFor(() => history.Rows.Count() == 2);
                    history.Rows.First().Selected = true;
                    ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(form.HistoryPane, "historyMenu");
                    ListView view = history.Controls.OfType<ListView>().Single();

                    // Opened without the mouse, as by the menu key, the history menu stays shut;
                    // a right-click on the rows opens it.
                    menu.Show(view, Point.Empty);
                    Assert.False(menu.Visible);
                    Rectangle row = view.Items.Cast<ListViewItem>().First(i => i.Tag != null).Bounds;
                    RightClick(view, new Point(row.Left + 5, row.Top + 2));
                    Assert.True(menu.Visible);
                    menu.Close();

                    // A right-click on the Files pane's headers opens its Fields submenu.
                    ToolStripMenuItem fields = Ui.Field<ToolStripMenuItem>(form.FilesPane, "fileMenu_Fields");
                    RightClick(FileList(form).Controls.OfType<ListView>().Single(), new Point(5, 2));
                    Assert.True(fields.DropDown.Visible);
                    fields.DropDown.Close();
                }
                finally
                {
                    Close(form);
                }
            }
        }

        /// <summary>
        /// Labels/B.btw (revisions 1 and 2, 3000 bytes), a.txt (5 bytes) and c.btw (30 bytes): the
        /// names sort differently with and without case, the sizes by bytes and by text.
        /// </summary>
        private static void PutLabels(string extension = ".btw")
        {
            Vault.MakeDirectory(Folder);
            Put(Folder + "/B" + extension, 2000, "first b");
            Put(Folder + "/a.txt", 5, "first a");
            Put(Folder + "/c" + extension, 30, "first c");
            Put(Folder + "/B" + extension, 3000, "second b");
        }

        private static void Put(string path, int size, string comment)
        {
            VaultItem item = new VaultItem();
            item.FileData = Encoding.ASCII.GetBytes(new string('x', size));
            item.Comment = comment;
            Vault.Put(path, item);
        }

        /// <summary>
        /// Opens the main window on the designer's layout (saved as the default view when it
        /// opens), whatever view an earlier window left, and selects the folder.
        /// </summary>
        private static VaultManagerForm OpenLabels()
        {
            VaultManagerForm form = ProgramFixture.OpenMainForm();
            form.LoadView("{default}");
            form.DirectoryPane.SelectDirectory(Folder);
            ProgramFixture.WaitFor(() => FileList(form).Rows.Count() == 3);
            return form;
        }

        /// <summary>
        /// Puts the default layout back before the window saves its view on closing.
        /// </summary>
        private static void Close(VaultManagerForm form)
        {
            form.LoadView("{default}");
            form.Close();
            form.Dispose();
        }

        private static AxReportControl FileList(VaultManagerForm form)
        {
            return Ui.Field<AxReportControl>(form.FilesPane, "fileReportControl");
        }

        private static string[] Names(AxReportControl list)
        {
            return list.Rows.Select(r => (string)r.Record[0].Value).ToArray();
        }

        private static ListViewItem[] Items(AxReportControl list)
        {
            return list.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().ToArray();
        }

        /// <summary>
        /// Clicks the header of the list's column at the given display position.
        /// </summary>
        private static void ClickHeader(AxReportControl list, int position)
        {
            Ui.Call(list.Controls.OfType<ListView>().Single(), "OnColumnClick", new ColumnClickEventArgs(position));
            ProgramFixture.DoEvents(100);
        }

        /// <summary>
        /// A right-click reaches the list as the context-menu message, at a screen point.
        /// </summary>
        private static void RightClick(ListView view, Point point)
        {
            Point screen = view.PointToScreen(point);
            object[] message = { Message.Create(view.Handle, 0x7B, view.Handle, new IntPtr(screen.Y << 16 | screen.X & 0xFFFF)) };
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, message);
            ProgramFixture.DoEvents(100);
        }

        /// <summary>
        /// The edit box raises the key as when the user presses it.
        /// </summary>
        private static void Press(TextBox box, Keys key)
        {
            Ui.Call(box, "OnKeyDown", new KeyEventArgs(key));
        }

        /// <summary>
        /// Starts renaming the selected file as F2 does, and returns the in-place edit box.
        /// </summary>
        private static TextBox Rename(VaultManagerForm form, AxReportControl list)
        {
            form.FilesPane.RenameFile();
            ProgramFixture.DoEvents(100);
            return (TextBox)Control.FromHandle(new IntPtr(list.InplaceEditHwnd));
        }
    }
}
