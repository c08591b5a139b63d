/*
 * Shows the vault's folders as a Windows Forms tree, keeps that tree in step with refresh change
 * sets and points the files pane at the chosen folder. It also offers create, rename, delete,
 * undelete, purge, cut, copy, paste, add-files and drag-and-drop actions on folders. Each node's
 * Name holds the folder's vault path and its Text the shown name, and nodes are found throughout
 * with Nodes.Find on that path. New folders and renames run through a label edit: RenameDirectory
 * sets _creatingNewDirectory and begins the edit, BeforeLabelEdit turns SuppressUpdate on, and
 * AfterLabelEdit validates, calls the vault and turns it off again. Clipboard and drag state live
 * in the shared CopyPasteTracker and DragTracker, and UpdateMenuItems enables the context menu's
 * items by permission and vault state; those items can be lent to another menu and handed back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Seagull.Framework.Utility;
using Seagull.Librarian.Core;
using Seagull.Librarian.Core.Drawing;
using Seagull.Librarian.Core.Identity;
using Seagull.Librarian.Refresh;
using Seagull.Security;
using Seagull.IO;
using Librarian.Controls;
using CopyPasteTracker = Seagull.Librarian.CopyPasteTracker;
using FileDialog = Seagull.Librarian.FileDialog;
using PropertyForm = Seagull.Librarian.PropertyForm;
using Support = Seagull.Librarian.Support;

namespace Librarian.Directory
{
    public class DirectoryPane : UserControl
    {
        // Nested Classes

        internal static class ImageIcon
        {
            /// <summary>
            /// These values are positions in the tree's image list. InitializeView adds the five
            /// icons in this same order, so the two lists must change together or every state shows
            /// the wrong icon.
            /// </summary>
            public static int Directory = 0;
            public static int DirectorySelected = 1;
            public static int DirectoryLocked = 2;
            public static int DirectoryDeleted = 3;
            public static int DirectoryDeletedAndSelected = 4;
        }

        // Delegates

        public delegate void DelegateBool(bool value);

        // Constants

        public const string ViewSectionName = "DirectoryPane";

        // Fields

        private readonly TreeControlHelper           _treeHelper;

        /// <summary>
        /// The tree's top node, taken from the helper by CreateRootNode. Many actions use it as the
        /// fallback target, and delete, cut and copy refuse it.
        /// </summary>
        private TreeNode            _rootNode;
        /// <summary>
        /// The node highlighted as the current drop target. DragOver sets it, the drop-menu items
        /// use it as their target, and DragAndDropCleanUp clears it.
        /// </summary>
        private TreeNode            _previousNode;
        /// <summary>
        /// The folder last selected, set by AfterSelect and by the create-folder action before the
        /// new node is selected. It can therefore differ from the tree's SelectedNode for a moment.
        /// </summary>
        private TreeNode            _currentSelection;
        /// <summary>
        /// The path most recently selected, read by DoRefreshDelay on a thread-pool thread; each
        /// read and write of it takes _selectionLock.
        /// </summary>
        private string              _currentSelectedPath;
        /// <summary>
        /// True between RenameDirectory starting the edit of a freshly added node and
        /// AfterLabelEdit handling it, which is how AfterLabelEdit tells a new folder from a
        /// rename.
        /// </summary>
        private bool                _creatingNewDirectory;
        private Object              _selectionLock = new Object();
        /// <summary>
        /// A copy of directoryMenu's items in their original order, so they can be lent to another
        /// menu and put back in that same order.
        /// </summary>
        private ToolStripItem[]     _menuItems;

        // Construction

        public DirectoryPane()
        {
            // This must come first, since it creates the tree and the menus used by every line
            // below.
            InitializeComponent();

            // The copy is taken before anything moves items out of directoryMenu, so it holds
            // every item in designer order.
            _menuItems = new ToolStripItem[directoryMenu.Items.Count];
            directoryMenu.Items.CopyTo(_menuItems, 0);

            // This handler is attached in code rather than in InitializeComponent; it lets
            // clipboard keys reach the label edit box.
            directoryTreeView.PreviewKeyDown += DirectoryTreeView_PreviewKeyDown;

            _treeHelper = new TreeControlHelper(directoryTreeView);

            // It needs the tree's image list and context menu, both created by
            // InitializeComponent.
            InitializeView();
        }

        // Properties

        private DataManager DataManager
        {
            // Each access goes through the form's singleton, so that instance must exist before
            // any member that reads this is called.
            get { return VaultManagerForm.Instance.DataManager; }
        }

        internal TreeNode CurrentSelected
        {
            // This is the tree's live selection, which can differ from _currentSelection while a
            // new folder is being created.
            get { return directoryTreeView.SelectedNode; }
        }

        // Methods

        /// <summary>
        /// Initializes the directory pane
        /// </summary>
        private void InitializeView()
        {
            // Right clicks now open directoryMenu, whose Opening handler decides whether it shows
            // at all.
            directoryTreeView.ContextMenuStrip = directoryMenu;

            // The add order here must match the ImageIcon indices: folder, opened folder, lock,
            // deleted, deleted and opened.
            directoryTreeView.ImageList.Images.Add(ImageManager.GetIcon(ImageManager.Icons.Folder));
            directoryTreeView.ImageList.Images.Add(ImageManager.GetIcon(ImageManager.Icons.Folder_Opened));
            directoryTreeView.ImageList.Images.Add(ImageManager.GetIcon(ImageManager.Icons.Lock));
            directoryTreeView.ImageList.Images.Add(ImageManager.GetIcon(ImageManager.Icons.Folder_Deleted));
            directoryTreeView.ImageList.Images.Add(ImageManager.GetIcon(ImageManager.Icons.Folder_DeletedAndOpened));
        }

        public void LoadView(string viewName)
        {
        }

        public void SaveView(string viewName)
        {
        }

        public void ShowNormalDirectoryIconFromCurrent()
        {
            if (_currentSelection != null)
            {
                TreeNode node = _currentSelection;
                // It walks upward while a node shows the dimmed icon and stops at the first node
                // with any other icon. Example: with the selection and its parent dimmed and the
                // grandparent normal, exactly two nodes get the normal icons back.
                while (node.ImageIndex == ImageIcon.DirectoryDeleted)
                {
                    node.ImageIndex = ImageIcon.Directory;
                    node.SelectedImageIndex = ImageIcon.DirectorySelected;
                    node = node.Parent;
                }
            }
        }

        public void ClearDirectories()
        {
            // The tree, the cached directory data and the file list are cleared together so no
            // pane keeps showing folders the others have dropped.
            _treeHelper.Clear();
            DataManager.Clear(ItemType.Directory);
            VaultManagerForm.Instance.FilesPane.ClearFiles(true);
        }

        public void CreateRootNode()
        {
            // This has to run before ApplyChanges and the folder actions, all of which read
            // _rootNode.
            _rootNode = _treeHelper.RootNode;
        }

        public void ApplyChanges(Seagull.Librarian.Refresh.RefreshChange<VaultItem> directories)
        {
            try
            {
                // Applying changes during a label edit is skipped so the refresh doesn't replace
                // the node being edited. The catch also returns, and reading
                // SelectedNode.IsEditing with no selection throws, so no changes are applied then;
                // RemoveDirectory's parent selection keeps that from happening after a removal.
                if (directoryTreeView.SelectedNode.IsEditing)
                {
                    return;
                }
            }
            catch (Exception) { return; }

            // Changes are applied under the root's key, and each level recurses with its own path
            // as the parent key.
            UpdateSubdirectories(_rootNode.Name, directories);
            // Sorting after all additions keeps siblings in order however the change set listed
            // them.
            directoryTreeView.Sort();
            _rootNode.Expand();

            if (_currentSelection != null)
            {
                // The selection is looked up again by path, because applying the changes may have
                // replaced or removed the node that was selected.
                TreeNode[] foundNodes = directoryTreeView.Nodes.Find(_currentSelection.Name, true);
                if (foundNodes.Length > 0)
                {
                    _currentSelection = foundNodes[0];
                    directoryTreeView.SelectedNode = _currentSelection;
                    VaultManagerForm.Instance.FilesPane.SetCurrentDirectory(_currentSelection.Name);
                }
                else
                {
                    // The selected folder is gone, so the files pane is emptied rather than left
                    // showing its contents.
                    _currentSelection = null;
                    VaultManagerForm.Instance.FilesPane.ClearFiles(false);
                }
            }
        }

        public bool SelectDirectory(string directoryName)
        {
            // Find searches the whole tree by Name, that is by vault path, and the first match
            // wins. An unknown path returns false and leaves the selection as it was.
            TreeNode[] foundNodes = directoryTreeView.Nodes.Find(directoryName, true);
            if (foundNodes.Length == 0)
            {
                return false;
            }

            _currentSelection = foundNodes[0];
            directoryTreeView.SelectedNode = _currentSelection;
            VaultManagerForm.Instance.FilesPane.SetCurrentDirectory(_currentSelection.Name);
            return true;
        }

        private void UpdateSubdirectories(string parentKey, IRefreshChange<VaultItem> parent)
        {
            if (parent == null)
            {
                return;
            }

            // A change item is itself a change tree: its Items are the changes below that folder,
            // so the recursion follows the folder hierarchy.
            ReadOnlyCollection<RefreshItem<VaultItem>> items = parent.Items;
            if (items != null)
            {
                foreach (RefreshItem<VaultItem> item in items)
                {
                    VaultItem properties = item.Data;
                    switch (item.ChangeType)
                    {
                        case ChangeType.New:
                        case ChangeType.Updated:
                            UpdateDirectory(parentKey, properties);
                            break;
                        case ChangeType.Removed:
                            RemoveDirectory(properties);
                            break;
                    }
                    // A removed folder's changes below it are not walked, since removing its node
                    // already removed its whole subtree.
                    if (item.ChangeType != ChangeType.Removed)
                    {
                        UpdateSubdirectories(item.Data.Path, item);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the directory in the directory pane
        /// </summary>
        /// <param name="directory"></param>
        private void UpdateDirectory(string parentKey, VaultItem directory)
        {
            // An existing node is reused, so New and Updated both end in UpdateTreeNode; a node is
            // added only when no node carries this path yet.
            TreeNode[] nodes = directoryTreeView.Nodes.Find(directory.Path, true);
            // A new node is placed under the node keyed by parentKey, which UpdateSubdirectories
            // supplies as the parent change's path.
            TreeNode foundNode = nodes.Length > 0 ? nodes[0] : _treeHelper.AddNode(parentKey, directory.Name);

            UpdateTreeNode(foundNode, directory);
        }

        /// <summary>
        /// Removes the directory from the directory pane
        /// </summary>
        /// <param name="directory"></param>
        private void RemoveDirectory(VaultItem directory)
        {
            // A path with no node is ignored, so a removal that reaches the pane twice is
            // harmless.
            TreeNode[] nodes = directoryTreeView.Nodes.Find(directory.Path, true);
            if (nodes.Length == 0)
            {
                return;
            }

            // Under Mono, removing the selected node leaves the tree without a selection, and
            // ApplyChanges takes no changes then; the parent takes the selection instead.
            if (nodes[0].IsSelected)
                directoryTreeView.SelectedNode = nodes[0].Parent;
            nodes[0].Remove();
        }

        private void UpdateTreeNode(TreeNode node, VaultItem properties)
        {
            if (node == null)
            {
                return;
            }

            // Lock state wins over deleted state: a locked folder shows the lock icon even if it
            // is also deleted or cut.
            bool locked = properties.Locked;
            bool deleted = properties.IsDeleted;

            // A folder held by a pending cut is shown as deleted. The match is by Name, so the
            // dimmed look lasts across refreshes that replace the node object.
            if (CopyPasteTracker.Object is TreeNode && node.Name == (CopyPasteTracker.Object as TreeNode).Name &&
                CopyPasteTracker.Operation == CopyPasteTracker.OperationType.Cut)
            {
                deleted = true;
            }

            // The lock icon is used for both states, so a locked folder shows no selected variant.
            if (locked)
            {
                node.ImageIndex = ImageIcon.DirectoryLocked;
                node.SelectedImageIndex = ImageIcon.DirectoryLocked;
            }
            else if (deleted)
            {
                node.ImageIndex = ImageIcon.DirectoryDeleted;
                node.SelectedImageIndex = ImageIcon.DirectoryDeletedAndSelected;
            }
            else
            {
                node.ImageIndex = ImageIcon.Directory;
                node.SelectedImageIndex = ImageIcon.DirectorySelected;
            }
        }

        /// <summary>
        /// Refresh the associated file list to match changes to the
        /// directory tree.
        /// </summary>
        /// <param name="directory"></param>
        private void RefreshFilesPane(string directory)
        {
            VaultManagerForm.Instance.FilesPane.RefreshView(directory);
        }

        /// <summary>
        /// Determine if directory has subdirectories.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private bool HasSubdirectories(string directory)
        {
            // This reads the local file system through System.IO, not the vault, and
            // GetDirectories throws on a missing or unreadable path.
            return System.IO.Directory.GetDirectories(directory).Length > 0;
        }

        /// <summary>
        /// Returns a name for a new folder that doesn't collide with any folder in the current directory.
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private String GetNewFolderName(TreeNode parent)
        {
            // Tries the plain name, then the numbered format with 1, 2 and so on. It returns the
            // first candidate that no sibling's text matches, ignoring case, and that no item in
            // the vault holds. Example: if the plain name and number 1 are taken, number 2 is
            // returned. The loop ends because a folder has finitely many children.
            String baseCandidate;
            int counter = 0;
            while (true)
            {
                if (counter == 0)
                {
                    baseCandidate = Properties.Resources.newFolderName;
                }
                else
                {
                    baseCandidate = string.Format(Properties.Resources.newFolderNameWithNumber, counter);
                }

                Boolean inUse = false;
                foreach (TreeNode node in parent.Nodes)
                {
                    if (StringUtility.EqualInvariantCultureIgnoreCase(baseCandidate, node.Text))
                    {
                        inUse = true;
                    }
                }
                // A deleted folder, hidden from the tree, still holds its name in the vault.
                inUse = inUse || Vault.Exists(VaultPath.Combine(parent.Name, baseCandidate));

                if (!inUse)
                {
                    return baseCandidate;
                }

                counter++;
            }
        }

        /// <summary>
        /// Handles the User clicking "Create New Directory"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryMenu_CreateDirectory_Click(object sender, EventArgs e)
        {
            // When EnforcePopulated returns false, nothing else in this handler runs.
            if (!VaultManagerForm.Instance.EnforcePopulated())
            {
                return;
            }

            using (new ScopedSecurityContext())
            {
                TreeNode currentDirectoryNode = _currentSelection;

                // With no folder selected, the new folder goes under the root.
                if (currentDirectoryNode == null)
                {
                    currentDirectoryNode = _rootNode;
                }

                // An edit still open on the parent is committed, not cancelled, before a new child
                // is added under it.
                if (currentDirectoryNode.IsEditing)
                {
                    currentDirectoryNode.EndEdit(false);
                }

                // Without the needed rights the click quits before any node is added.
                if (!VaultSecurityContext.Instance.HasPermissions(currentDirectoryNode.Name, FileSystemPermission.CreateDirectory, SecurityPermission.Delete, null, null, null, false))
                    return;

                // GetNewFolderName skips names held in the vault, which RenameDirectory needs: for
                // a new folder it refuses to start the edit if the path already exists.
                String newFolderName = GetNewFolderName(currentDirectoryNode);
                // Only a tree node is created here; the vault folder is made later by
                // AfterLabelEdit once the user confirms the name.
                TreeNode directoryNode = _treeHelper.AddNode(currentDirectoryNode.Name, newFolderName);
                currentDirectoryNode.Expand();
                // _currentSelection points at the new node so AfterLabelEdit can fall back to it
                // if the event carries no node.
                _currentSelection = directoryNode;
                RenameDirectory(directoryNode, true);               
            }
        }

        /// <summary>
        /// Gets a list of all files in the supplied directory, including sub-directories.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private List<string> GetAllLocalFiles(string directory)
        {
            List<string> results = new List<string>();

            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            // These name checks are exact and case-sensitive, and a skipped folder's contents are
            // skipped too.
            bool isSystemVolume = dirInfo.Name.Equals("System Volume Information");
            bool isRecycler = dirInfo.Name.Equals("RECYCLER");
                        
            if (!isSystemVolume && !isRecycler)
            {
                // The search is depth-first: each subfolder's files are listed before this
                // folder's own matches. Example: with root/a/x.btw and root/y.btw, the result is
                // root/a/x.btw then root/y.btw.
                string[] subDirectories = System.IO.Directory.GetDirectories(directory);

                foreach(string subDirectory in subDirectories)
                {
                    results.AddRange(GetAllLocalFiles(subDirectory));
                }

                // Only this folder's own files matching the pattern are taken here, since the
                // recursion above covers the subfolders.
                string[] files = System.IO.Directory.GetFiles(directory, "*.btw", SearchOption.TopDirectoryOnly);
                results.AddRange(files);
            }
            
            return results;
        }

        /// <summary>
        /// Handles the user clicking "Add Files" from the directory menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryMenu_Add_Click(object sender, EventArgs e)
        {
            if (!VaultManagerForm.Instance.EnforcePopulated())
            {
                return;
            }

            AddFiles();
        }

        public void AddFiles()
        {
            // When this check fails the dialog is never shown.
            if (!Actions.CanPotentiallyAddFiles())
            {
                return;
            }

            // This uses the tree's live selection, not _currentSelection, and the root when
            // nothing is selected.
            var currentDirectoryNode = directoryTreeView.SelectedNode;

            if (currentDirectoryNode == null)
            {
                currentDirectoryNode = _rootNode;
            }

            FileDialog fileDialog = new FileDialog();
            fileDialog.Title = Properties.Resources.addFiles;
            fileDialog.Multiselect = true;
            fileDialog.ShowPreview = false;
            fileDialog.AcceptButtonText = Properties.Resources.addButtonText;
            fileDialog.CheckFileExists = true;
            fileDialog.ShowBasicView = true;
            fileDialog.ShowPreview = false;
            fileDialog.ShowDetails = false;
            fileDialog.FileView = FileDialog.ViewType.List;
            // Dialog layout and last path are loaded under a fixed key and saved under that key
            // only when the dialog is accepted.
            fileDialog.LoadViewSettings("Librarian Files");
            fileDialog.LoadPathSettings("Librarian Files");

            if (fileDialog.Open(VaultManagerForm.Instance) == DialogResult.OK)
            {
                fileDialog.SaveViewSettings("Librarian Files");
                fileDialog.SavePathSettings("Librarian Files");

                string[] fileNames = fileDialog.FileNames;

                using (new ScopedSecurityContext())
                {
                    // The user needs potential Put and Delete rights plus CreateDirectory and
                    // Traverse on the target folder; any one missing shows the permissions error
                    // and adds nothing.
                    List<SecurityPermission> potentialPermissions = new List<SecurityPermission>
                        {
                            SecurityPermission.Put,
                            SecurityPermission.Delete,
                        };
                    List<SecurityManager.FileSecurityQuery> permissionsQuery = new List<SecurityManager.FileSecurityQuery>
                        {
                            new SecurityManager.FileSecurityQuery { path=currentDirectoryNode.Name, requested=(uint)(FileSystemPermission.CreateDirectory | FileSystemPermission.Traverse) },
                        };

                    if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, permissionsQuery, potentialPermissions))
                    {
                        VaultManagerForm.ShowPermissionsError();
                        return;
                    }

                    // The upload runs through VaultActions with a completion callback, which
                    // refreshes the tree and the selected folder's file list.
                    VaultActions.PutFiles(currentDirectoryNode.Name, fileNames, DirectoryPane_PutCompleted);
                }
            }
        }

        #region Delete/Undelete via context menu

        public String SelectedDirectory
        {
            get
            {
                if (directoryTreeView.SelectedNode != null)
                {
                    // The node's Name is the folder's vault path.
                    return directoryTreeView.SelectedNode.Name;
                }
                else
                {
                    // With no selection this falls back to the vault prefix followed by a slash.
                    return Constants.VaultPrefix + "/";
                }
            }
        }

        private void DirectoryTreeView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Only while a label is being edited are Ctrl+C, Ctrl+V and Ctrl+X marked as input
            // keys, so they act on the edit box text instead of the folder commands.
            if (directoryTreeView.SelectedNode != null && directoryTreeView.SelectedNode.IsEditing)
            {
                if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control)
                    e.IsInputKey = true;
                if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
                    e.IsInputKey = true;
                if (e.KeyCode == Keys.X && e.Modifiers == Keys.Control)
                    e.IsInputKey = true;
            }
        }

        private void directoryMenu_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the menu closed while the form does not allow it.
            if (!VaultManagerForm.Instance.EnforcePopulated())
            {
                e.Cancel = true;
                return;
            }
            // Passing true hides disabled items; a menu with nothing enabled is not opened at all.
            if (!UpdateMenuItems(true, directoryTreeView.SelectedNode))
            {
                e.Cancel = true;
            }
        }
        
        private  void dragAndDropMenu_Closed(Object sender, ToolStripDropDownClosedEventArgs e)
        {
            // The menu closes before its item's Click is raised; the chosen item cleans up itself.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
                DragAndDropCleanUp();
        }

        /// <summary>
        /// This method selects the hit tree view item before the context menus opens
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            // A left click only closes any open context menu and leaves the selection to the
            // tree's usual handling.
            if (e.Button == MouseButtons.Left)
            {
                directoryMenu.Close();
                return;
            }

            // For other buttons the clicked node is selected first, so the context menu that
            // follows acts on the node under the mouse.
            var hitNode = directoryTreeView.HitTest(e.X, e.Y).Node;
            
            if (hitNode != null)
            {
                directoryTreeView.SelectedNode = hitNode;
            }
        }

        /// <summary>
        /// This method occurs the start of a drag event for the tree view item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            using (new ScopedSecurityContext())
            {
                // In a tree's ItemDrag the item is the dragged node, whose Name is its vault path.
                var selectedItem = e.Item as TreeNode;
                var path = selectedItem.Name;

                // Only a folder that still exists in the vault can be dragged.
                if (Vault.Exists(path))
                {
                    // We don't want any files selected from the FilesPane that we are dragging from
                    DragTracker.Object = null;
                    // Object is cleared before the source changes, then set to the node, so the
                    // tracker never pairs the directory source with a file list.
                    DragTracker.Source = DragTracker.SourceType.DirectoryPane;
                    DragTracker.Object = selectedItem;

                    // All effects are offered; DragEnter and DragOver then narrow them to copy,
                    // move or the choice menu from the key state.
                    directoryTreeView.DoDragDrop(e.Item, DragDropEffects.All);
                }
            }
        }

        /// <summary>
        /// This method occurs when the mouse is dragged over the target control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryTreeView_DragEnter(object sender, DragEventArgs e)
        {
            // An expired trial refuses every drop.
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Bit 8 is Ctrl: holding it copies, otherwise the drop moves.
            if ((KeyState(e) & 8) == 8)
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// The drag's key state (bit 1 the left button, 2 the right one, 8 Ctrl). Mono reports 0 in
        /// every drag event, so the buttons and keys are then read from Windows Forms.
        /// </summary>
        private static int KeyState(DragEventArgs e)
        {
            // Windows Forms reports a nonzero state, which is used as it is.
            if (e.KeyState != 0)
                return e.KeyState;
            // The bits are built from the live mouse and keyboard state. Example: left button with
            // Ctrl held gives 1 | 8 = 9, which DragEnter reads as a copy.
            return ((Control.MouseButtons & MouseButtons.Left) != 0 ? 1 : 0) | ((Control.MouseButtons & MouseButtons.Right) != 0 ? 2 : 0)
                | ((Control.ModifierKeys & Keys.Control) != 0 ? 8 : 0);
        }

        /// <summary>
        /// This method occurs when the user drops the tree view item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // Drop coordinates arrive in screen terms and are turned into tree coordinates before
            // the hit test.
            var pt = directoryTreeView.PointToClient(new Point(e.X, e.Y));
            var hitNode = directoryTreeView.GetNodeAt(pt);

            // Short circuit if hitNode is null, meaning the user didn't let the mouse up over a directory
            // And don't worry, the clean up is handled in the DragLeave event
            if (hitNode == null)
                return;

            // DragOver chooses All only while the right button is down, so this branch shows the
            // copy or move menu; its items then act on _previousNode, the node DragOver last
            // highlighted.
            if (e.Effect == DragDropEffects.All)
            {
                dragAndDropMenu.Show(directoryTreeView, pt);
                return;
            }

            // Any real drop cancels a pending cut or copy, so the two mechanisms never hold items
            // at once.
            VaultManagerForm.Instance.AbandonCurrentClipboardOperation();

            // Case ADD OPERATION
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (!Actions.CanPotentiallyAddFiles())
                {
                    return;
                }

                var filenames = e.Data.GetData(DataFormats.FileDrop) as string[];

                // Files dropped from outside the program are uploaded into the hit folder; control
                // then falls through to the cleanup and refresh below.
                VaultActions.PutFiles(hitNode.Name, filenames, DirectoryPane_PutCompleted);

            }
            else if (DragTracker.Source == DragTracker.SourceType.DirectoryPane || DragTracker.Source == DragTracker.SourceType.FilesPane)
            {
                // Drags that began in this pane or the files pane are handled by
                // DragAndDropOperation, which does its own cleanup; a false result tells the
                // source nothing happened.
                if (!DragAndDropOperation(hitNode, e.Effect))
                {
                    e.Effect = DragDropEffects.None;
                }
                return;
            }

            // This is reached by external file drops and by drags from any other source, which are
            // only cleaned up.
            DragAndDropCleanUp();

            // One of the last things to do is refresh the interface
            RefreshView();
        }

        private bool DragAndDropOperation(TreeNode hitNode, DragDropEffects effects)
        {
            using (new ScopedSecurityContext())
            {
                // The two sources carry different objects: a TreeNode from this pane, a list of
                // vault items from the files pane.
                if (DragTracker.Source == DragTracker.SourceType.DirectoryPane)
                {
                    // Both a copy and a move from this pane need Delete rights to go ahead.
                    if (!VaultManagerForm.HasPermission(SecurityPermission.Delete))
                    {
                        DragAndDropCleanUp();
                        return false;
                    }

                    var dragNode = DragTracker.Object as TreeNode;

                    if (dragNode == null)
                    {
                        DragAndDropCleanUp();
                        return false;
                    }

                    // Make sure the drop isn't being made onto itself or one of it's subdirectories
                    var node = hitNode;
                    // The walk climbs from the drop target to the root looking for the dragged
                    // node. Example: dropping a onto a/b visits b then a, finds a and refuses,
                    // since a folder can't go inside itself.
                    while (node != null)
                    {
                        if (node == dragNode)
                        {
                            Support.ShowMessage(Properties.Resources.directoryDropNotAllowed, MessageBoxIcon.Error);
                            DragAndDropCleanUp();
                            RefreshView();

                            return false;
                        }
                        else
                            node = node.Parent;
                    }

                    // Depending on the effect chosen from the drop/context menu, fire the correct action
                    if (effects == DragDropEffects.Copy)
                    {
                        // A copy needs Put rights and a move Delete rights; the completion
                        // callback refreshes both panes and clears the drag state.
                        if (VaultManagerForm.HasPermission(SecurityPermission.Put))
                            VaultActions.CopyDirectory(dragNode.Name, hitNode.Name, drag_OperationComplete);
                    }
                    else if (effects == DragDropEffects.Move)
                    {
                        if(VaultManagerForm.HasPermission(SecurityPermission.Delete))
                            VaultActions.Move(dragNode.Name, hitNode.Name, drag_OperationComplete);
                    }
                }
                else if (DragTracker.Source == DragTracker.SourceType.FilesPane)
                {
                    if (!VaultManagerForm.HasPermission(SecurityPermission.Delete))
                    {
                        DragAndDropCleanUp();
                        return false;
                    }

                    // We know the source is FilesPane, so we can cast the source to a list of VaultItems
                    var items = (List<VaultItem>)DragTracker.Object;
                    
                    // Only the first dragged item is used to find the folder the files came from.
                    var name = items[0].Name;
                    var path = items[0].Path;

                    // Remove the item's extensions if they are directories
                    path = path.Replace(name, "");
                    // The item's name is removed from its path and a single trailing slash is
                    // dropped. Example: path root/docs/report with name report gives root/docs/,
                    // then root/docs. A result ending in two slashes is left as it is.
                    if (path.EndsWith("/") && !path.EndsWith("//"))
                    {
                        path = path.Remove(path.Length - 1);
                    }

                    // Check if the hit node is the same as the item's directory
                    if (path == hitNode.Name)
                    {
                        DragAndDropCleanUp();
                        RefreshView();
                        return false;
                    }
                    
                    // Depending on the effect chosen from the drop/context menu, fire the correct action
                    if (effects == DragDropEffects.Copy)
                    {
                        // Files are copied with Put rights and moved with Delete rights, both into
                        // the hit folder.
                        if(VaultManagerForm.HasPermission(SecurityPermission.Put))
                            VaultActions.Copy(items, hitNode.Name, drag_OperationComplete);
                    }
                    else if (effects == DragDropEffects.Move)
                    {
                        if(VaultManagerForm.HasPermission(SecurityPermission.Delete))
                            VaultActions.Move(items, hitNode.Name, drag_OperationComplete);
                    }
                }
            }     

            return true;
        }

        /// <summary>
        /// Clean up dragging data and UI
        /// </summary>
        private void DragAndDropCleanUp()
        {
            // Set drag source to none
            DragTracker.Object = null;
            // Resetting the source tells DragOver and the drop handlers that no drag from these
            // panes is under way.
            DragTracker.Source = DragTracker.SourceType.None;

            // Remove the highlight color from the node that was hit
            if (_previousNode != null)
            {
                // The highlighted node gets the default window colours back and is forgotten.
                _previousNode.BackColor = SystemColors.Window;
                _previousNode.ForeColor = SystemColors.ControlText;
                _previousNode = null;
            }
        }

        /// <summary>
        /// This event occurs as the mouse goes over the target control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void directoryTreeView_DragOver(object sender, DragEventArgs e)
        {
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // A position over no node refuses the drop and leaves any earlier highlight as it is.
            var pt = directoryTreeView.PointToClient(new Point(e.X, e.Y));
            var hitNode = directoryTreeView.GetNodeAt(pt);

            if (hitNode == null)
            {
                // This happens when you tried to drop something over something else, not a valid directory
                // You don't have to do anything to clean up the pane at this point
                e.Effect = DragDropEffects.None;
                return;
            }
            // Check if the effect should be none by again checking the item's original directory
            if (DragTracker.Source == DragTracker.SourceType.FilesPane)
            {
                // Files can't be dropped into the folder they already sit in; the folder is found
                // as in DragAndDropOperation, from the first item only.
                var items = (List<VaultItem>)DragTracker.Object;
                
                var name = items[0].Name;
                var path = items[0].Path;

                // Remove the item's extensions if they are directories
                path = path.Replace(name, "");
                if (path.EndsWith("/") && !path.EndsWith("//"))
                    path = path.Remove(path.Length - 1);

                // Check if the hit node is the same as the item's directory
                if (path == hitNode.Name)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            //Handle the color assignment on the objects being dragged around
            if (_previousNode != null)
            {
                _previousNode.BackColor = SystemColors.Window;
                _previousNode.ForeColor = SystemColors.ControlText;
            }

            // A target showing the dimmed icon is refused; cut folders show that icon too, so they
            // can't be drop targets either.
            if (hitNode.ImageIndex == ImageIcon.DirectoryDeleted)
            {
                e.Effect = DragDropEffects.None;
                _previousNode = null;
                return;
            }

            // The right button wins over Ctrl: a right drag yields All, which makes DragDrop show
            // the copy or move menu.
            if ((KeyState(e) & 2) == 2)
                e.Effect = DragDropEffects.All;
            else if ((KeyState(e) & 8) == 8)
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.Move;

            hitNode.BackColor = SystemColors.Highlight;
            hitNode.ForeColor = SystemColors.HighlightText;

            // This node becomes the target that the drop menu's items and the cleanup use.
            _previousNode = hitNode;
        }

        private void directoryMenuDelete_Click(object sender, EventArgs e)
        {
            DeleteDirectory();
        }

        internal void DeleteDirectory()
        {
            // In an expired trial deleting is silently refused.
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                return;
            }

            using (new ScopedSecurityContext())
            {
                if (directoryTreeView.SelectedNode != null)
                {
                    // The root can't be deleted and gets an error message instead.
                    if (!directoryTreeView.SelectedNode.Equals(_rootNode))
                    {
                        String directoryName = directoryTreeView.SelectedNode.Name;

                        // A missing right ends the delete before the prompt is shown.
                        if (!VaultSecurityContext.Instance.HasPermissions(directoryName, FileSystemPermission.CreateDirectory, SecurityPermission.Delete, null, null, null, false))
                        {
                            return;
                        }

                        // A folder already marked deleted is left alone, so no second prompt or
                        // delete call happens.
                        if(Vault.Get(directoryTreeView.SelectedNode.Name, VaultItem.Property.Attributes).IsDeleted)
                        {
                            return;
                        }

                        DialogResult result = MessageBox.Show(this, Properties.Resources.directoryDeletePrompt, Product.Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                        if (result == DialogResult.OK)
                        {
                            // Validate the item against the trackers.
                            TreeNode item = CopyPasteTracker.Object as TreeNode;

                            // A pending cut or copy of this very node is dropped so a later paste
                            // can't act on the deleted folder.
                            if(item == directoryTreeView.SelectedNode)
                            {
                                CopyPasteTracker.Object = null;
                            }

                            try
                            {
                                // A failing delete is reported and ends the handler before any
                                // refresh.
                                Vault.Delete(directoryName);
                            }
                            catch (Exception ex)
                            {
                                Support.HandleException(ex);
                                return;
                            }

                            RefreshView();

                            // When deleted items are hidden the folder vanishes from view, so the
                            // file list is emptied; otherwise the folder stays shown as deleted
                            // and its files and history are reloaded.
                            if (!VaultManagerForm.Instance.ShowDeletedItems)
                            {
                                VaultManagerForm.Instance.FilesPane.ClearFiles(false);
                            }
                            else
                            {
                                RefreshFilesPane(_currentSelection.Name);
                                VaultManagerForm.Instance.HistoryPane.RefreshView();
                            }
                        }
                    }
                    else
                    {
                        Support.ShowMessage(Properties.Resources.directoryDeleteRootNodeError, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void directoryMenuUndelete_Click(object sender, EventArgs e)
        {
            UndeleteDirectory();       
        }

        internal void UndeleteDirectory()
        {
            using (new ScopedSecurityContext())
            {
                // Undeleting needs Delete rights; without them nothing is shown or changed.
                if (!VaultManagerForm.HasPermission(SecurityPermission.Delete))
                {
                    return;
                }

                if (directoryTreeView.SelectedNode != null)
                {
                    if (!directoryTreeView.SelectedNode.Equals(_rootNode))
                    {
                        // A VaultException thrown by the permission check or by the refreshes
                        // below is dropped here without a message.
                        try
                        {
                            if (!VaultSecurityContext.Instance.HasPermissions(directoryTreeView.SelectedNode.Name, FileSystemPermission.CreateDirectory, SecurityPermission.Delete, null, null, null, false))
                            {
                                VaultManagerForm.ShowPermissionsError();
                                return;
                            } 
                            try
                            {
                                // A failed undelete is reported and ends the handler before any
                                // refresh.
                                Vault.Undelete(directoryTreeView.SelectedNode.Name);
                            }
                            catch (Exception ex)
                            {
                                Support.HandleException(ex);
                                return;
                            }

                            RefreshView();
                            RefreshFilesPane(_currentSelection.Name);
                        }
                        catch (VaultException) { }
                    }
                }
                else
                {
                    Support.ShowMessage(Properties.Resources.directoryDeleteRootNodeError, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region Context Menu (Rename)

        private void directoryMenuRename_Click(object sender, EventArgs e)
        {
            RenameSelectedDirectory(false);            
        }

        internal void RenameSelectedDirectory(bool isNewDirectory)
        {
            RenameDirectory(directoryTreeView.SelectedNode, isNewDirectory);
        }

        internal void RenameDirectory(TreeNode directoryNode, bool isNewDirectory)
        {
            // Security prompts are suppressed in this scope, so the checks below answer yes or no
            // without extra dialogs.
            using (new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Suppress))
            {
                if (VaultManagerForm.Instance.IsExpiredTrial)
                {
                    return;
                }
                // With no folder there is nothing to edit. For a new folder the path must not exist
                // in the vault yet; for a rename it must exist. Either mismatch quits without
                // starting an edit.
                if (directoryNode == null || isNewDirectory == Vault.Exists(directoryNode.Name))
                {
                    return;
                }
                // The flag is set before the edit starts because AfterLabelEdit reads it to pick
                // between creating and renaming.
                _creatingNewDirectory = isNewDirectory;
                // By operator precedence a new folder is checked only for potential Delete rights,
                // while a rename also needs CreateDirectory on the folder itself. Example: a new
                // folder with potential Delete passes even without CreateDirectory here;
                // AfterLabelEdit checks the parent later.
                if (!isNewDirectory && !VaultSecurityContext.Instance.HasPermissions(directoryNode.Name, FileSystemPermission.CreateDirectory, SecurityPermission.Undefined, null, null, null, false) || !SecurityManager.Instance.HasPotentialPermission(SecurityPermission.Delete))
                {
                    VaultManagerForm.ShowPermissionsError();
                    return;
                }

                if (directoryNode != null)
                {
                    if (!isNewDirectory)
                    {
                        // A rename cancels any pending cut or copy, whose node would otherwise
                        // keep its old path.
                        VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
                    }
                    // BeginEdit raises BeforeLabelEdit now and AfterLabelEdit when the user ends
                    // the edit.
                    directoryNode.BeginEdit();
                }
            }
        }

        private void directoryTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Delete goes through the same path as the menu item, including its
                    // confirmation prompt.
                    directoryMenuDelete_Click(null, null);
                    break;
                case Keys.F2:
                    // F2 renames the selected folder and never creates one.
                    RenameSelectedDirectory(false);
                    break;
                case Keys.Apps:
                    Point location = new Point();
                    // The Apps key opens the context menu at the bottom-right corner of the
                    // selected node, and does nothing with no node selected.
                    if (directoryTreeView.SelectedNode == null)
                        break;
                    location.X = directoryTreeView.SelectedNode.Bounds.Location.X + directoryTreeView.SelectedNode.Bounds.Width;
                    location.Y = (directoryTreeView.SelectedNode.Bounds.Location.Y + directoryTreeView.SelectedNode.Bounds.Height);
                    directoryMenu.Show(sender as Control, location);
                    break;
                default:
                    break;
            }
        }

        private void directoryTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                e.CancelEdit = true;
                return;
            }

            try
            {
                TreeNode directoryNode = e.Node;
                // The root and any dimmed node, deleted or cut, can't be renamed.
                if ((directoryNode == _rootNode)
                    || (directoryNode.ImageIndex == ImageIcon.DirectoryDeleted)
                    || (directoryNode.ImageIndex == ImageIcon.DirectoryDeletedAndSelected))
                {
                    e.CancelEdit = true;
                    return;
                }
            }
            catch (Exception) { return; }

            // SuppressUpdate stays on until AfterLabelEdit turns it off, which it does for every
            // outcome except a re-edit that starts a new edit.
            VaultManagerForm.Instance.SuppressUpdate(true);
        }

        public void RefreshView()
        {
            // Every refresh of this pane goes through the form for the directory item type, and it
            // comes back through ApplyChanges.
            VaultManagerForm.Instance.RefreshView(ItemType.Directory);
        }

        private void directoryTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Validates the new name
            if (!e.CancelEdit && e.Label != null)
            {
                // Validate for empty string
                if (e.Label.Length == 0 || String.IsNullOrEmpty(e.Label.Trim()) || e.Label == e.Node.Text)
                {
                    // An empty or blank name, or one equal to the current text, cancels without
                    // reopening the edit; Label is null when the user ended the edit without a
                    // change.
                    e.CancelEdit = true;
                }
                else
                {
                    // Validate for illegal characters
                    var invalidCharacters = new String[] { "\\", "/", "*", ":", "\"", "?" };

                    // These characters are refused as path separators or wildcards; the first one
                    // found shows a warning.
                    foreach (String invalidCharacter in invalidCharacters)
                    {
                        if (e.Label.Contains(invalidCharacter))
                        {
                            MessageBox.Show(this, Properties.Resources.invalidCharacterWarning, Product.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            e.CancelEdit = true;
                            break;
                        }
                    }

                    // Validation failed, beginning edit again
                    if (e.CancelEdit)
                    {
                        // The edit reopens so the user can correct the name, and SuppressUpdate
                        // stays on since BeforeLabelEdit runs again.
                        e.Node.BeginEdit();
                        return;
                    }
                }
            }

            // Determines if this was a folder rename, or new folder.
            if (!_creatingNewDirectory && (e.CancelEdit || e.Label == null))
            {
                // Case Rename cancelled.  UNSUPPRESS UPDATE.
                VaultManagerForm.Instance.SuppressUpdate(false);

                // End.
                return;
            }

            // Either the rename wasn't cancelled, or we created a new folder.
            // Either way, we need to null out the current cut/copy operation because
            // we don't want to cut or copy a folder that no longer exists.
            if(!_creatingNewDirectory)
            {
                // A successful rename cancels any pending cut or copy, because it may refer to the
                // old path.
                VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
            }

            TreeNode directoryNode = e.Node;

            // When the event carries no node, the node kept in _currentSelection is used instead.
            if (directoryNode == null && _currentSelection != null)
            {
                directoryNode = _currentSelection;
            }

            // For a rename this is the folder's old vault path; for a new folder, the path built
            // from its generated name.
            String directoryName = directoryNode.Name;

            // Attempt the file system operation.  If it fails, cancel the edit.
            String modifiedName = null;
            Boolean renameSuccess = false;

            try
            {
                using (new ScopedSecurityContext())
                {
                    if (!_creatingNewDirectory)
                    {
                        // Perform rename operation on the existing directory
                        String parentName = directoryNode.Parent.Name;
                        // The new path joins the parent's path with the typed label. Example:
                        // parent root/docs and label plans give root/docs/plans.
                        modifiedName = VaultDirectory.Combine(parentName, e.Label);

                        // The comment recorded with the rename uses the selected node's shown name
                        // as the old name and the label as the new one.
                        string message = string.Format(Properties.Resources.defaultCommentRenameFolder, directoryTreeView.SelectedNode.Text, e.Label);

                        List<SecurityManager.FileSecurityQuery> permissionsQuery = new List<SecurityManager.FileSecurityQuery>
                            {
                                new SecurityManager.FileSecurityQuery { path=parentName, requested=(UInt32)FileSystemPermission.CreateDirectory },
                            };
                        // Both the parent and the folder itself are checked for CreateDirectory,
                        // plus potential Delete rights.
                        permissionsQuery.Add(new SecurityManager.FileSecurityQuery(directoryName, (UInt32)FileSystemPermission.CreateDirectory));
                        List<SecurityPermission> potentialPermissions = new List<SecurityPermission> { SecurityPermission.Delete };

                        if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, permissionsQuery, potentialPermissions))
                        {
                            // Denied renames are cancelled and updates resumed before the error
                            // shows, so the tree reverts to the old name.
                            e.CancelEdit = true;
                            VaultManagerForm.Instance.SuppressUpdate(false);
                            VaultManagerForm.ShowPermissionsError();
                            return;
                        }
                        else
                        {
                            Vault.Rename(directoryName, modifiedName, message);
                        }
                    }
                    else
                    {
                        // Create New Folder operation.
                        if (String.IsNullOrEmpty(e.Label))
                        {
                            // A new folder whose edit ended with no label keeps its generated
                            // name, so cancelling the edit still creates the folder.
                            modifiedName = directoryNode.Name;
                        }
                        else
                        {
                            String parentName = directoryNode.Parent.Name;
                            // A new folder needs CreateDirectory and Delete rights on its parent
                            // before the vault is changed.
                            if (!VaultSecurityContext.Instance.HasPermissions(parentName, FileSystemPermission.CreateDirectory, SecurityPermission.Delete, null, null, null, false))
                            {
                                VaultManagerForm.ShowPermissionsError();
                                return;
                            }

                            modifiedName = VaultDirectory.Combine(parentName, e.Label);
                        }

                        // The vault folder is created only here, after the name is settled; until
                        // then the node existed in the tree alone.
                        Vault.MakeDirectory(modifiedName);
                    }
                }

                // Reached only when the vault call returned without throwing.
                renameSuccess = true;
            }
            catch (Exception ex)
            {
                Support.HandleException(ex);
                // Any vault failure is reported and cancels the edit, so the label goes back to
                // its earlier text.
                e.CancelEdit = true;

                VaultException vaultEx = ex as VaultException;

                if (vaultEx != null)
                {
                    // For a name clash or a reserved character the edit reopens so the user can
                    // pick another name.
                    if (vaultEx.ExceptionCode == VaultException.Code.DirectoryAlreadyExists ||
                        vaultEx.ExceptionCode == VaultException.Code.PathContainsReservedFileNameChar ||
                        vaultEx.ExceptionCode == VaultException.Code.DirectoryPathAlreadyExists)
                    {
                        // This return skips the flag reset below, so the reopened edit still
                        // counts as a new folder.
                        directoryNode.BeginEdit();
                        return;
                    }
                }

                // Other failures remove a new folder's node, since no vault folder stands behind
                // it.
                if (_creatingNewDirectory)
                {
                    directoryNode.Remove();
                }
            }

            // Perform UI updates if the file system operation succeeded
            if (renameSuccess)
            {
                try
                {
                    // There should be no nodes in the tree with the new name, but that would be bad in case of programming error, so must check.
                    TreeNode[] matchingNodes = directoryTreeView.Nodes.Find(modifiedName, true);
                    foreach (TreeNode matchingNode in matchingNodes)
                    {
                        // There should be no tree nodes with the new name.  This is a programming error.
                        if (matchingNode != directoryNode)
                        {
                            matchingNode.Remove();
                        }
                    }

                    // The node takes its new path as Name, which is what Nodes.Find matches on
                    // later.
                    directoryNode.Name = modifiedName;
                    // Descendant paths are rebuilt from the new parent path, or later lookups by
                    // path would miss them.
                    UpdateSubdirectoryNames(directoryNode);
                    // The node and all its ancestors get normal icons, so a new folder under a
                    // dimmed parent doesn't look deleted.
                    UndimParents(directoryNode);

                    if (_creatingNewDirectory)
                    {
                        // A new folder becomes the selection, which raises AfterSelect and loads
                        // its files.
                        directoryTreeView.SelectedNode = directoryNode;
                    }

                    RefreshView();
                }
                catch (Exception renameException)
                {
                    Support.HandleException(renameException);
                }
            }

            // The flag is cleared after every outcome that reaches here, so the next edit starts
            // as a rename.
            if (_creatingNewDirectory)
            {
                _creatingNewDirectory = false;
            }

            // The call is posted to the message queue so updates resume only after the tree has
            // finished its label-edit handling.
            BeginInvoke(new Action<bool>(VaultManagerForm.Instance.SuppressUpdate), false);
        }

        private void UpdateSubdirectoryNames(TreeNode parent)
        {
            foreach (TreeNode node in parent.Nodes)
            {
                // Each child's path is rebuilt from its parent's new path and its own shown name,
                // then its children follow. Example: after renaming a to c, child b becomes c/b
                // and its child d becomes c/b/d.
                node.Name = VaultPath.Combine(parent.Name, node.Text);
                UpdateSubdirectoryNames(node);
            }
        }
        #endregion

        #region Context Menu (Update Controls)

        public void AddMenuItems(ToolStripMenuItem menuItem)
        {
            // An open label edit is committed before the items move, so no edit is left on a node
            // whose menu is elsewhere.
            if (directoryTreeView.SelectedNode != null && directoryTreeView.SelectedNode.IsEditing)
            {
                directoryTreeView.SelectedNode.EndEdit(false);
            }

            // Each item is taken out of directoryMenu before it is added to the other menu (Mono
            // leaves it in both otherwise). The clipboard items and their separator stay behind.
            foreach (ToolStripItem item in _menuItems)
            {
                // Copy, cut, paste, select all and their separator are never lent; they stay in
                // directoryMenu.
                if (item != editMenu_Copy && item != editMenu_Cut && item != editMenu_Paste && item != editMenu_Seperator
                    && item != editMenu_Select_All)
                {
                    directoryMenu.Items.Remove(item);
                    menuItem.DropDownItems.Add(item);
                }
            }

            // The handler hands the items back when the host menu closes, and detaches itself
            // then.
            menuItem.DropDownClosed += toolStripMenuItem_DropDownClosed;
            // Passing false keeps disabled items visible and shows their shortcut keys in the host
            // menu.
            UpdateMenuItems(false, directoryTreeView.SelectedNode);
        }

        void toolStripMenuItem_DropDownClosed(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in _menuItems)
            {
                // Every item, including those that never left, is removed from its owner and added
                // again in the saved order, which restores the original layout of directoryMenu.
                item.Owner.Items.Remove(item);
                directoryMenu.Items.Add(item);
            }
            // Under Mono an item gets its place in directoryMenu only when the menu is laid out; the
            // File menu item whose click closed the menu still needs it when that click ends.
            directoryMenu.PerformLayout();

            (sender as ToolStripMenuItem).DropDownClosed -= toolStripMenuItem_DropDownClosed;
        }

        private bool UpdateMenuItems(bool hideItems, TreeNode selection)
        {
            using (new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Suppress))
            {
                // With no node every item is disabled.
                if (selection == null)
                {
                    foreach (ToolStripItem item in _menuItems)
                    {
                        item.Enabled = false;
                    }

                    // Add and Create are enabled again only if some node is selected and the user
                    // holds CreateDirectory and Delete rights on it.
                    if (directoryTreeView.SelectedNode != null)
                    {
                        bool fullControlAuthorized = VaultSecurityContext.Instance.HasPermissions(
                            directoryTreeView.SelectedNode.Name, FileSystemPermission.CreateDirectory, SecurityPermission.Delete
                        );

                        directoryMenu_Add.Enabled = fullControlAuthorized;
                        directoryMenu_CreateDirectory.Enabled = fullControlAuthorized;
                    }
                }
                else
                {
                    // The node is selected so the menu's actions, which read SelectedNode, act on
                    // it.
                    if (!selection.IsSelected)
                    {
                        directoryTreeView.SelectedNode = selection;
                    }

                    directoryMenu.Enabled = true;

                    // The query asks for CreateDirectory and Write on the folder; after the call,
                    // its allowed field holds the bits granted.
                    List<SecurityManager.FileSecurityQuery> permissionsQuery = new List<SecurityManager.FileSecurityQuery>
                        {
                            new SecurityManager.FileSecurityQuery{ path = selection.Name, requested = (UInt32)(FileSystemPermission.CreateDirectory | FileSystemPermission.Write) },
                        };
                    List<SecurityPermission> permissionsRequired = new List<SecurityPermission> { SecurityPermission.Read, SecurityPermission.Put, SecurityPermission.Delete, SecurityPermission.Purge };
                    VaultSecurityExtraDetails extraDetails = new VaultSecurityExtraDetails();

                    // The result is not used; extraDetails returns the lists of allowed and
                    // potential rights.
                    VaultSecurityContext.Instance.HasPermissions(null, 0, 0, permissionsQuery, permissionsRequired, extraDetails);

                    List<SecurityPermission> allowed = extraDetails.allowed;
                    List<SecurityPermission> authorized = extraDetails.potential;
                    // Allowed and potential rights are merged, so a right counts as authorized if
                    // either list grants it.
                    authorized.AddRange(allowed);

                    bool hasPurgePermissions = authorized.Contains(SecurityPermission.Purge);
                    // Copy needs Read plus the granted Write bit; cut, delete and rename need
                    // Delete plus the granted CreateDirectory bit.
                    bool hasWritePermissions = authorized.Contains(SecurityPermission.Read) && (permissionsQuery[0].allowed & (uint)FileSystemPermission.Write) != 0;
                    bool hasDeletePermissions = authorized.Contains(SecurityPermission.Delete) && (permissionsQuery[0].allowed & (uint)FileSystemPermission.CreateDirectory) != 0;

                    // A folder the vault no longer knows triggers a refresh and keeps the menu
                    // from opening.
                    VaultItem properties = Vault.Get(selection.Name, VaultItem.Property.Attributes);
                    if (properties == null)
                    {
                        RefreshView();
                        return false;
                    }

                    bool isDeleted = properties.IsDeleted;
                    bool clipboardHasContents = false;

                    // Paste is offered only when the tracker holds something and the form accepts
                    // the selected folder as its destination.
                    if (CopyPasteTracker.CanPaste && CopyPasteTracker.Object != null)
                    {
                        string selectedDirectory = VaultManagerForm.Instance.DirectoryPane.SelectedDirectory;
                        TreeNode item = CopyPasteTracker.Object as TreeNode;
                        clipboardHasContents = VaultManagerForm.CopyPasteIsValidFolderLocation(item, selectedDirectory);
                    }

                    // For a deleted folder adding and creating are off whatever the rights;
                    // otherwise they follow the Delete check.
                    directoryMenu_Add.Enabled = isDeleted ? false : hasDeletePermissions;
                    directoryMenu_CreateDirectory.Enabled = directoryMenu_Add.Enabled;
                    directoryMenu_Separator.Enabled = directoryMenu_Add.Enabled;
                    // Cut and copy are off for deleted folders and for the root, which can't be
                    // moved or copied.
                    editMenu_Cut.Enabled = !isDeleted && hasDeletePermissions != false && !selection.Equals(_rootNode);
                    editMenu_Copy.Enabled = !isDeleted && hasWritePermissions != false && !selection.Equals(_rootNode);
                    editMenu_Paste.Enabled = isDeleted || !hasDeletePermissions ? false : clipboardHasContents;
                    editMenu_Select_All.Enabled = false;

                    // Delete, rename and their separators follow Cut, so the root and deleted
                    // folders can't be renamed or deleted from here.
                    directoryMenuDelete.Enabled = editMenu_Cut.Enabled;
                    directoryMenuRename.Enabled = editMenu_Cut.Enabled;
                    directoryMenu_PropertiesSeparator.Enabled = editMenu_Cut.Enabled;
                    editMenu_Seperator.Enabled = editMenu_Cut.Enabled;

                    // Undelete is offered only for deleted folders and Purge only for deleted ones
                    // with Purge rights; both also need the Delete check.
                    directoryMenuUndelete.Enabled = !isDeleted ? false : hasDeletePermissions;
                    directoryMenuPurge.Enabled = !isDeleted || !hasDeletePermissions ? false : hasPurgePermissions;

                    directoryMenu_Properties.Enabled = true;
                }
            }

            // Availability and the expired-trial lock are applied after enabling, so the trial
            // rule overrides every choice made above.
            UpdateAvailability(_menuItems, hideItems);

            // This counts items after the trial lock, so in an expired trial it is false and the
            // menu's Opening handler cancels.
            bool enabledItems = _menuItems.Any(i => i.Enabled);

            // With nothing enabled, Add is made visible again so a lent menu isn't left without
            // entries.
            if (!enabledItems)
            {
                directoryMenu_Add.Visible = true;
            }

            return enabledItems;
        }

        private void UpdateAvailability(ToolStripItem[] items, bool hideItems)
        {
            var inTrial = VaultManagerForm.Instance.IsExpiredTrial;
            foreach (ToolStripItem item in items)
            {
                // When hiding, only enabled items stay available; otherwise every item stays in
                // place, disabled or not.
                item.Available = hideItems ? item.Enabled : true;

                // Shortcut keys are shown only when items are not being hidden, that is in a host
                // menu.
                if (item is ToolStripMenuItem)
                {
                    (item as ToolStripMenuItem).ShowShortcutKeys = !hideItems;
                }

                // In an expired trial every enabled item is turned off, while disabled items stay
                // as they are.
                if (item.Enabled)
                {
                    item.Enabled = !inTrial;
                }
            }
        }

        #endregion

        #region Image Updates

        /// <summary>
        /// This method makes a node and its children look denoted as deleted
        /// </summary>
        /// <param name="node"></param>
        private void DimChildren(TreeNode node)
        {
            // The node and every descendant get the dimmed icons, recursing depth-first.
            if (node != null)
            {
                node.ImageIndex = ImageIcon.DirectoryDeleted;
                node.SelectedImageIndex = ImageIcon.DirectoryDeletedAndSelected;

                foreach (TreeNode childNode in node.Nodes)
                {
                    DimChildren(childNode);
                    childNode.ImageIndex = ImageIcon.DirectoryDeleted;
                    childNode.SelectedImageIndex = ImageIcon.DirectoryDeletedAndSelected;
                }
            }
        }

        /// <summary>
        /// This method resets a node and its children icon to normal
        /// </summary>
        /// <param name="node"></param>
        private void UndimChildren(TreeNode node)
        {
            if (node != null)
            {
                // The node and each ancestor get normal icons, then every descendant is restored
                // by recursion.
                for (TreeNode parent = node; parent != null; parent = parent.Parent)
                {
                    parent.ImageIndex = ImageIcon.Directory;
                    parent.SelectedImageIndex = ImageIcon.DirectorySelected;
                }

                // We do it for the parents separately due to the fact that they have no additonal children to worry about
                foreach (TreeNode childNode in node.Nodes)
                {
                    UndimChildren(childNode);
                    childNode.ImageIndex = ImageIcon.Directory;
                    childNode.SelectedImageIndex = ImageIcon.DirectorySelected;
                }
            }
        }

        /// <summary>
        /// This method resets a nodes parents' icons to normal.
        /// </summary>
        /// <param name="node"></param>
        private void UndimParents(TreeNode node)
        {
            // The walk covers the node and every ancestor up to the root.
            while (node != null)
            {
                node.ImageIndex = ImageIcon.Directory;
                node.SelectedImageIndex = ImageIcon.DirectorySelected;

                node = node.Parent;
            }
        }
        #endregion

        #region Context Menu (Properties)

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form receives a callback that refreshes the main view, and it is shown modally.
            PropertyForm propertyForm = new PropertyForm(directoryTreeView.SelectedNode.Name, () => VaultManagerForm.Instance.RefreshView(false));
            propertyForm.ShowDialog();
        }
        #endregion

        public void SelectRootNode()
        {
            // The root becomes both the tracked and the live selection, and the files pane moves
            // to it at once instead of through the delayed refresh.
            _currentSelection = _rootNode;
            directoryTreeView.SelectedNode = _rootNode;
            VaultManagerForm.Instance.FilesPane.SetCurrentDirectory(_rootNode.Name);
        }

        #region Async Complete Events

        void DirectoryPane_PutCompleted(object sender, object[] args, Exception ex)
        {
            // The callback ignores its arguments and error, and always refreshes the tree and the
            // selected folder's files.
            RefreshView();

            if (directoryTreeView.SelectedNode != null)
            {
                RefreshFilesPane(directoryTreeView.SelectedNode.Name);
            }
        }

        #endregion

        private void directoryTreeView_DragLeave(object sender, EventArgs e)
        {
            // Only the colours are reset; _previousNode and the drag tracker are kept, so the drop
            // menu can still use them.
            if (_previousNode != null)
            {
                _previousNode.BackColor = SystemColors.Window;
                _previousNode.ForeColor = SystemColors.ControlText;
            }
        }

        private void directoryTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Left and middle clicks call EnforcePopulated; its result is ignored here.
            if (e.Button != MouseButtons.Right)
            {
                VaultManagerForm.Instance.EnforcePopulated();
            }
        }

        private void directoryTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Selection changes are refused until the form is populated, so no folder loads too
            // early.
            if (!VaultManagerForm.Instance.IsPopulated)
            {
                e.Cancel = true;
            }
        }

        private void directoryTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The tracked selection follows the tree at once, while the file list follows with a
            // delay.
            _currentSelection = e.Node;

            lock (_selectionLock)
            {
                // The path is stored under the lock because DoRefreshDelay reads it from a pool
                // thread.
                _currentSelectedPath = _currentSelection.Name;
            }

            // Loading is queued with the path selected now, so rapid moves load only the last
            // folder.
            ThreadPool.QueueUserWorkItem(DoRefreshDelay, _currentSelection.Name);
        }

        private void DoRefreshDelay(object selectedPath)
        {
            // The 200 ms sleep runs on a pool thread, so the UI stays responsive while the user
            // keeps moving.
            Thread.Sleep(200);

            lock (_selectionLock)
            {
                // Only the latest selection is loaded. Example: folder A chosen at 0 ms and B at
                // 100 ms; A's work wakes at 200 ms, sees B and does nothing, while B's wakes at
                // 300 ms and loads B.
                if (StringUtility.EqualInvariantCultureIgnoreCase(_currentSelectedPath, selectedPath as String))
                {
                    // BeginInvoke marshals the call to the UI thread, since the files pane must
                    // not be touched from the pool thread.
                    BeginInvoke(new Action<string>(VaultManagerForm.Instance.FilesPane.SetCurrentDirectory), _currentSelectedPath);
                }
            }
        }

        #region Context Menu (Purge)

        private void directoryMenuPurge_Click(object sender, EventArgs e)
        {
            using (new ScopedSecurityContext())
            {
                // With no node selected the click does nothing.
                var selectedNode = directoryTreeView.SelectedNode;

                if (selectedNode == null)
                {
                    return;
                }

                // Purging needs potential Purge and Delete rights plus CreateDirectory on the
                // folder.
                List<SecurityPermission> potentialPermissions = new List<SecurityPermission>
                    {
                        SecurityPermission.Purge,
                        SecurityPermission.Delete,
                    };
                List<SecurityManager.FileSecurityQuery> permissionsQuery = new List<SecurityManager.FileSecurityQuery>
                    {
                        new SecurityManager.FileSecurityQuery { path=selectedNode.Name, requested=(uint)(FileSystemPermission.CreateDirectory) },
                    };

                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, permissionsQuery, potentialPermissions))
                {
                    VaultManagerForm.ShowPermissionsError();
                    return;
                }

                // A confirmation dialog with its own accept text guards the purge, which can't be
                // undone through this pane.
                var warning = new CustomMessageForm
                {
                    Message = Properties.Resources.purgeSelectedWarning,
                    AcceptButtonText = Properties.Resources.buttonPurge,
                };

                // If the user doesn't accept the dialog, then don't show the operation complete warning
                if (warning.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // A failing purge is reported and ends the handler before any refresh.
                    Vault.Purge(selectedNode.Name);
                }
                catch (Exception ex)
                {
                    Support.HandleException(ex);
                    return;
                }

                RefreshView();
            }
        }
        #endregion

        #region Context Menu (Edit)

        internal void editMenu_Cut_Click(object sender, EventArgs e)
        {
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                return;
            }

            // We don't want an active cut if we are editing a folder
            if (directoryTreeView.SelectedNode.IsEditing)
            {
                return;
            }

            // Make sure we don't have an active cut/copy if we are selecting another one
            VaultManagerForm.Instance.AbandonCurrentClipboardOperation();

            // Cut the selected item from the Directory pane
            TreeNode selectedDirectory = directoryTreeView.SelectedNode;

            // The node's path is checked against the vault before the cut is recorded.
            var name = selectedDirectory.Name;

            using (new ScopedSecurityContext())
            {
                // We check that the item still exists
                if (!Vault.Exists(name))
                {
                    return;
                }
            }

            // Add the item to the tracker
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.Cut;
            // The tracker holds the node object, which Paste and the menu's paste check read
            // later.
            CopyPasteTracker.Object = selectedDirectory;
            
            // Update the icon to the cut style
            selectedDirectory.SelectedImageIndex = ImageIcon.DirectoryDeletedAndSelected;
            // The cut folder is dimmed at once; UpdateTreeNode keeps it dimmed across refreshes
            // while the tracker holds this cut.
            selectedDirectory.ImageIndex = ImageIcon.DirectoryDeleted;
            // Update repaints the tree now so the dimmed icon shows without waiting.
            directoryTreeView.Update();
        }

        internal void editMenu_Copy_Click(object sender, EventArgs e)
        {
            if (VaultManagerForm.Instance.IsExpiredTrial)
            {
                return;
            }

            // We don't want an active copy if we are editing a folder
            if (directoryTreeView.SelectedNode.IsEditing)
            {
                return;
            }

            // Make sure we don't have an active copy/cut if we are selecting another one
            VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
            
            // Copy the selected from the Directory pane
            TreeNode copyNode = directoryTreeView.SelectedNode;

            var name = copyNode.Name;

            using (new ScopedSecurityContext())
            {
                // We check that the item still exists
                if (!Vault.Exists(name))
                {
                    return;
                }
            }

            // Add the item to the tracker
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.Copy;
            // A copy leaves the icon unchanged, since the source stays where it is.
            CopyPasteTracker.Object = copyNode;
        }

        public void ClearCutItemStatus(TreeNode pasteItem)
        {
            // The node returns to the normal icons and the tracker is emptied, so no paste
            // follows.
            pasteItem.ImageIndex = ImageIcon.Directory;
            pasteItem.SelectedImageIndex = ImageIcon.DirectorySelected;

            CopyPasteTracker.Object = null;
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.None;
            
            RefreshView();
        }

        internal void editMenu_Paste_Click(object sender, EventArgs e)
        {
            if (directoryTreeView.SelectedNode.IsEditing)
            {
                return;
            }

            TreeNode sourceNode = CopyPasteTracker.Object as TreeNode;
            TreeNode destinationNode = directoryTreeView.SelectedNode;

            // A folder from this pane is pasted here; otherwise the tracker holds a list of vault
            // items, which the files pane pastes into the selected folder.
            if (sourceNode != null)
            {
                Paste(sourceNode, destinationNode.Name);
            }
            else
            {
                VaultManagerForm.Instance.FilesPane.PasteVaultItems(CopyPasteTracker.Object as List<VaultItem>, destinationNode.Name);
            }            
        }

        internal void Paste(TreeNode source, string destination)
        {
            if (VaultManagerForm.Instance.IsExpiredTrial)
                return;

            if (directoryTreeView.SelectedNode.IsEditing)
                return;

            // A slash is appended to both paths so a prefix match covers whole path segments only.
            // Example: a and ab become a/ and ab/, which don't match.
            var sourceDir = source.Name + "/";
            var destinationDir = destination + "/";

            // Short circuit outright use to paste folder into itself
            if ((sourceDir.Length <= destinationDir.Length && sourceDir == destinationDir.Substring(0, sourceDir.Length)) ||
                (destinationDir.Length < sourceDir.Length && destinationDir == sourceDir.Substring(0, destinationDir.Length)))
            {
                ClearCutItemStatus(source);
                return;
            }

            using (new ScopedSecurityContext())
            {
                switch (CopyPasteTracker.Operation)
                {
                    // A cut moves the folder when Delete rights are held; without them the cut
                    // state is cleared and nothing moves.
                    case CopyPasteTracker.OperationType.Cut:
                        if(VaultManagerForm.HasPermission(SecurityPermission.Delete))
                            VaultActions.Move(source.Name, destination, paste_OperationCompleted);
                        else
                            ClearCutItemStatus(source);
                        break;

                    case CopyPasteTracker.OperationType.Copy:
                        // A copy needs Put rights; without them nothing happens and the tracker
                        // keeps the copy.
                        if(VaultManagerForm.HasPermission(SecurityPermission.Put))
                            VaultActions.CopyDirectory(source.Name, destination, paste_OperationCompleted);
                        break;
                }
            }
        }

        private void paste_OperationCompleted(object sender, object[] args, Exception ex)
        {
            // The first argument lists the moved or copied sources; a source matching the tracked
            // node gets its normal icons back.
            if (args[0] != null)
            {
                List<VaultItem> sources = args[0] as List<VaultItem>;
                if (sources != null)
                {
                    TreeNode sourceDirectory = CopyPasteTracker.Object as TreeNode;
                    foreach (VaultItem item in sources)
                    {
                        if (item.Path == sourceDirectory.Name)
                        {
                            sourceDirectory.ImageIndex = ImageIcon.Directory;
                            sourceDirectory.SelectedImageIndex = ImageIcon.DirectorySelected;
                        }
                    }
                }
            }

            // The tracker is emptied after every paste, so each cut or copy pastes once.
            CopyPasteTracker.Object = null;
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.None;
            
            RefreshView();
        }

        private void drag_OperationComplete(object sender, object[] args, Exception ex)
        {
            // For files dragged from the files pane, the second argument is a path whose file list
            // is reloaded.
            if (DragTracker.Source == DragTracker.SourceType.FilesPane)
            {
                var path = args[1] as String;

                if (!String.IsNullOrEmpty(path))
                {
                    RefreshFilesPane(path);
                }

            }

            DragAndDropCleanUp();
            RefreshView();
            // The files pane's selection-changed logic is run as if the user had changed the
            // selection, so its own state follows the new contents.
            VaultManagerForm.Instance.FilesPane.fileReportControl_SelectionChangedSimulated();
        }
        #endregion

        #region Drag and Drop Context Menu Events
        /// <summary>
        /// Handles the copy operation from the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dragAndDropMenu_CopyHere_Click(object sender, EventArgs e)
        {
            // The drop target is the node DragOver highlighted last, since the menu was opened at
            // that drop point.
            DragAndDropOperation(_previousNode, DragDropEffects.Copy);
        }

        /// <summary>
        /// Handles the move operation from the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dragAndDropMenu_MoveHere_Click(object sender, EventArgs e)
        {
            // A move from the menu takes the same path as a plain drop, with the node DragOver
            // last highlighted as target.
            DragAndDropOperation(_previousNode, DragDropEffects.Move);
        }

        private void dragAndDropMenu_Cancel_Click(object sender, EventArgs e)
        {
            // Cancelling only clears the drag state and highlight; nothing is copied or moved.
            DragAndDropCleanUp();
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip directoryMenu;
        private System.Windows.Forms.ToolStripMenuItem directoryMenu_Add;
        private System.Windows.Forms.TreeView directoryTreeView;
        private System.Windows.Forms.ToolStripMenuItem directoryMenu_CreateDirectory;
        private System.Windows.Forms.ToolStripMenuItem directoryMenuRename;
        private System.Windows.Forms.ToolStripMenuItem directoryMenuDelete;
        private System.Windows.Forms.ToolStripSeparator directoryMenu_Separator;
        private System.Windows.Forms.ToolStripMenuItem directoryMenuUndelete;
        private System.Windows.Forms.ToolStripSeparator directoryMenu_PropertiesSeparator;
        private System.Windows.Forms.ToolStripMenuItem directoryMenu_Properties;
        private System.Windows.Forms.ToolStripMenuItem directoryMenuPurge;
        private System.Windows.Forms.ToolStripMenuItem editMenu_Cut;
        private System.Windows.Forms.ToolStripMenuItem editMenu_Copy;
        private System.Windows.Forms.ToolStripMenuItem editMenu_Paste;
        private System.Windows.Forms.ToolStripSeparator editMenu_Seperator;
        private System.Windows.Forms.ContextMenuStrip dragAndDropMenu;
        private System.Windows.Forms.ToolStripMenuItem dragAndDropMenu_CopyHere;
        private System.Windows.Forms.ToolStripMenuItem dragAndDropMenu_MoveHere;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem dragAndDropMenu_Cancel;
        private System.Windows.Forms.ToolStripMenuItem editMenu_Select_All;

        protected override void Dispose(bool disposing)
        {
            // Components on the container, such as the context menus, are released with the
            // control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order in which items are added to directoryMenu here is the order _menuItems
        /// captures and the lent items are put back in.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirectoryPane));
            this.directoryMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.directoryMenu_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenu_CreateDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenu_Separator = new System.Windows.Forms.ToolStripSeparator();
            this.editMenu_Cut = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenu_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenu_Paste = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenu_Seperator = new System.Windows.Forms.ToolStripSeparator();
            this.editMenu_Select_All = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenuRename = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenuUndelete = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenuPurge = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenu_PropertiesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.directoryMenu_Properties = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryTreeView = new System.Windows.Forms.TreeView();
            this.dragAndDropMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dragAndDropMenu_CopyHere = new System.Windows.Forms.ToolStripMenuItem();
            this.dragAndDropMenu_MoveHere = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.dragAndDropMenu_Cancel = new System.Windows.Forms.ToolStripMenuItem();
            this.directoryMenu.SuspendLayout();
            this.dragAndDropMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // directoryMenu
            // 
            this.directoryMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.directoryMenu_Add,
            this.directoryMenu_CreateDirectory,
            this.directoryMenu_Separator,
            this.editMenu_Cut,
            this.editMenu_Copy,
            this.editMenu_Paste,
            this.editMenu_Seperator,
            this.editMenu_Select_All,
            this.directoryMenuRename,
            this.directoryMenuDelete,
            this.directoryMenuUndelete,
            this.directoryMenuPurge,
            this.directoryMenu_PropertiesSeparator,
            this.directoryMenu_Properties});
            this.directoryMenu.Name = "directoryMenu";
            resources.ApplyResources(this.directoryMenu, "directoryMenu");
            this.directoryMenu.Opening += new System.ComponentModel.CancelEventHandler(this.directoryMenu_Opening);
            // 
            // directoryMenu_Add
            // 
            this.directoryMenu_Add.Image = Properties.Resources.Plus;
            this.directoryMenu_Add.Name = "directoryMenu_Add";
            resources.ApplyResources(this.directoryMenu_Add, "directoryMenu_Add");
            this.directoryMenu_Add.Click += new System.EventHandler(this.directoryMenu_Add_Click);
            // 
            // directoryMenu_CreateDirectory
            // 
            this.directoryMenu_CreateDirectory.Image = Properties.Resources.NewFolder;
            this.directoryMenu_CreateDirectory.Name = "directoryMenu_CreateDirectory";
            resources.ApplyResources(this.directoryMenu_CreateDirectory, "directoryMenu_CreateDirectory");
            this.directoryMenu_CreateDirectory.Click += new System.EventHandler(this.directoryMenu_CreateDirectory_Click);
            // 
            // directoryMenu_Separator
            // 
            this.directoryMenu_Separator.Name = "directoryMenu_Separator";
            resources.ApplyResources(this.directoryMenu_Separator, "directoryMenu_Separator");
            // 
            // editMenu_Cut
            // 
            this.editMenu_Cut.Image = Properties.Resources.Cut;
            this.editMenu_Cut.Name = "editMenu_Cut";
            resources.ApplyResources(this.editMenu_Cut, "editMenu_Cut");
            this.editMenu_Cut.Click += new System.EventHandler(this.editMenu_Cut_Click);
            // 
            // editMenu_Copy
            // 
            this.editMenu_Copy.Image = Properties.Resources.Copy;
            this.editMenu_Copy.Name = "editMenu_Copy";
            resources.ApplyResources(this.editMenu_Copy, "editMenu_Copy");
            this.editMenu_Copy.Click += new System.EventHandler(this.editMenu_Copy_Click);
            // 
            // editMenu_Paste
            // 
            this.editMenu_Paste.Image = Properties.Resources.Paste;
            this.editMenu_Paste.Name = "editMenu_Paste";
            resources.ApplyResources(this.editMenu_Paste, "editMenu_Paste");
            this.editMenu_Paste.Click += new System.EventHandler(this.editMenu_Paste_Click);
            // 
            // editMenu_Seperator
            // 
            this.editMenu_Seperator.Name = "editMenu_Seperator";
            resources.ApplyResources(this.editMenu_Seperator, "editMenu_Seperator");
            // 
            // editMenu_Select_All
            // 
            this.editMenu_Select_All.Name = "editMenu_Select_All";
            resources.ApplyResources(this.editMenu_Select_All, "editMenu_Select_All");
            // 
            // directoryMenuRename
            // 
            this.directoryMenuRename.Image = Properties.Resources.Rename;
            this.directoryMenuRename.Name = "directoryMenuRename";
            resources.ApplyResources(this.directoryMenuRename, "directoryMenuRename");
            this.directoryMenuRename.Click += new System.EventHandler(this.directoryMenuRename_Click);
            // 
            // directoryMenuDelete
            // 
            this.directoryMenuDelete.Image = Properties.Resources.Delete;
            this.directoryMenuDelete.Name = "directoryMenuDelete";
            resources.ApplyResources(this.directoryMenuDelete, "directoryMenuDelete");
            this.directoryMenuDelete.Click += new System.EventHandler(this.directoryMenuDelete_Click);
            // 
            // directoryMenuUndelete
            // 
            this.directoryMenuUndelete.Name = "directoryMenuUndelete";
            resources.ApplyResources(this.directoryMenuUndelete, "directoryMenuUndelete");
            this.directoryMenuUndelete.Click += new System.EventHandler(this.directoryMenuUndelete_Click);
            // 
            // directoryMenuPurge
            // 
            this.directoryMenuPurge.Name = "directoryMenuPurge";
            resources.ApplyResources(this.directoryMenuPurge, "directoryMenuPurge");
            this.directoryMenuPurge.Click += new System.EventHandler(this.directoryMenuPurge_Click);
            // 
            // directoryMenu_PropertiesSeparator
            // 
            this.directoryMenu_PropertiesSeparator.Name = "directoryMenu_PropertiesSeparator";
            resources.ApplyResources(this.directoryMenu_PropertiesSeparator, "directoryMenu_PropertiesSeparator");
            // 
            // directoryMenu_Properties
            // 
            this.directoryMenu_Properties.Image = Properties.Resources.PropertiesImage;
            this.directoryMenu_Properties.Name = "directoryMenu_Properties";
            resources.ApplyResources(this.directoryMenu_Properties, "directoryMenu_Properties");
            this.directoryMenu_Properties.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // directoryTreeView
            // 
            this.directoryTreeView.AllowDrop = true;
            resources.ApplyResources(this.directoryTreeView, "directoryTreeView");
            this.directoryTreeView.HideSelection = false;
            this.directoryTreeView.LabelEdit = true;
            this.directoryTreeView.Name = "directoryTreeView";
            this.directoryTreeView.DragLeave += new System.EventHandler(this.directoryTreeView_DragLeave);
            this.directoryTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.directoryTreeView_AfterLabelEdit);
            this.directoryTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.directoryTreeView_DragDrop);
            this.directoryTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.directoryTreeView_AfterSelect);
            this.directoryTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.directoryTreeView_MouseDown);
            this.directoryTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.directoryTreeView_DragEnter);
            this.directoryTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.directoryTreeView_NodeMouseClick);
            this.directoryTreeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.directoryTreeView_BeforeLabelEdit);
            this.directoryTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.directoryTreeView_BeforeSelect);
            this.directoryTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.directoryTreeView_KeyDown);
            this.directoryTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.directoryTreeView_ItemDrag);
            this.directoryTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.directoryTreeView_DragOver);
            // 
            // dragAndDropMenu
            // 
            this.dragAndDropMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dragAndDropMenu_CopyHere,
            this.dragAndDropMenu_MoveHere,
            this.toolStripSeparator1,
            this.dragAndDropMenu_Cancel});
            this.dragAndDropMenu.Name = "dragAndDropMenu";
            resources.ApplyResources(this.dragAndDropMenu, "dragAndDropMenu");
            this.dragAndDropMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.dragAndDropMenu_Closed);
            // 
            // dragAndDropMenu_CopyHere
            // 
            this.dragAndDropMenu_CopyHere.Name = "dragAndDropMenu_CopyHere";
            resources.ApplyResources(this.dragAndDropMenu_CopyHere, "dragAndDropMenu_CopyHere");
            this.dragAndDropMenu_CopyHere.Click += new System.EventHandler(this.dragAndDropMenu_CopyHere_Click);
            // 
            // dragAndDropMenu_MoveHere
            // 
            this.dragAndDropMenu_MoveHere.Name = "dragAndDropMenu_MoveHere";
            resources.ApplyResources(this.dragAndDropMenu_MoveHere, "dragAndDropMenu_MoveHere");
            this.dragAndDropMenu_MoveHere.Click += new System.EventHandler(this.dragAndDropMenu_MoveHere_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // dragAndDropMenu_Cancel
            // 
            this.dragAndDropMenu_Cancel.Name = "dragAndDropMenu_Cancel";
            resources.ApplyResources(this.dragAndDropMenu_Cancel, "dragAndDropMenu_Cancel");
            this.dragAndDropMenu_Cancel.Click += new System.EventHandler(this.dragAndDropMenu_Cancel_Click);
            // 
            // DirectoryPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.directoryTreeView);
            this.Name = "DirectoryPane";
            this.directoryMenu.ResumeLayout(false);
            this.dragAndDropMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
