/*
 * Drives the vault through the program's own commands and main window: connecting and checking the
 * workflow schema, check-out and check-in with revisions and history, deleting, undeleting and
 * purging folders, renaming and moving, copying, and rejecting bad folder names. All but the first
 * test run inside Ui.OnMainForm against a vault of their own. Vault actions that report completion
 * through a callback go through Ui.Run, which hands them the done callback. Dialogs a command will
 * open are answered beforehand with Ui.AnswerOk or Ui.AnswerMessageBox. Tree changes are awaited
 * with Ui.Refresh or ProgramFixture.WaitFor before the vault's state is asserted.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using Xunit;

namespace Librarian.Tests
{
    /// <summary>
    /// The vault's jobs, done through the program's own commands on a vault of the test's own.
    /// </summary>
    public class VaultTests
    {
        [Fact]
        public void Connect_MakesTheWorkflowSchemaTheFormChecks_AndFailsOnAFileThatIsNoDatabase()
        {
            // The test vault points the connection setting at a fresh database file and connects,
            // so the main form opened next works against it.
            using (TestVault vault = new TestVault())
            {
                VaultManagerForm form = ProgramFixture.OpenMainForm();
                // The form's data manager is stopped before the form is closed and disposed;
                // WorkflowSchemaValid is static, so it still holds what opening the form found.
                form.DataManager.Stop();
                form.Close();
                form.Dispose();
                Assert.True(VaultManagerForm.WorkflowSchemaValid);

                // A separate SQLite file, opened directly, holds no workflow tables, so validation
                // returns false for it.
                string emptyFile = vault.DatabaseFile + ".empty";
                using (DbConnection empty = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
                {
                    empty.ConnectionString = "Data Source=" + emptyFile;
                    empty.Open();
                    Assert.False(LibrarianSchema.ValidateLibrarianWorkflowSchema(empty, 200));
                }
                File.Delete(emptyFile);

                // Overwriting the vault's own file with 200 'x' characters leaves a file that is
                // not a database, so connecting again throws some DbException.
                File.WriteAllText(vault.DatabaseFile, new string('x', 200));
                Assert.ThrowsAny<DbException>(() => Vault.Connect());
            }
        }

        [Fact]
        public void CheckOutThenCheckIn_MakesANewRevision_AndTheHistoryGrows()
        {
            Ui.OnMainForm(form =>
            {
                // A unique local file name keeps runs apart; path is where that file is expected
                // to land after being put at the vault root.
                string local = Path.Combine(Path.GetTempPath(), "Label-" + Guid.NewGuid().ToString("N") + ".btw");
                string path = "vault://" + Path.GetFileName(local);
                try
                {
                    File.WriteAllText(local, "one");
                    // The submit dialog is answered before PutFiles opens it, and its comment box
                    // supplies the check-in comment.
                    Ui.AnswerOk<SubmitForm>(dialog => dialog.Controls["commentBox"].Text = "first");
                    Ui.Run(done => VaultActions.PutFiles(Constants.VaultRootString, new[] { local }, done));

                    // Locking and then unlocking adds "Checked Out" and "Undo Check Out" to the
                    // history.
                    List<VaultItem> items = new List<VaultItem> { Vault.Get(path, VaultItem.Property.Path) };
                    Ui.Run(done => VaultActions.Lock(items, done));
                    Assert.Equal(WindowsIdentity.GetCurrent().Name, Vault.Get(path, VaultItem.Property.Login).LockUser);
                    Ui.Run(done => VaultActions.Unlock(items, done));
                    Assert.False(Vault.Get(path, VaultItem.Property.IsLocked).Locked);
                    // This lock is left in place, so the next PutFiles checks the file in, making
                    // revision 2 and clearing the lock.
                    Ui.Run(done => VaultActions.Lock(new List<VaultItem> { Vault.Get(path, VaultItem.Property.Path) }, done));

                    File.WriteAllText(local, "two");
                    Ui.AnswerOk<SubmitForm>(dialog => dialog.Controls["commentBox"].Text = "second");
                    Ui.Run(done => VaultActions.PutFiles(Constants.VaultRootString, new[] { local }, done));
                }
                finally
                {
                    // The local copy goes whether or not the steps succeed; the vault keeps its
                    // own data.
                    File.Delete(local);
                }

                VaultItem file = Ui.Get(path);
                Assert.Equal(2, file.Revision);
                Assert.Equal("two", Ui.Text(file.FileData));
                Assert.Equal("second", file.Comment);
                Assert.False(file.Locked);
                // The "?1" suffix reads revision 1, which still holds "one".
                Assert.Equal("one", Ui.Text(Ui.Get(path + "?1").FileData));
                // Five entries in order: add, lock, undo lock, lock, check-in.
                Assert.Equal(new[] { "Added", "Checked Out", "Undo Check Out", "Checked Out", "Checked In" },
                    Ui.HistoryOf(path).Select(t => t.Action));
            });
        }

        [Fact]
        public void DeletingAFolderDeletesItsFiles_UndeleteBringsThemBack_AndPurgeRemovesThem()
        {
            Ui.OnMainForm(form =>
            {
                // Gone is deleted straight through the vault, so it shows in the tree only once
                // deleted items are shown.
                Ui.Put("vault://Box/in.btw", "x");
                Ui.Put("vault://Gone/out.btw", "y");
                Vault.Delete("vault://Gone");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Box"));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Box"));
                // The confirmation is answered in advance; deletion is not awaited, so the test
                // waits for Box to leave the tree.
                Ui.AnswerMessageBox(DialogResult.OK);
                form.DirectoryPane.DeleteDirectory();
                ProgramFixture.WaitFor(() => !Ui.Folders(form).Contains("vault://Box"));
                // The file inside was marked deleted along with its folder.
                Assert.True(Vault.Get("vault://Box/in.btw", VaultItem.Property.Deleted).IsDeleted);

                // Showing deleted items brings both deleted folders back into the tree so they can
                // be selected.
                form.ShowDeletedItems = true;
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Box") && Ui.Folders(form).Contains("vault://Gone"));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Box"));
                form.DirectoryPane.UndeleteDirectory();
                // Undeleting clears the flag, and the file's history gains Deleted then Undeleted
                // after Added.
                Assert.False(Vault.Get("vault://Box", VaultItem.Property.Deleted).IsDeleted);
                Assert.Equal(new[] { "Added", "Deleted", "Undeleted" }, Ui.HistoryOf("vault://Box/in.btw").Select(t => t.Action));

                // A purged folder takes its files with it.
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Gone"));
                // Purge asks through a custom message form; answering OK removes Gone and its file
                // outright while Box stays.
                Ui.AnswerOk<CustomMessageForm>();
                Ui.Invoke(form.DirectoryPane, "directoryMenuPurge_Click");
                Assert.False(Vault.Exists("vault://Gone/out.btw"));
                Assert.False(Vault.Exists("vault://Gone"));
                Assert.True(Vault.Exists("vault://Box/in.btw"));
            });
        }

        [Fact]
        public void RenamingAFolderTakesItsFiles_AndAMovedFileKeepsItsHistory()
        {
            Ui.OnMainForm(form =>
            {
                Ui.Put("vault://Old/a.btw", "a");
                Vault.MakeDirectory("vault://Target");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Target"));
                // With no folder selected, F2 has nothing to rename and the Apps key no menu to open.
                TreeView tree = Ui.Field<TreeView>(form.DirectoryPane, "directoryTreeView");
                // Clearing the selection makes both key presses take the no-selection path; the
                // test only needs neither to throw.
                tree.SelectedNode = null;
                foreach (Keys key in new[] { Keys.F2, Keys.Apps })
                    Ui.Call(tree, "OnKeyDown", new KeyEventArgs(key));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Old"));
                // The folder's label goes into edit, and Ui.EditLabel ends the edit with the new
                // name.
                form.DirectoryPane.RenameSelectedDirectory(false);
                Ui.EditLabel(form, "New");
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://New") && !Ui.Folders(form).Contains("vault://Old"));
                Assert.True(Vault.Exists("vault://New/a.btw"));
                Assert.False(Vault.Exists("vault://Old"));

                List<VaultItem> file = new List<VaultItem> { Vault.Get("vault://New/a.btw", VaultItem.Property.Name) };
                // The move keeps the file's history: at its new path it lists Added then Moved.
                Ui.Run(done => VaultActions.Move(file, "vault://Target", done));
                Assert.False(Vault.Exists("vault://New/a.btw"));
                Assert.Equal(new[] { "Added", "Moved" }, Ui.HistoryOf("vault://Target/a.btw").Select(t => t.Action));
            });
        }

        [Fact]
        public void CopyingAFolder_CopiesItsFilesAtTheirLatestRevision_ButNotTheDeletedOnes()
        {
            Ui.OnMainForm(form =>
            {
                Ui.Put("vault://Src/Sub/b.btw", "b");
                Ui.Put("vault://Src/c.btw", "c1");
                // Putting c.btw twice gives the source file revision 2.
                Ui.Put("vault://Src/c.btw", "c2");
                Ui.Put("vault://Src/gone.btw", "g");
                Vault.Delete("vault://Src/gone.btw");
                Vault.MakeDirectory("vault://Dest");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Dest"));
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Src"));
                // Copy and paste are the pane's menu handlers called directly, with no sender.
                form.DirectoryPane.editMenu_Copy_Click(null, EventArgs.Empty);
                Assert.True(form.DirectoryPane.SelectDirectory("vault://Dest"));
                form.DirectoryPane.editMenu_Paste_Click(null, EventArgs.Empty);
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://Dest/Src/Sub"));

                Assert.Equal("b", Ui.Text(Ui.Get("vault://Dest/Src/Sub/b.btw").FileData));
                VaultItem copy = Ui.Get("vault://Dest/Src/c.btw");
                // The copy starts again at revision 1 but holds the latest data, "c2", while the
                // source keeps revision 2 and the deleted file is not copied.
                Assert.Equal(1, copy.Revision);
                Assert.Equal("c2", Ui.Text(copy.FileData));
                Assert.False(Vault.Exists("vault://Dest/Src/gone.btw"));
                Assert.Equal(2, Ui.Get("vault://Src/c.btw").Revision);
            });
        }

        [Fact]
        public void ANewFolderNamedWithAReservedCharacterOrATakenName_ReopensTheEdit()
        {
            Ui.OnMainForm(form =>
            {
                Vault.MakeDirectory("vault://Taken");
                Ui.Refresh(form, () => Ui.Folders(form).Contains("vault://Taken"));
                form.DirectoryPane.SelectRootNode();
                // Creating a folder under the root adds a node named "New Folder" with its label
                // in edit.
                Ui.Invoke(form.DirectoryPane, "directoryMenu_CreateDirectory_Click");
                TreeNode node = Ui.Field<TreeView>(form.DirectoryPane, "directoryTreeView").Nodes.Find("vault://New Folder", true).Single();
                // "a|b" holds a reserved character and "taken" clashes with Taken despite the
                // case; each raises a message box, answered ahead, and the node returns to editing
                // and stays in the tree.
                foreach (string name in new[] { "a|b", "taken" })
                {
                    Ui.AnswerMessageBox(DialogResult.OK);
                    Ui.EditLabel(form, name);
                    Assert.True(node.IsEditing);
                    Assert.NotNull(node.TreeView);
                }
                Assert.False(Vault.Exists("vault://a|b"));

                // A valid name ends the edit and creates the folder in the vault.
                Ui.EditLabel(form, "Fresh");
                ProgramFixture.WaitFor(() => Ui.Folders(form).Contains("vault://Fresh"));
                Assert.True(Vault.Get("vault://Fresh", VaultItem.Property.IsFolder).IsDirectory);
            });
        }
    }
}
