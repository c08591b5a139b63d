/*
 * Drives the main vault window through its menu handlers, tree and file list, then checks the
 * vault, as a user's cut, copy, paste, drag, purge and lock actions would. CommandTestBase gives
 * each test its own vault and local folder, opens the window with Open only after the test has put
 * what it needs, and answers modal dialogs through a timer set up before the handler that shows
 * them, because that handler blocks until the dialog closes. Dispose puts back every static the
 * commands touch (the clipboard and drag trackers, denied permissions, PATH) so the next test, run
 * alone, starts from nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using Seagull.Security;
using Xunit;
using static Librarian.Tests.ProgramFixture;

namespace Librarian.Tests
{
    /// <summary>
    /// A test of the commands and their dialogs: its own vault, a local folder for files on disk,
    /// and the main window opened past the licence check once the vault holds what the test puts.
    /// </summary>
    public abstract class CommandTestBase : IDisposable
    {
        protected const string Root = Constants.VaultRootString;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh vault, which Dispose
        /// removes.
        /// </summary>
        private readonly TestVault _vault = new TestVault();
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test's folder name is new;
        /// Dispose deletes it with all its contents, the opener script included.
        /// </summary>
        protected readonly string Local = Path.Combine(Path.GetTempPath(), "CommandTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read at construction, before UseTestOpener can prepend Local, so Dispose can put back
        /// the value the test started with.
        /// </summary>
        private readonly string _path = Environment.GetEnvironmentVariable("PATH");
        /// <summary>
        /// Stays null until Open, and Dispose only stops and closes it when set, so a test that
        /// never opens the window still cleans up.
        /// </summary>
        protected VaultManagerForm Form;

        protected CommandTestBase()
        {
            System.IO.Directory.CreateDirectory(Local);
        }

        /// <summary>
        /// Virtual so a derived test can add its own cleanup. The data manager is stopped before
        /// Close and Dispose, then the statics are reset, because they outlive the form and would
        /// carry a pending cut or drag into the next test.
        /// </summary>
        public virtual void Dispose()
        {
            if (Form != null)
            {
                Form.DataManager.Stop();
                Form.Close();
                Form.Dispose();
            }
            CopyPasteTracker.Object = null;
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.None;
            DragTracker.Object = null;
            DragTracker.Source = DragTracker.SourceType.None;
            // VaultSecurityContext refuses exactly what this set holds, so a refusal left here
            // would deny that permission in every later test.
            SecurityManager.DeniedForTests.Clear();
            Environment.SetEnvironmentVariable("PATH", _path);
            _vault.Dispose();
            System.IO.Directory.Delete(Local, true);
        }

        /// <summary>
        /// Must come after the Put and MakeDirectory calls the test needs, since the window reads
        /// the vault as it opens.
        /// </summary>
        protected void Open()
        {
            Form = OpenMainForm();
        }

        /// <summary>
        /// The text is stored as UTF-8 bytes. Putting the same path again makes a new revision,
        /// which the history tests rely on: two puts give revision 1 Added and revision 2 Checked
        /// In.
        /// </summary>
        protected static void Put(string path, string content, string state = null, bool locked = false)
        {
            Vault.Put(path, new VaultItem { FileData = System.Text.Encoding.UTF8.GetBytes(content), State = state, Locked = locked });
        }

        protected static string Content(string path)
        {
            // Asks only for FileData, of the latest revision unless the path names one, and
            // decodes it as UTF-8 to match Put.
            return System.Text.Encoding.UTF8.GetString(Vault.Get(path, VaultItem.Property.FileData).FileData);
        }

        protected string LocalFile(string name, string content)
        {
            string file = Path.Combine(Local, name);
            // The parent folders are created first, so a name holding a subfolder can be written.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Makes a script of the test's own the desktop's opener, first on PATH, so that no program
        /// starts; it writes the file it is handed into the file returned.
        /// </summary>
        protected string UseTestOpener()
        {
            string opened = Path.Combine(Local, "opened");
            // The script writes its first argument, the file to open, into opened, so a test can
            // wait for that file to learn what was handed over.
            string script = LocalFile("xdg-open", "#!/bin/sh\necho \"$1\" > '" + opened + "'\n");
            // File.WriteAllText sets no execute bit, and waiting for chmod to exit makes sure the
            // script can run before anything calls it.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            // Local goes first, so its script is found before any opener already on PATH; Dispose
            // puts the saved PATH back.
            Environment.SetEnvironmentVariable("PATH", Local + Path.PathSeparator + _path);
            return opened;
        }

        /// <summary>
        /// A workflow of two states: Draft (unpublished, the default on add) and Released
        /// (published), which may follow Draft.
        /// </summary>
        protected static void AddWorkflow()
        {
            new Workflow().UpdateWorkflow(new WorkflowChange
            {
                FileStatesToAdd = new List<FileState>
                {
                    new FileState("Draft", 1, false, true, true, false, new int[0]),
                    new FileState("Released", 2, true, false, false, false, new[] { 1 })
                }
            });
        }

        /// <summary>
        /// Shows the folder in the tree and its files in the files pane, selecting those named.
        /// </summary>
        protected void SelectFiles(string folder, params string[] names)
        {
            // SelectDirectory returns false when the folder is not shown, and asserting that stops
            // the test here instead of in a later wait.
            Assert.True(Form.DirectoryPane.SelectDirectory(folder));
            AxReportControl list = Ui.Field<AxReportControl>(Form.FilesPane, "fileReportControl");
            // The rows can arrive after SelectDirectory returns, so this polls until every name
            // has a row; each record's Tag holds the file's full vault path, as VaultPath builds
            // it.
            WaitFor(() => names.All(n => list.Rows.Any(r => (string)r.Record.Tag == VaultPath(folder, n))));
            // Every row is set, so a row not named is deselected; with no names given, nothing
            // stays selected.
            foreach (XtremeReportControl.ReportRow row in list.Rows)
                row.Selected = names.Any(n => (string)row.Record.Tag == VaultPath(folder, n));
        }

        protected TreeView Tree
        {
            get { return Ui.Field<TreeView>(Form.DirectoryPane, "directoryTreeView"); }
        }

        /// <summary>
        /// The folder's node, once the tree shows it.
        /// </summary>
        protected TreeNode Node(string path)
        {
            // TreeNodeCollection.Find matches node Name, so this needs every node named by its
            // full vault path, and it searches all levels.
            WaitFor(() => Tree.Nodes.Find(path, true).Length > 0);
            return Tree.Nodes.Find(path, true)[0];
        }

        protected TreeNode SelectNode(string path)
        {
            // The assignment yields the node, so a caller can keep it and read its ImageIndex
            // later.
            return Tree.SelectedNode = Node(path);
        }

        /// <summary>
        /// Drags over the folder's node and drops there, with the keys and effect given.
        /// </summary>
        protected void DragOnto(string folder, IDataObject data, int keyState, DragDropEffects effect)
        {
            TreeNode node = Node(folder);
            // Scrolled into view first, so that Bounds places the point on the visible node.
            node.EnsureVisible();
            // DragEventArgs carries screen coordinates, so a point 5 pixels inside the node is
            // turned from tree coordinates to screen coordinates.
            System.Drawing.Point point = Tree.PointToScreen(new System.Drawing.Point(node.Bounds.X + 5, node.Bounds.Y + 5));
            // The private handlers are called in the order a real drag raises them: DragOver with
            // every effect allowed and none chosen yet, then DragDrop with the chosen effect.
            Ui.Call(Form.DirectoryPane, "directoryTreeView_DragOver", Tree, new DragEventArgs(data, keyState, point.X, point.Y, DragDropEffects.All, DragDropEffects.None));
            Ui.Call(Form.DirectoryPane, "directoryTreeView_DragDrop", Tree, new DragEventArgs(data, keyState, point.X, point.Y, DragDropEffects.All, effect));
        }

        protected static string VaultPath(string folder, string name)
        {
            // For example, folder "X" with "a.txt" gives "X/a.txt", and "X/" gives "X/a.txt" too,
            // with no doubled slash.
            return folder.EndsWith("/") ? folder + name : folder + "/" + name;
        }

        /// <summary>
        /// Answers the next modal dialog, whatever its type (the file dialog's form is the stub
        /// library's own), as ProgramFixture.Answer does.
        /// </summary>
        protected static void Respond(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread, and a modal dialog's own message loop
            // keeps it ticking while ShowDialog blocks the handler, so this must be started before
            // that handler is called.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // The last visible modal form is the one opened most recently, so a dialog shown
                // on top of another is answered first.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog != null)
                {
                    // Disposed before answering, so each Respond answers one dialog only; a dialog
                    // that follows needs its own Respond, set up before this answer closes the
                    // current one.
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answers the next dialog by clicking the button with the name or text given.
        /// </summary>
        protected static void Click(string button, Action<Form> before = null)
        {
            Respond(dialog =>
            {
                if (before != null)
                    before(dialog);
                // Find throws if no button matches, so a dialog other than the one expected fails
                // the test here.
                Find<Button>(dialog, button).PerformClick();
            });
        }

        /// <summary>
        /// Answers the file dialog: the folder, the name (none in folder mode), then OK; then the
        /// dialog that follows, if next is given.
        /// </summary>
        protected static void ChooseFile(string folder, string name = null, Action next = null)
        {
            Click("okButton", dialog =>
            {
                // next runs before OK is clicked, so its timer is already running when the program
                // shows the dialog after this one.
                if (next != null)
                    next();
                Find<TextBox>(dialog, "folderBox").Text = folder;
                // With no name, as in folder mode, the name box keeps whatever the dialog put
                // there.
                if (name != null)
                    Find<TextBox>(dialog, "nameBox").Text = name;
            });
        }

        /// <summary>
        /// Answers the submit form with the comment, keeping the state it offers.
        /// </summary>
        protected static void Submit(string comment)
        {
            Click("okButton", dialog => Find<TextBox>(dialog, "commentBox").Text = comment);
        }

        /// <summary>
        /// The control named, or the button with the text (a message box's buttons have no name).
        /// </summary>
        protected static T Find<T>(Form form, string name) where T : Control
        {
            // The name is searched through all nested controls; the text fallback looks only at
            // the form's own controls and drops the & mnemonic marks, so "&Yes" matches "Yes".
            // First throws when neither matches.
            return form.Controls.Find(name, true).OfType<T>().FirstOrDefault()
                ?? form.Controls.OfType<T>().First(c => c.Text.Replace("&", "") == name);
        }
    }

    /// <summary>
    /// Cut, copy and paste, drag and drop, Purge Deleted Items, and the rules they rest on.
    /// </summary>
    public class CommandTests : CommandTestBase
    {
        private bool IsDimmed(string file)
        {
            AxReportControl list = Ui.Field<AxReportControl>(Form.FilesPane, "fileReportControl");
            // The row's first cell counts as dimmed when bit 16 (value 65536) of its icon is set.
            // First throws if the file has no row at all.
            return (list.Rows.First(r => (string)r.Record.Tag == file).Record[0].Icon & (1 << 16)) != 0;
        }

        [Fact]
        public void CutAndPasteOfFiles_MovesThemToTheFolder_CopyAndPasteCopiesThem()
        {
            Put(Root + "A/a.txt", "alpha");
            Put(Root + "A/b.txt", "beta");
            Vault.MakeDirectory(Root + "B");
            Open();
            SelectFiles(Root + "A", "a.txt");
            // The handlers are called directly with a null sender, as the menus would call them.
            Form.FilesPane.editMenu_Cut_Click(null, EventArgs.Empty);
            SelectNode(Root + "B");
            Form.FilesPane.editMenu_Paste_Click(null, EventArgs.Empty);
            // The test also waits for the tracker to clear, as a finished paste leaves it, so the
            // next cut or copy does not start while this one is still pending.
            WaitFor(() => Vault.Exists(Root + "B/a.txt") && CopyPasteTracker.Object == null);

            SelectFiles(Root + "A", "b.txt");
            Form.FilesPane.editMenu_Copy_Click(null, EventArgs.Empty);
            SelectNode(Root + "B");
            Form.FilesPane.editMenu_Paste_Click(null, EventArgs.Empty);
            WaitFor(() => Vault.Exists(Root + "B/b.txt") && CopyPasteTracker.Object == null);

            // The cut took a.txt away from A, and the copy left b.txt where it was.
            Assert.Equal(new[] { false, true }, new[] { Vault.Exists(Root + "A/a.txt"), Vault.Exists(Root + "A/b.txt") });

            // A name already taken is refused, and the pane still holds the folder's own files alone.
            SelectFiles(Root + "A", "b.txt");
            Form.FilesPane.editMenu_Copy_Click(null, EventArgs.Empty);
            SelectFiles(Root + "B", "b.txt");
            // The refusal comes up as a message box while the paste runs, so its OK is set up
            // first.
            Click("OK");
            Form.FilesPane.editMenu_Paste_Click(null, EventArgs.Empty);
            WaitFor(() => CopyPasteTracker.Object == null);
            Assert.Equal(new[] { Root + "B/a.txt", Root + "B/b.txt" }, Ui.Files(Form).OrderBy(t => t));

            // A cut onto a name already taken is set aside, and so is a cut pasted back into its own
            // folder, whose row is drawn undimmed again.
            SelectFiles(Root + "A", "b.txt");
            Form.FilesPane.editMenu_Cut_Click(null, EventArgs.Empty);
            SelectFiles(Root + "B", "a.txt");
            Form.FilesPane.editMenu_Paste_Click(null, EventArgs.Empty);
            WaitFor(() => CopyPasteTracker.Object == null);
            Assert.Equal(new[] { Root + "B/a.txt", Root + "B/b.txt" }, Ui.Files(Form).OrderBy(t => t));
            // B/a.txt is still selected and B is still the current folder, so this cut is pasted
            // back into its own folder.
            Form.FilesPane.editMenu_Cut_Click(null, EventArgs.Empty);
            Form.FilesPane.editMenu_Paste_Click(null, EventArgs.Empty);
            WaitFor(() => CopyPasteTracker.Object == null);
            Assert.False(IsDimmed(Root + "B/a.txt"));
        }

        [Fact]
        public void CutAndPasteOfFolders_MovesThemIntoTheFolder_NeverIntoThemselves()
        {
            Vault.MakeDirectory(Root + "A/Sub");
            Vault.MakeDirectory(Root + "B");
            Open();
            SelectNode(Root + "A");
            // Cuts the node selected in the tree, here A with its subfolder.
            Form.DirectoryPane.editMenu_Cut_Click(null, EventArgs.Empty);
            SelectNode(Root + "B");
            Form.DirectoryPane.editMenu_Paste_Click(null, EventArgs.Empty);
            WaitFor(() => Vault.Exists(Root + "B/A/Sub"));

            SelectNode(Root + "B");
            Form.DirectoryPane.editMenu_Cut_Click(null, EventArgs.Empty);
            SelectNode(Root + "B/A/Sub");
            Form.DirectoryPane.editMenu_Paste_Click(null, EventArgs.Empty);
            // A refused paste changes nothing that could be waited for, so messages are pumped for
            // a fixed 500 ms before the checks.
            DoEvents(500);
            // Nor into itself, as Ctrl+V does with the cut folder still selected.
            SelectNode(Root + "B");
            Form.DirectoryPane.editMenu_Cut_Click(null, EventArgs.Empty);
            Form.DirectoryPane.editMenu_Paste_Click(null, EventArgs.Empty);
            DoEvents(500);

            // A was moved away and B stayed where it was, and neither refused paste made a copy of
            // B inside itself or inside its own subfolder.
            Assert.Equal(new[] { false, true, false, false }, new[] { Vault.Exists(Root + "A"), Vault.Exists(Root + "B"), Vault.Exists(Root + "B/A/Sub/B"), Vault.Exists(Root + "B/B") });
        }

        [Fact]
        public void ACutAbandonedByANewCopy_IsNoLongerDrawnDimmed()
        {
            Put(Root + "a.txt", "alpha");
            Put(Root + "b.txt", "beta");
            Vault.MakeDirectory(Root + "A");
            Open();
            SelectFiles(Root, "a.txt");
            Form.FilesPane.editMenu_Cut_Click(null, EventArgs.Empty);
            // Checked with no wait: the cut row is dimmed as soon as the Cut handler returns.
            Assert.True(IsDimmed(Root + "a.txt"));
            SelectFiles(Root, "b.txt");
            Form.FilesPane.editMenu_Copy_Click(null, EventArgs.Empty);
            Assert.False(IsDimmed(Root + "a.txt"));

            TreeNode folder = SelectNode(Root + "A");
            Form.DirectoryPane.editMenu_Cut_Click(null, EventArgs.Empty);
            // A cut folder shows the DirectoryDeleted image until a new cut or copy takes its
            // place.
            Assert.Equal(Librarian.Directory.DirectoryPane.ImageIcon.DirectoryDeleted, folder.ImageIndex);
            SelectNode(Root);
            SelectFiles(Root, "b.txt");
            Form.FilesPane.editMenu_Copy_Click(null, EventArgs.Empty);
            Assert.Equal(Librarian.Directory.DirectoryPane.ImageIcon.Directory, folder.ImageIndex);
        }

        [Fact]
        public void DraggingOntoAFolder_MovesFoldersAndFiles_WithCtrlCopies_WithTheRightButtonAsks_FromTheDesktopAdds()
        {
            Put(Root + "a.txt", "alpha");
            Put(Root + "b.txt", "beta");
            Vault.MakeDirectory(Root + "A");
            Vault.MakeDirectory(Root + "B");
            LocalFile("x.txt", "x");
            Open();
            // The data object carries only the program's own format with an empty object; what is
            // being dragged comes from DragTracker, which each drag below sets.
            DataObject data = new DataObject("Vault Manager:DragDrop", new object());
            // A folder's drag starts as directoryTreeView_ItemDrag starts it, before its DoDragDrop.
            DragTracker.Source = DragTracker.SourceType.DirectoryPane;
            DragTracker.Object = SelectNode(Root + "B");
            // Key state 1 is the left button alone, so a plain drag moves.
            DragOnto(Root + "A", data, 1, DragDropEffects.Move);
            WaitFor(() => Vault.Exists(Root + "A/B"));

            SelectFiles(Root, "a.txt");
            // The list's begin-drag handler, called with nulls, starts the drag from the selected
            // files.
            Ui.Call(Form.FilesPane, "fileReportControl_BeginDrag", null, null);
            DragOnto(Root + "A", data, 1, DragDropEffects.Move);
            WaitFor(() => Vault.Exists(Root + "A/a.txt"));
            AxReportControl list = Ui.Field<AxReportControl>(Form.FilesPane, "fileReportControl");
            // The file also has to leave the root's listing, not just appear in A.
            WaitFor(() => !list.Rows.Any(r => (string)r.Record.Tag == Root + "a.txt"));

            SelectFiles(Root, "b.txt");
            Ui.Call(Form.FilesPane, "fileReportControl_BeginDrag", null, null);
            // 1 | 8 is the left button with Ctrl held, which copies instead of moving.
            DragOnto(Root + "A", data, 1 | 8, DragDropEffects.Copy);
            WaitFor(() => Vault.Exists(Root + "A/b.txt"));

            SelectFiles(Root, "b.txt");
            Ui.Call(Form.FilesPane, "fileReportControl_BeginDrag", null, null);
            // Key state 2 is the right button, which shows the drop menu instead of acting at
            // once.
            DragOnto(Root + "A/B", data, 2, DragDropEffects.All);
            ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(Form.DirectoryPane, "dragAndDropMenu");
            Assert.True(menu.Visible);
            menu.Items["dragAndDropMenu_CopyHere"].PerformClick();
            WaitFor(() => Vault.Exists(Root + "A/B/b.txt"));

            // Adding a file from disk brings up the submit form, so its answer is set up before
            // the drop.
            Submit("dropped");
            // A file drop carries an array of disk paths, which here names x.txt in the local
            // folder.
            DragOnto(Root + "A/B", new DataObject(DataFormats.FileDrop, new[] { Path.Combine(Local, "x.txt") }), 1, DragDropEffects.Copy);
            WaitFor(() => Vault.Exists(Root + "A/B/x.txt"));
            // a.txt was moved away from the root, while b.txt, copied twice, is still there.
            Assert.Equal(new[] { false, true }, new[] { Vault.Exists(Root + "a.txt"), Vault.Exists(Root + "b.txt") });
        }

        [Fact]
        public void FileMenuAndContextMenu_EachPaneItemStandsOnlyInTheMenuThatIsOpen()
        {
            Put(Root + "a.txt", "alpha");
            Open();
            ToolStripMenuItem file = Ui.Field<ToolStripMenuItem>(Form, "vaultMenu_File");
            foreach (string menuName in new[] { "directoryMenu", "fileMenu" })
            {
                Control pane = menuName == "fileMenu" ? (Control)Form.FilesPane : Form.DirectoryPane;
                SelectNode(Root);
                SelectFiles(Root, "a.txt");
                ContextMenuStrip context = Ui.Field<ContextMenuStrip>(pane, menuName);
                ToolStripItem[] items = Ui.Field<ToolStripItem[]>(pane, "_menuItems");
                // Two rounds check that the items can go back and forth more than once between the
                // File menu and the context menu.
                for (int opening = 0; opening < 2; opening++)
                {
                    (pane == Form.FilesPane ? Ui.Field<Control>(pane, "fileReportControl") : Tree).Focus();
                    // The File menu takes the items of the pane that has focus, so this waits
                    // until focus has reached it.
                    WaitFor(() => pane.ContainsFocus);
                    file.ShowDropDown();
                    ToolStripItem[] moved = items.Where(i => file.DropDownItems.Contains(i)).ToArray();
                    Assert.Contains(items.First(i => i.Name.EndsWith("Delete")), moved);
                    // A ToolStripItem sits in one collection at a time, so an item added to the
                    // File menu is gone from the context menu.
                    Assert.DoesNotContain(context.Items.Cast<ToolStripItem>(), i => moved.Contains(i));
                    if (opening == 0)
                    {
                        // Properties is clicked as the mouse does it, which closes the menu first.
                        ToolStripItem properties = moved.First(i => i.Name.EndsWith("Properties"));
                        // The point lies 5 pixels inside the Properties item, in the drop-down's
                        // own coordinates.
                        MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, properties.Bounds.X + 5, properties.Bounds.Y + 5, 0);
                        Form shown = null;
                        // Records which dialog the click opened and closes it with Cancel.
                        Click("cancelButton", dialog => shown = dialog);
                        // These protected handlers are called through reflection in the order a
                        // real click raises them.
                        foreach (string step in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                            Ui.Call(file.DropDown, step, mouse);
                        Assert.IsType<PropertyForm>(shown);
                    }
                    file.HideDropDown();
                    context.Show(pane, 10, 10);
                    Assert.True(context.Visible);
                    // Opening the context menu brings every item back, in the pane's own order.
                    Assert.Equal(items, context.Items.Cast<ToolStripItem>());
                    Assert.DoesNotContain(file.DropDownItems.Cast<ToolStripItem>(), i => items.Contains(i));
                    context.Close();
                }
            }
        }

        [Fact]
        public void PurgeDeletedItems_RemovesEveryDeletedItemForGood()
        {
            Put(Root + "A/a.txt", "alpha");
            Put(Root + "b.txt", "beta");
            Put(Root + "c.txt", "gamma");
            Vault.Delete(Root + "A");
            Vault.Delete(Root + "b.txt");
            Open();
            // Answers the purge confirmation before the handler that shows it is called.
            Click("okButton");

            Ui.Invoke(Form, "purgeDeletedFilesToolStripMenuItem_Click");

            // Purging removes the deleted folder's file and the deleted file alike, and leaves
            // c.txt, which was never deleted.
            WaitFor(() => !Vault.Exists(Root + "A/a.txt") && !Vault.Exists(Root + "b.txt"));
            Assert.True(Vault.Exists(Root + "c.txt"));
        }

        [Fact]
        public void AFolderPasteIsRefusedIntoTheFolderAndBelowIt()
        {
            TreeNode folder = new TreeNode("A") { Name = Root + "A" };

            // The folder itself and anything below it are refused; B, B/A and AB are accepted,
            // since sharing a name prefix is not nesting; a null destination is refused.
            Assert.Equal(new[] { false, false, true, true, true, false },
                new[] { Root + "A", Root + "A/Sub", Root + "B", Root + "B/A", Root + "AB", null }.Select(d => VaultManagerForm.CopyPasteIsValidFolderLocation(folder, d)).ToArray());
            // With no folder cut, any destination is accepted.
            Assert.True(VaultManagerForm.CopyPasteIsValidFolderLocation(null, Root + "A"));
        }

        [Fact]
        public void LockRules_OnlyTheLockOwnerHasTheFileCheckedOut_AnotherUsersLockStopsOthersUnlessAdministrator()
        {
            string me = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            bool administrator = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent())
                .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            VaultItem mine = new VaultItem { Name = "a.txt", Locked = true, LockUser = me };
            VaultItem theirs = new VaultItem { Name = "b.txt", Locked = true, LockUser = "someone else" };
            VaultItem free = new VaultItem { Name = "c.txt" };
            bool told = false;
            // The message about another user's lock only comes up for a user who is not an
            // administrator, so it is answered only then.
            if (!administrator)
                Click("OK", box => told = true);

            Assert.Equal(new[] { true, false, false }, new[] { mine, theirs, free }.Select(SupportApp.IsFileCheckedOut).ToArray());
            // A lock held by the current user does not stop that user; another user's lock stops
            // anyone who is not an administrator.
            Assert.Equal(new[] { false, !administrator, false }, new[] { mine, theirs, free }.Select(SupportApp.IsFileLocked).ToArray());
            Assert.Equal(!administrator, SupportApp.IsLocked(new List<VaultItem> { mine, theirs }));
            Assert.Equal(!administrator, told);
        }
    }
}
