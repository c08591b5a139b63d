/*
 * Calls the private handlers of the Files and History panes by name against a vault filled for
 * each test, answering the file dialog, submit form and confirmations ahead of each call, then
 * reads the vault or the local folder to see what the command did. Every answer has to be set up
 * before the handler runs, since the handler blocks inside the dialog it shows. Open and the
 * history commands hand their temporary file to the test's opener script, so no program is
 * started.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian.Core;
using Xunit;
using static Librarian.Tests.ProgramFixture;

namespace Librarian.Tests
{
    /// <summary>
    /// The Files pane's commands, from its context menu and keys.
    /// </summary>
    public class FileCommandTests : CommandTestBase
    {
        private void Menu(string handler)
        {
            // Ui.Invoke calls the handler by name on the Files pane, as its menu item would.
            Ui.Invoke(Form.FilesPane, handler);
        }

        private static bool IsLocked(string path)
        {
            // Asks for the lock property alone and reads Locked from the item that comes back.
            return Vault.Get(path, VaultItem.Property.IsLocked).Locked;
        }

        [Fact]
        public void GetOneFile_WritesItToTheFileChosen()
        {
            Put(Root + "a.txt", "alpha");
            Put(Root + "README", "read me");
            Open();
            SelectFiles(Root, "a.txt");
            // Answers the file dialog that Get File shows, naming a different file in the local
            // folder.
            ChooseFile(Local, "copy.txt");

            Menu("fileMenu_GetFile_Click");

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(Local, "copy.txt")));
            // A name with no extension is kept as it is, whatever file was got before.
            SelectFiles(Root, "README");
            ChooseFile(Local);
            Menu("fileMenu_GetFile_Click");
            Assert.Equal("read me", File.ReadAllText(Path.Combine(Local, "README")));
        }

        [Fact]
        public void GetSeveralFiles_WritesThemIntoTheFolderChosen_AfterYesToAllForThoseThere()
        {
            Put(Root + "a.txt", "alpha");
            Put(Root + "b.txt", "beta");
            LocalFile("a.txt", "old");
            LocalFile("b.txt", "old");
            Open();
            SelectFiles(Root, "a.txt", "b.txt");
            // Overwrite questions come up only after the folder is chosen, so Yes to All is set up
            // from inside this answer, before OK closes the folder dialog.
            Respond(folderDialog =>
            {
                Click("yesToAllButton");
                Find<TextBox>(folderDialog, "folderBox").Text = Local;
                Find<Button>(folderDialog, "okButton").PerformClick();
            });

            Menu("fileMenu_GetFile_Click");

            // Both files already on disk held "old", so this shows both were overwritten.
            Assert.Equal("alpha beta", File.ReadAllText(Path.Combine(Local, "a.txt")) + " " + File.ReadAllText(Path.Combine(Local, "b.txt")));
        }

        [Fact]
        public void CheckOut_GetsTheFileThenLocksIt()
        {
            Put(Root + "a.txt", "alpha");
            Open();
            SelectFiles(Root, "a.txt");
            // Folder mode: the file keeps its vault name, a.txt, in the local folder.
            ChooseFile(Local);

            Menu("fileMenu_CheckOut_Click");

            // The lock arrives after the handler returns, so the test waits for it before reading
            // the disk.
            WaitFor(() => IsLocked(Root + "a.txt"));
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(Local, "a.txt")));
        }

        [Fact]
        public void CheckIn_PutsTheLocalFilesAsNewRevisionsAndReleasesTheLocks_FilesNotOnDiskAreRefused()
        {
            // Both files are checked out, but only a.txt is written to disk below, so b.txt has
            // nothing to check in.
            Put(Root + "a.txt", "alpha", locked: true);
            Put(Root + "b.txt", "beta", locked: true);
            LocalFile("a.txt", "alpha 2");
            Open();
            SelectFiles(Root, "a.txt", "b.txt");
            // The submit form comes up after the folder is chosen, so its answer is set up through
            // next.
            ChooseFile(Local, next: () => Submit("second"));

            Menu("fileMenu_CheckIn_Click");

            WaitFor(() => !IsLocked(Root + "a.txt"));
            VaultItem b = Vault.Get(Root + "b.txt", VaultItem.Property.Revision);
            // a.txt got the new content and the comment; b.txt stays at revision 1 and stays
            // locked.
            Assert.Equal(new object[] { "alpha 2", "second", 1, true },
                new object[] { Content(Root + "a.txt"), Vault.Get(Root + "a.txt", VaultItem.Property.Comment).Comment, b.Revision, b.Locked });

            string refusal = null;
            SelectFiles(Root, "a.txt", "b.txt");
            // a.txt is no longer locked after the first check-in, and b.txt still has no local
            // file, so the program shows a message, whose text is kept.
            ChooseFile(Local, next: () => Click("OK", message => refusal = message.Text));
            Menu("fileMenu_CheckIn_Click");
            Assert.Equal(new object[] { 1, true }, new object[] { Vault.Get(Root + "b.txt", VaultItem.Property.Revision).Revision, IsLocked(Root + "b.txt") });
            Assert.NotNull(refusal);
        }

        [Fact]
        public void UndoCheckOut_OfADraft_AsksFirst_NoKeepsTheLock_YesReleasesIt()
        {
            AddWorkflow();
            Put(Root + "a.txt", "alpha", "Draft", true);
            Open();
            SelectFiles(Root, "a.txt");

            Click("No");
            Menu("fileMenu_UndoCheckOut_Click");
            // Choosing No changes nothing that could be waited for, so messages are pumped for 500
            // ms before the check.
            DoEvents(500);
            Assert.True(IsLocked(Root + "a.txt"));

            Click("Yes");
            Menu("fileMenu_UndoCheckOut_Click");
            WaitFor(() => !IsLocked(Root + "a.txt"));
        }

        [Fact]
        public void Delete_AsksFirst_CancelLeavesTheFile_OkDeletesIt_UndeleteBringsItBack()
        {
            Put(Root + "a.txt", "alpha");
            Open();
            // Deleted items stay listed, so a.txt can be selected again for Undelete after it is
            // deleted.
            Form.ShowDeletedItems = true;
            SelectFiles(Root, "a.txt");
            Func<bool> deleted = () => Vault.Get(Root + "a.txt", VaultItem.Property.Deleted).IsDeleted;

            Click("Cancel");
            Menu("fileMenu_Delete_Click");
            DoEvents(500);
            Assert.False(deleted());

            Click("OK");
            Menu("fileMenu_Delete_Click");
            WaitFor(deleted);

            SelectFiles(Root, "a.txt");
            Menu("fileMenu_Undelete_Click");
            WaitFor(() => !deleted());
        }

        [Fact]
        public void Purge_OfADeletedFile_RemovesItForGoodOnceConfirmed()
        {
            Put(Root + "a.txt", "alpha");
            Vault.Delete(Root + "a.txt");
            Open();
            Form.ShowDeletedItems = true;
            // Refreshed after the setting changes so that the deleted file gets a row.
            Form.RefreshView(false);
            SelectFiles(Root, "a.txt");
            Click("okButton");

            Menu("fileMenu_Purge_Click");

            WaitFor(() => !Vault.Exists(Root + "a.txt"));
            Assert.False(Vault.Exists(Root + "a.txt"));
        }

        [Fact]
        public void AddComment_StoresTheCommentOnTheLatestRevision()
        {
            Put(Root + "a.txt", "alpha");
            // The second put makes revision 2, the latest.
            Put(Root + "a.txt", "alpha 2");
            Open();
            SelectFiles(Root, "a.txt");
            Submit("reviewed");

            Menu("fileMenu_AddComment_Click");

            // A path ending in ?1 reads revision 1, whose comment stays null.
            Assert.Equal(new[] { null, "reviewed" }, new[] { Vault.Get(Root + "a.txt?1", VaultItem.Property.Comment).Comment, Vault.Get(Root + "a.txt", VaultItem.Property.Comment).Comment });
        }

        [Fact]
        public void EmbeddedRevisionLog_WithTheProgramMissing_SaysSoInAMessageThatTakesKeys_WhileTheWindowTakesNone()
        {
            Put(Root + "label.btw", "label");
            Open();
            SelectFiles(Root, "label.btw");
            bool[] taken = null;
            Respond(message =>
            {
                // A key as the message loop meets it, first handed to the program's input filter.
                Func<Control, bool> takes = control =>
                {
                    // WM_KEYDOWN for Enter, addressed to the control's handle, which is created
                    // here if it does not exist yet.
                    Message key = Message.Create(control.Handle, 0x0100, (IntPtr)Keys.Enter, IntPtr.Zero);
                    // FilterMessage returns true when a filter swallows the message, so a key
                    // counts as taken when no filter stops it.
                    return !Application.FilterMessage(ref key);
                };
                Button ok = Find<Button>(message, "OK");
                taken = new[] { takes(ok), takes(Tree) };
                ok.PerformClick();
            });

            Menu("fileMenu_EmbeddedRevisionLog_Click");

            // The message's button takes the key and the tree in the main window does not.
            Assert.Equal(new[] { true, false }, taken);
        }

        [Fact]
        public void Open_WritesAnOrdinaryFileToATemporaryFileForTheDesktop_RemovedWhenTheWindowCloses()
        {
            Put(Root + "open-me.txt", "alpha");
            Open();
            SelectFiles(Root, "open-me.txt");
            string opened = UseTestOpener();

            Menu("fileMenu_Open_Click");

            // Single fails unless exactly one copy was written anywhere below the VaultManager
            // temporary folder.
            string temporary = System.IO.Directory.GetFiles(Path.Combine(Path.GetTempPath(), "VaultManager"), "open-me.txt", SearchOption.AllDirectories).Single();
            Assert.Equal("alpha", File.ReadAllText(temporary));
            // echo ends its line with a newline, which Trim removes before the path is compared.
            WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim() == temporary);
            Form.Close();
            // Closing the window deletes the temporary copy.
            Assert.False(File.Exists(temporary));
        }

        /// <summary>
        /// Shows the history of the file and selects the entry of the revision with the action.
        /// </summary>
        private void SelectHistory(string file, int revision, string action)
        {
            SelectFiles(Root, file);
            AxReportControl list = Ui.Field<AxReportControl>(Form.HistoryPane, "historyReportControl");
            // Re-run on each call, because the history list can be filled again and hand back new
            // rows.
            Func<XtremeReportControl.ReportRow> row = () => list.Rows.FirstOrDefault(r =>
            {
                // The history row's Tag is the key the data manager uses to look up that entry's
                // item.
                VaultItem item = Form.DataManager.GetVaultItem((string)r.Record.Tag);
                return item != null && item.Revision == revision && item.Action == action;
            });
            WaitFor(() => row() != null);
            row().Selected = true;
        }

        [Fact]
        public void HistoryGetRevisionAndOpen_WriteTheSelectedRevision()
        {
            Put(Root + "open-revision.txt", "one");
            Put(Root + "open-revision.txt", "two");
            Open();
            SelectHistory("open-revision.txt", 1, "Added");
            // Answers only the dialog of Get Revision; Open asks nothing, and the opener script
            // takes its file.
            ChooseFile(Local, "h1.txt");
            UseTestOpener();

            Ui.Invoke(Form.HistoryPane, "historyMenu_GetRevision_Click");
            Ui.Invoke(Form.HistoryPane, "historyMenu_Open_Click");

            // Revision 1 is written, not the latest revision 2, both to the chosen file and to the
            // temporary copy.
            Assert.Equal("one", File.ReadAllText(Path.Combine(Local, "h1.txt")));
            Assert.Equal("one", File.ReadAllText(System.IO.Directory.GetFiles(Path.Combine(Path.GetTempPath(), "VaultManager"), "open-revision.txt", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void HistoryAddAndEditComment_StoreTheCommentsOnTheRevisionAndTheEntry()
        {
            Put(Root + "h.txt", "one");
            Put(Root + "h.txt", "two");
            Open();
            SelectHistory("h.txt", 1, "Added");
            Submit("on one");

            Ui.Invoke(Form.HistoryPane, "historyMenu_AddComment_Click");

            // The comment lands on revision 1 itself, read back by its ?1 path.
            Assert.Equal("on one", Vault.Get(Root + "h.txt?1", VaultItem.Property.Comment).Comment);
            SelectHistory("h.txt", 2, "Checked In");
            Submit("edited");
            Ui.Invoke(Form.HistoryPane, "historyMenu_EditComment_Click");
            // The entry is selected again, since the edit fills the list again, and the test waits
            // until the new comment shows.
            SelectHistory("h.txt", 2, "Checked In");
            WaitFor(() => Form.HistoryPane.CurrentSelection.Comment == "edited");
        }

        [Fact]
        public void HistoryMenu_OpensOnARightClickOnlyWithAnEntrySelected()
        {
            Put(Root + "h.txt", "one");
            Put(Root + "h.txt", "two");
            Open();
            SelectHistory("h.txt", 1, "Added");
            AxReportControl list = Ui.Field<AxReportControl>(Form.HistoryPane, "historyReportControl");
            ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(Form.HistoryPane, "historyMenu");
            // Calls the list helper's private handler as a right click would, at a point inside
            // the list.
            Action rightClick = () => Ui.Call(Ui.Field<object>(Form.HistoryPane, "_reportHelper"), "control_ContextMenuRequested", list,
                new _DReportControlEvents_ContextMenuEvent { x = 10, y = 10 });

            rightClick();
            Assert.True(menu.Visible);
            menu.Close();
            foreach (XtremeReportControl.ReportRow row in list.Rows)
                row.Selected = false;
            rightClick();
            // With no row selected, the right click opens no menu.
            Assert.False(menu.Visible);
        }

        [Fact]
        public void Properties_ListThoseOfTheFile_AndOfTheSelectedRevision()
        {
            Put(Root + "h.txt", "one");
            Put(Root + "h.txt", "two");
            Open();
            SelectHistory("h.txt", 1, "Added");
            var shown = new System.Collections.Generic.Dictionary<string, string>();
            // Collects each property row, its name from the first column and its value from the
            // second, and the name box; a second read overwrites the keys the first one set.
            Action<Form> read = properties =>
            {
                foreach (ListViewItem item in Find<ListView>(properties, "propertyList").Items)
                    shown[item.Text] = item.SubItems[1].Text;
                shown["name box"] = Find<TextBox>(properties, "nameBox").Text;
            };

            Click("okButton", read);
            Menu("fileMenu_Properties_Click");
            // File Properties shows the latest revision, 2, and the bare file name.
            Assert.Equal(new[] { "2", "h.txt" }, new[] { shown["Revision"], shown["name box"] });
            Click("okButton", read);
            Ui.Invoke(Form.HistoryPane, "historyMenu_Properties_Click");
            // History Properties shows the selected revision, 1, with its full vault path.
            Assert.Equal(new[] { "1", Root + "h.txt", "h.txt" }, new[] { shown["Revision"], shown["Path"], shown["name box"] });
        }
    }
}
