/*
 * Drives the Folders pane of a freshly opened main window against a test vault and checks what
 * each command leaves in the vault: adding files, dropping a desktop folder, naming a new folder,
 * deleting, undeleting, purging and renaming. Each test first prepares vault items or local files,
 * then opens the window, then arranges the answer to every dialog the command will raise, and only
 * then runs the command, so each dialog finds its answer ready. Work that ends in the background
 * is awaited with WaitFor before the asserts read the vault.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Seagull.Librarian.Core;
using Xunit;
using static Librarian.Tests.ProgramFixture;

namespace Librarian.Tests
{
    /// <summary>
    /// The Folders pane's commands, from its context menu and keys.
    /// </summary>
    public class FolderCommandTests : CommandTestBase
    {
        [Fact]
        public void AddFiles_PutsTheChosenFilesWithCommentStateAndLock_OkWaitingForARequiredComment()
        {
            // RequireCommentOnCheckIn is the setting the test relies on to hold the submit form's
            // OK disabled until a comment is typed.
            AddWorkflow();
            new VaultSettings { RequireCommentOnCheckIn = true }.Save();
            LocalFile("a.txt", "alpha");
            LocalFile("b.txt", "beta");
            Open();
            // Starts true, so if the submit answer never runs the value stays true and
            // Assert.False below fails.
            bool okBeforeComment = true;
            // The submit form's answer is arranged inside the file dialog's answer, before that
            // dialog's OK click, because pressing OK there leads on to the submit form.
            Respond(fileDialog =>
            {
                Click("okButton", submit =>
                {
                    // Read before any comment is typed, while the required comment is still
                    // missing.
                    okBeforeComment = Find<Button>(submit, "okButton").Enabled;
                    Find<TextBox>(submit, "commentBox").Text = "first";
                    Find<CheckBox>(submit, "keepCheckedOutBox").Checked = true;
                });
                Find<TextBox>(fileDialog, "folderBox").Text = Local;
                // Both names go in one quoted, space-separated string, the form a multi-select
                // file dialog uses.
                Find<TextBox>(fileDialog, "nameBox").Text = "\"a.txt\" \"b.txt\"";
                Find<Button>(fileDialog, "okButton").PerformClick();
            });

            Form.DirectoryPane.AddFiles();

            // Waits for the second file to arrive before a.txt is checked.
            WaitFor(() => Vault.Exists(Root + "b.txt"));
            Assert.False(okBeforeComment);
            VaultItem item = Vault.Get(Root + "a.txt", VaultItem.Property.Comment);
            // Content, comment, state, lock and lock owner are compared as one array, so a failure
            // shows all five. The lock owner is the current Windows account because Keep checked
            // out was ticked.
            Assert.Equal(new object[] { "alpha", "first", "Draft", true, System.Security.Principal.WindowsIdentity.GetCurrent().Name },
                new object[] { Content(Root + "a.txt"), item.Comment, item.State, item.Locked, item.LockUser });
        }

        [Fact]
        public void DroppingAFolderFromTheDesktop_AddsItWithItsSubfoldersEmptyOnesToo()
        {
            // Sub holds a file and Empty holds nothing, so the drop must create a folder that no
            // file path implies.
            LocalFile(Path.Combine("Labels", "Sub", "x.txt"), "x");
            System.IO.Directory.CreateDirectory(Path.Combine(Local, "Labels", "Empty"));
            Open();
            Submit("dropped");

            // Only the top folder is in the FileDrop list, so its subfolders must come from the
            // command walking it.
            DragOnto(Root, new DataObject(DataFormats.FileDrop, new[] { Path.Combine(Local, "Labels") }), 1, DragDropEffects.Copy);

            // Waiting for the empty folder covers the case no file forces. The file under Sub then
            // shows that content was copied as well.
            WaitFor(() => Vault.Exists(Root + "Labels/Empty"));
            Assert.Equal("x", Content(Root + "Labels/Sub/x.txt"));
        }

        [Fact]
        public void NewFolder_TakesANumberedNameWhenTheNameIsTaken()
        {
            // The plain name is taken, and number 1 is held by a deleted folder, so the command
            // has to go on to number 2.
            Vault.MakeDirectory(Root + Properties.Resources.newFolderName);
            // A deleted folder, hidden from the tree, holds its name too.
            Vault.MakeDirectory(Root + string.Format(Properties.Resources.newFolderNameWithNumber, 1));
            Vault.Delete(Root + string.Format(Properties.Resources.newFolderNameWithNumber, 1));
            Open();
            Ui.Invoke(Form.DirectoryPane, "directoryMenu_CreateDirectory_Click");
            // Nodes are keyed by full vault path. Find with false searches only the selected
            // node's own children.
            TreeNode node = Form.DirectoryPane.CurrentSelected.Nodes.Find(Root + string.Format(Properties.Resources.newFolderNameWithNumber, 2), false)[0];

            // A null label means the edit ended with the proposed name unchanged, so the folder is
            // created under the numbered name.
            Ui.Call(Form.DirectoryPane, "directoryTreeView_AfterLabelEdit", Tree, new NodeLabelEditEventArgs(node, null));

            Assert.True(Vault.Exists(node.Name));
        }

        [Fact]
        public void Delete_AsksFirst_CancelLeavesTheFolder_OkDeletesIt_TheRootIsRefused()
        {
            Vault.MakeDirectory(Root + "Labels");
            Open();
            SelectNode(Root + "Labels");

            // Each confirmation answer is arranged before the DeleteDirectory call that raises the
            // box.
            Click("Cancel");
            Form.DirectoryPane.DeleteDirectory();
            // A deleted folder stays in the vault flagged IsDeleted, so Get still returns it.
            Assert.False(Vault.Get(Root + "Labels", VaultItem.Property.Deleted).IsDeleted);

            Click("OK");
            Form.DirectoryPane.DeleteDirectory();
            Assert.True(Vault.Get(Root + "Labels", VaultItem.Property.Deleted).IsDeleted);

            string refusal = null;
            // Captures the caption of the box that refuses the root. It is expected to be the
            // product name.
            Click("OK", box => refusal = box.Text);
            SelectNode(Root);
            Form.DirectoryPane.DeleteDirectory();
            Assert.Equal(Seagull.Librarian.Core.Identity.Product.Name, refusal);
        }

        [Fact]
        public void Undelete_BringsADeletedFolderBack_PurgeRemovesOneForGoodOnceConfirmed()
        {
            Vault.MakeDirectory(Root + "Back");
            Vault.MakeDirectory(Root + "Gone");
            Vault.Delete(Root + "Back");
            Vault.Delete(Root + "Gone");
            Open();
            // Deleted folders are hidden from the tree unless ShowDeletedItems is set. RefreshView
            // then rebuilds the tree so SelectNode can reach them.
            Form.ShowDeletedItems = true;
            Form.RefreshView(false);

            SelectNode(Root + "Back");
            Form.DirectoryPane.UndeleteDirectory();
            SelectNode(Root + "Gone");
            // Purge asks first, and okButton confirms it.
            Click("okButton");
            Ui.Invoke(Form.DirectoryPane, "directoryMenuPurge_Click");

            Assert.False(Vault.Get(Root + "Back", VaultItem.Property.Deleted).IsDeleted);
            // After a purge Exists is false, unlike a plain delete, which leaves the item in place
            // flagged IsDeleted.
            Assert.False(Vault.Exists(Root + "Gone"));
        }

        [Fact]
        public void Properties_OfAFolder_RenameItWhenANewNameIsGiven()
        {
            Vault.MakeDirectory(Root + "Old");
            Open();
            SelectNode(Root + "Old");
            Click("okButton", properties => Find<TextBox>(properties, "nameBox").Text = "New");

            Ui.Invoke(Form.DirectoryPane, "propertiesToolStripMenuItem_Click");

            Assert.True(Vault.Exists(Root + "New"));
            // The tree is checked too, by looking up the node under its new path.
            Node(Root + "New");
        }
    }
}
