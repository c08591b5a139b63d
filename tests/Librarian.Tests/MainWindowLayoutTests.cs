/*
 * Checks the main window's docking layout, saved views and address bar, each test on a throwaway
 * TestVault. After every layout change the message loop is pumped with DoEvents, so the docking
 * control settles before sizes or visibility are read. Every test ends in a finally that restores
 * the built-in view and closes the form, so the next test's window starts from the default. View
 * items are clicked only after the menu's DropDownOpening handler has run, which keeps their check
 * marks current. The address tests keep a timer answering every warning box and collect those
 * boxes, so any refusal shows up in the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AxXtremeDockingPane;
using Seagull.Librarian.Core;
using XtremeDockingPane;
using Xunit;

namespace Librarian.Tests
{
    public class MainWindowLayoutTests
    {
        /// <summary>
        /// Name of the view the first test saves and reloads. It is kept apart from
        /// ViewSettings.DefaultView.
        /// </summary>
        private const string TestView = "MainWindowLayoutTests";

        /// <summary>
        /// Opens the View menu as the user does (its DropDownOpening sets the pane checks), then
        /// clicks the item.
        /// </summary>
        private static void ClickViewItem(VaultManagerForm form, string item)
        {
            Ui.Invoke(form, "vaultMenu_View_DropDownOpening");
            Ui.Field<ToolStripMenuItem>(form, item).PerformClick();
        }

        /// <summary>
        /// Types the address and presses Enter in the address bar.
        /// </summary>
        private static void EnterAddress(VaultManagerForm form, string address)
        {
            ToolStripComboBox box = Ui.Field<ToolStripComboBox>(form, "addressComboBox");
            box.Text = address;
            // The KeyDown handler is called directly with Return. DoEvents then lets the selection
            // it makes settle before the caller asserts.
            Ui.Call(form, "addressComboBox_KeyDown", box, new KeyEventArgs(Keys.Return));
            ProgramFixture.DoEvents(100);
        }

        /// <summary>
        /// Puts the built-in layout back before closing, since closing saves the view that the next
        /// test's window starts from.
        /// </summary>
        private static void Close(VaultManagerForm form)
        {
            form.LoadView(ViewSettings.DefaultView);
            form.Close();
        }

        [Fact]
        public void SavedViewLoadsBack_ClosedPaneAddressBarAndDeletedItems()
        {
            // The using disposes the TestVault only after the finally has closed the form.
            using (new TestVault())
            {
                VaultManagerForm form = ProgramFixture.OpenMainForm();
                try
                {
                    AxDockingPane dockingPane = Ui.Field<AxDockingPane>(form, "dockingPane");
                    ToolStrip addressStrip = Ui.Field<ToolStrip>(form, "addressStrip");
                    ToolStripMenuItem historyItem = Ui.Field<ToolStripMenuItem>(form, "vaultMenu_View_FileHistoryPane");
                    // Starts from the default layout, whatever an earlier run saved.
                    form.LoadView(ViewSettings.DefaultView);
                    ProgramFixture.DoEvents(100);

                    // The panes lie as the form creates them: Folders left, Files right, File
                    // History below Files, each holding its control; they follow the window's width.
                    Assert.True(form.DirectoryPane.Visible && form.FilesPane.Visible && form.HistoryPane.Visible);
                    // Maps each pane's client area into the docking control's coordinates, so the
                    // three rectangles are compared in one system.
                    Func<Control, System.Drawing.Rectangle> bounds = c => dockingPane.RectangleToClient(c.RectangleToScreen(c.ClientRectangle));
                    Assert.True(bounds(form.DirectoryPane).Right <= bounds(form.FilesPane).Left);
                    Assert.True(bounds(form.FilesPane).Bottom <= bounds(form.HistoryPane).Top);
                    Assert.Equal(bounds(form.FilesPane).Left, bounds(form.HistoryPane).Left);
                    int filesWidth = form.FilesPane.Width;
                    // After the window is widened by 150, only the Files pane's width is asserted
                    // to grow.
                    form.Width += 150;
                    ProgramFixture.DoEvents(100);
                    Assert.True(form.FilesPane.Width > filesWidth);

                    // Each click toggles one setting away from the default: it hides History,
                    // hides the address bar and shows deleted items.
                    ClickViewItem(form, "vaultMenu_View_FileHistoryPane");
                    ClickViewItem(form, "vaultMenu_View_AddressBar");
                    ClickViewItem(form, "vaultMenu_View_ShowDeletedItemsToolStripMenuItem");
                    ProgramFixture.DoEvents(100);
                    Assert.False(form.HistoryPane.Visible);
                    // The toggled view is saved, then the default is loaded, so the later LoadView
                    // proves the state comes back from storage and not from the live form.
                    form.SaveView(TestView);

                    form.LoadView(ViewSettings.DefaultView);
                    ProgramFixture.DoEvents(100);
                    Assert.True(form.HistoryPane.Visible && addressStrip.Visible);
                    Assert.False(form.ShowDeletedItems);

                    form.LoadView(TestView);
                    ProgramFixture.DoEvents(100);
                    // Pane 3 is File History, as the title check below confirms. A closed pane can
                    // still be found, with Closed set.
                    Pane history = dockingPane.FindPane(3);
                    Assert.True(history.Closed);
                    Assert.False(form.HistoryPane.Visible);
                    Assert.False(addressStrip.Visible);
                    Assert.True(form.ShowDeletedItems);
                    Assert.True(Ui.Field<ToolStripMenuItem>(form, "vaultMenu_View_ShowDeletedItemsToolStripMenuItem").Checked);
                    Assert.Equal(Properties.Resources.historyPaneTitle, history.Title);
                    // DropDownOpening runs again so the History item's check mark reflects the
                    // loaded view.
                    Ui.Invoke(form, "vaultMenu_View_DropDownOpening");
                    Assert.False(historyItem.Checked);

                    // Reopened from the menu, the same pane shows its control again.
                    ClickViewItem(form, "vaultMenu_View_FileHistoryPane");
                    ProgramFixture.DoEvents(100);
                    // The same instance comes back: reopening reuses the closed pane rather than
                    // creating a new one.
                    Assert.Same(history, dockingPane.FindPane(3));
                    Assert.False(history.Closed);
                    Assert.True(form.HistoryPane.Visible);
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void AddressBarEnter_SelectsFolderOrFileAndRefusesUnknownPath()
        {
            using (new TestVault())
            {
                Vault.MakeDirectory("vault://Docs");
                VaultItem file = new VaultItem();
                file.FileData = new byte[] { 1, 2, 3 };
                // A three-byte file in Docs gives the file address something to resolve to.
                Vault.Put("vault://Docs/a.txt", file);
                VaultManagerForm form = ProgramFixture.OpenMainForm();
                // Answers every warning as it comes, so that a wrong refusal fails the test.
                List<Form> warnings = new List<Form>();
                Timer timer = ProgramFixture.AnswerEvery(form, warnings);
                try
                {
                    // A folder, typed without the root.
                    EnterAddress(form, "Docs");
                    Assert.Equal("vault://Docs", form.DirectoryPane.SelectedDirectory);

                    // A file, typed with a backslash, from another folder: its folder, then the file.
                    form.DirectoryPane.SelectRootNode();
                    ProgramFixture.DoEvents(100);
                    EnterAddress(form, @"vault://Docs\a.txt");
                    // The backslash is accepted as a separator, so no warning is raised.
                    Assert.Empty(warnings);
                    Assert.Equal("vault://Docs", form.DirectoryPane.SelectedDirectory);
                    // The Files pane fills in the background, hence WaitFor before the selection
                    // is checked.
                    ProgramFixture.WaitFor(() => form.FilesPane.CurrentSelection.Any(i => i.Path == "vault://Docs/a.txt"));

                    // An unknown path: a warning, and the selection stays.
                    EnterAddress(form, "Nowhere");
                    Assert.Single(warnings);
                    Assert.Equal("vault://Nowhere", Ui.Field<ToolStripComboBox>(form, "addressComboBox").Text);
                    Assert.Equal("vault://Docs", form.DirectoryPane.SelectedDirectory);
                }
                finally
                {
                    // The timer is disposed before Close, so it stops answering boxes during
                    // shutdown.
                    timer.Dispose();
                    Close(form);
                }
            }
        }

        [Fact]
        public void UpdateAddressBar_KeepsTwentyAndMovesARepeatedOneToTheEnd()
        {
            using (new TestVault())
            {
                VaultManagerForm form = ProgramFixture.OpenMainForm();
                List<Form> warnings = new List<Form>();
                Timer timer = ProgramFixture.AnswerEvery(form, warnings);
                try
                {
                    // The oldest address sorts before the newest, so removing it from the sorted
                    // combo moves the combo's selection; that must not navigate.
                    for (int i = 0; i <= 20; i++)
                    {
                        // Adds 21 addresses, F00 to F20, one more than the 20 kept, so F00 has to
                        // be dropped.
                        form.UpdateAddressBar("F" + i.ToString("00"));
                    }
                    // _recentItemList holds the addresses in order of use, oldest first, while the
                    // combo's items are sorted.
                    List<string> recent = Ui.Field<List<string>>(form, "_recentItemList");
                    ToolStripComboBox box = Ui.Field<ToolStripComboBox>(form, "addressComboBox");
                    Assert.Equal(Enumerable.Range(1, 20).Select(i => "F" + i.ToString("00")), recent);
                    Assert.Equal(20, box.Items.Count);
                    Assert.DoesNotContain("F00", box.Items.Cast<string>());
                    Assert.Equal("F20", box.Text);
                    // Pumps the queue so that any navigation set off by the selection change has
                    // time to raise a warning.
                    ProgramFixture.DoEvents(200);
                    Assert.Empty(warnings);

                    // F10 is already listed, so it moves to the end instead of being added again:
                    // the count stays 20 and F01 stays first.
                    form.UpdateAddressBar("F10");
                    Assert.Equal(20, recent.Count);
                    Assert.Equal("F10", recent.Last());
                    Assert.Equal("F01", recent.First());
                    Assert.Equal("F10", box.Text);
                }
                finally
                {
                    timer.Dispose();
                    Close(form);
                }
            }
        }
    }
}
