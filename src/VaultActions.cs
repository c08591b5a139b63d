using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using Seagull.Framework.Utility;
using Seagull.IO;
using System.Collections.ObjectModel;
using System.IO;
using Seagull.Security;

namespace Librarian
{
    static internal class VaultActions
    {
        public static void Delete(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            if (items == null || items.Count == 0)
                return;

            // If any of the items is locked, the whole delete is skipped without a prompt.
            if (!SupportApp.IsLocked(items))
            {
                // DE27379: Ensure user has security rights before attempting delete
                using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
                {
                    List<SecurityManager.FileSecurityQuery> filesQuery = new List<SecurityManager.FileSecurityQuery>();
                    foreach (VaultItem item in items)
                    {
                        SecurityManager.FileSecurityQuery fileQuery = new SecurityManager.FileSecurityQuery();
                        fileQuery.path = item.Path;
                        fileQuery.requested = (UInt32)FileSystemPermission.Write;
                        filesQuery.Add(fileQuery);
                    }
                    List<SecurityPermission> permissions = new List<SecurityPermission>() { SecurityPermission.Admin };
                    // Write access is required on every selected file, together with the Admin
                    // permission. Any failure ends the delete before the user is prompted.
                    if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, filesQuery, permissions))
                        return;

                    // Warn user that items must be removed from Vault
                    DialogResult result = MessageBox.Show(VaultManagerForm.Instance,
                        Properties.Resources.fileDeletePrompt, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (result != DialogResult.OK)
                        return;

                    // Scenario: Cut/paste from library to library
                    // If a cut file is being deleted from vault, clean up tracker.
                    // If 3 files are cut and 1 of them is deleted, then clear tracker
                    List<VaultItem> copiedItems = CopyPasteTracker.Object as List<VaultItem>;
                    // The tracker holds a list of items only after a cut. Any other object, or
                    // null, leaves it untouched.
                    if (copiedItems != null)
                    {
                        bool clearObject = false;
                        // One match is enough to clear the whole tracker, so the other cut items
                        // can no longer be pasted. The inner break only ends the search for the
                        // current item.
                        foreach (VaultItem itemBeingDeleted in items)
                        {
                            foreach (VaultItem cutItem in copiedItems)
                                if (StringUtility.EqualInvariantCultureIgnoreCase(cutItem.Path, itemBeingDeleted.Path))
                                {
                                    clearObject = true;
                                    break;
                                }
                        }
                        if (clearObject)
                            CopyPasteTracker.Object = null; // Reset cut/paste tracker
                    }

                    // DE28079 - Delete can remove a tran folder as well as a file in a tran folder
                    Operate(items, SimpleOperationType.Delete, handler);
                }
            }
        }

        public static void Undelete(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            if (items == null || items.Count == 0)
                return;

            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                // DE26327: Ensure user has security rights before attempting undelete
                List<SecurityManager.FileSecurityQuery> filesQuery = new List<SecurityManager.FileSecurityQuery>();
                foreach (VaultItem item in items)
                {
                    SecurityManager.FileSecurityQuery fileQuery = new SecurityManager.FileSecurityQuery();
                    fileQuery.path = item.Path;
                    fileQuery.requested = (UInt32)FileSystemPermission.Write;
                    filesQuery.Add(fileQuery);
                }
                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.Admin, filesQuery))
                    return;

                Operate(items, SimpleOperationType.Undelete, handler);
            }
        }

        public static void Lock(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            // Items that are already locked are dropped, so Operate sees only the ones that still
            // need a lock. The list may end up empty.
            List<VaultItem> filteredItems = new List<VaultItem>();
            foreach (VaultItem item in items)
            {
                if (!item.Locked) // Only keep unlocked items
                    filteredItems.Add(item);
            }
            Operate(filteredItems, SimpleOperationType.Lock, handler);
        }

        public static void Unlock(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                // DE26327: Ensure user has security rights before attempting unlock
                List<SecurityManager.FileSecurityQuery> filesQuery = new List<SecurityManager.FileSecurityQuery>();
                foreach (VaultItem item in items)
                {
                    // A draft that the user declines, or a path no longer found, stops the whole
                    // unlock. No item is unlocked, not even the ones already checked.
                    if (!ValidateDraftState(item.Path))
                        return;
                    filesQuery.Add(new SecurityManager.FileSecurityQuery(item.Path, (uint)FileSystemPermission.Read));
                }
                // Unlock needs only read rights on each file, while delete, undelete and purge ask
                // for write.
                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.Read, filesQuery))
                    return;
            }

            Operate(items, SimpleOperationType.Unlock, handler);
        }

        /// <summary>
        /// This method checks to see if the draft state is in a valid state.  If not,
        /// it warns the user with an option to continue on.
        /// </summary>
        public static bool ValidateDraftState(string path)
        {

            // The item is fetched fresh, so the draft check reflects the vault rather than the
            // cached list item.
            VaultItem item = Vault.Get(path, VaultItem.Property.IsLocked);

            if (item == null)
                return false;

            if (item.IsInDraft)
            {
                string message = string.Format(Properties.Resources.draftInProgressWarning, path);
                // The default button is No, so pressing Enter cancels.
                if (Support.ShowMessage(message, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return false;
            }

            return true;
        }

        public static void Purge(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            if (items == null || items.Count == 0)
                return;

            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                // DE23689: Ensure user has security rights before attempting purge
                List<SecurityManager.FileSecurityQuery> filesQuery = new List<SecurityManager.FileSecurityQuery>();
                foreach (VaultItem item in items)
                {
                    SecurityManager.FileSecurityQuery fileQuery = new SecurityManager.FileSecurityQuery();
                    fileQuery.path = item.Path;
                    fileQuery.requested = (UInt32)FileSystemPermission.Write;
                    filesQuery.Add(fileQuery);
                }
                List<SecurityPermission> permissions = new List<SecurityPermission>() { SecurityPermission.Admin };
                // Purge needs write access on each item plus Admin, the same rule as delete.
                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, filesQuery, permissions))
                    return;

                // Warn user that deleted items will be lost permanently
                if (new CustomMessageForm()
                {
                    Message = Properties.Resources.purgeSelectedWarning,
                    AcceptButtonText = Properties.Resources.buttonPurge
                }.ShowDialog() != DialogResult.OK)
                    return;

                Operate(items, SimpleOperationType.Purge, handler);
            }
        }

        public static bool ChangeState(List<VaultItem> items, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return false;

            List<string> itemsToCheckin = new List<string>();
            foreach (VaultItem vaultItem in items)
            {
                // Each entry is formatted as "path?r" followed by the revision, so the form sees
                // the exact revisions. For example, /lib/a.txt at revision 3 becomes
                // /lib/a.txt?r3.
                itemsToCheckin.Add(string.Format("{0}?r{1}", vaultItem.Path, vaultItem.Revision));
            }

            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                SubmitForm submitForm = new SubmitForm(itemsToCheckin.ToArray(), SubmitForm.SubmitMode.ChangeState);
                if (submitForm.ShowDialog(VaultManagerForm.Instance) == DialogResult.Cancel)
                {
                    return false;
                }

                // A form closed with something other than Cancel but with no state chosen also
                // aborts. The background task dereferences SelectedFileState.Id.
                if (submitForm.SelectedFileState == null)
                    return false;

                LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);
                // Progress starts at zero of the item count and is updated after each item.
                task.ProgressMessage = string.Format(Properties.Resources.progressMessage, 0, items.Count);
                task.ProgressBarStyle = ProgressBarStyle.Continuous;
                task.AllowCancel = true;
                task.RunTask += new RunTaskEventHandler(changeStateTask_RunTask);

                if (handler != null)
                    task.TaskCompleted += handler;

                // When the task is completed, the repository security needs to be "released".
                task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject);
                // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler
                VaultSecurityContext.Instance.BeginTransaction();

                // The items list and the form go to the task in this order.
                // changeStateTask_RunTask reads them as args[0] and args[1].
                task.Start(new object[] { items, submitForm });
            }
            return true;
        }

        /// <summary>
        /// Static code to assist put operation
        /// </summary>
        /// <param name="fileMap"></param>
        /// <param name="folders"></param>
        /// <param name="libDirectory"></param>
        /// <param name="localPaths"></param>
        /// <param name="containingFolder">Used to transform the file map and folders to files that don't have any info about the host folder</param>
        private static void AddToFileMap(out Dictionary<string, string> fileMap, out List<string> folders, string libDirectory, IEnumerable<string> localPaths, string containingFolder)
        {
            folders = new List<string>();

            // Build the list of files and folders
            fileMap = new Dictionary<string, string>();
            // The root string is used as it is; any other directory gets one trailing "/" so that
            // relative folder paths can be appended directly.
            string libRootFolder = libDirectory == Constants.VaultRootString ? 
                Constants.VaultRootString : libDirectory + "/";
            foreach (string localPath in localPaths)
            {
                if (System.IO.Directory.Exists(localPath))
                {
                    List<string> files;
                    List<string> localFolders;
                    GetLocalFilesAndFolders(localPath, out files, out localFolders);
                    foreach (string localItem in files)
                    {
                        AddFileMapping(fileMap, libDirectory, containingFolder, localItem);
                    }
                    foreach (string localFolder in localFolders)
                    {
                        // The containing folder has no trailing backslash, so one extra character
                        // is skipped. For C:\a\sub with containing folder C:\a, the relative path
                        // is "sub".
                        string relativePath = localFolder.Substring(containingFolder.Length + 1).Replace(@"\", "/");
                        folders.Add(libRootFolder + relativePath);
                    }
                }
                else if (File.Exists(localPath))
                {
                    AddFileMapping(fileMap, libRootFolder, containingFolder, localPath);
                }
                else
                    throw new VaultException("Attempt to add invalid path", VaultException.Code.InvalidPath, localPath); // Should never happen
            }
        }

        private static void AddFileMapping(Dictionary<string, string> fileMap, string libDirectory, string localDirectory, string localFile)
        {
            if (!localDirectory.EndsWith(@"\"))
                localDirectory += @"\";
            string relativePath = localFile.Substring(localDirectory.Length).Replace(@"\", "/");
            if (!libDirectory.EndsWith("/"))
                libDirectory += "/";
            // Keys are library paths, so a second local file that maps to the same library path
            // replaces the first. Only one of them is put.
            fileMap[libDirectory + relativePath] = localFile;
        }
        /// <summary>
        /// This method is called when items are dragged onto librarian, but not when using
        /// copy and paste, or the "put" toolbar button.
        /// </summary>
        /// <param name="libDirectory"></param>
        /// <param name="localPaths"></param>
        /// <param name="handler"></param>
        public static bool PutFiles(string libDirectory, IEnumerable<string> localPaths, TaskCompletedEventHandler handler)
        {
            //DE28236
            string firstLocalFile = localPaths.First();

            // Every dropped path is taken relative to the folder holding the first path, so all
            // dragged items are expected to share that parent. For C:\a\b.txt the containing
            // folder is C:\a.
            string containingFolder = firstLocalFile.Substring(0, firstLocalFile.LastIndexOf(Path.DirectorySeparatorChar));

            // Create a file map, associating local and domain/vault file names
            Dictionary<string, string> fileMap;
            List<string> folders;
            AddToFileMap(out fileMap, out folders, libDirectory, localPaths, containingFolder);
            return PutFiles(fileMap, folders, handler);
        }

        public static bool PutFiles(Dictionary<string, string> fileMap, List<string> folders, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return false;
            // With nothing to add, the form is never shown and no transaction is begun.
            if (fileMap.Count == 0)
                return false;

            List<string> libraryfiles = new List<string>();
            foreach (string key in fileMap.Keys)
            {
                libraryfiles.Add(key);
            }
            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                SubmitForm submitForm = new SubmitForm(libraryfiles.ToArray(), SubmitForm.SubmitMode.Add);
                if (submitForm.ShowDialog(VaultManagerForm.Instance) == DialogResult.Cancel)
                    return false;

                LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);
                task.ProgressCaption = Properties.Resources.addInProgress;
                task.ProgressMessage = string.Format(Properties.Resources.progressMessage, 0, fileMap.Keys.Count);
                task.ProgressBarStyle = ProgressBarStyle.Continuous;
                task.AllowCancel = true;
                task.RunTask += new RunTaskEventHandler(putTask_RunTask);

                if (handler != null)
                    task.TaskCompleted += handler;

                // When the task is completed, the repository security needs to be "released".
                task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject);
                // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler 
                VaultSecurityContext.Instance.BeginTransaction();

                // The order must match putTask_RunTask: file map, then folders, then form.
                task.Start(new object[] { fileMap, folders, submitForm });
            }
            return true;
        }


        private static void putTask_RunTask(object sender, object[] args)
        {
            LibrarianBackgroundTask task = sender as LibrarianBackgroundTask;
            Dictionary<string, string> fileMap = args[0] as Dictionary<string, string>;
            List<string> folders = args[1] as List<string>;
            SubmitForm submitForm = args[2] as SubmitForm;

            string comment = submitForm.Comments;
            int currentFileCount = 0;
            // Cancelling stops before the next file. Files already put stay in the vault and
            // folders are not created.
            foreach (string libraryFile in fileMap.Keys)
            {
                if (task.Cancelled)
                    return;

                string localFile = fileMap[libraryFile];
                VaultItem item = new VaultItem();
                item.Comment = comment;
                // The whole file is read into memory before Put.
                item.FileData = File.ReadAllBytes(localFile);
                item.Locked = submitForm.LeaveCheckedOut;
                byte[] preview = FilePreviewUtility.GetPreviewFromFile(localFile);
                // The preview is kept only when it is under half the size of the file data. For a
                // 1000-byte file, a 400-byte preview is stored and a 600-byte one is dropped.
                if (preview != null && preview.LongLength < item.FileData.LongLength * .5)
                    item.PreviewData = preview;
                if (submitForm.SelectedFileState != null)
                    item.State = submitForm.SelectedFileState.Name;

                Vault.Put(libraryFile, item);

                currentFileCount++;
                // The division is integer division, so with 3 files the progress goes 33, 66,
                // 100. It reaches 100 only after the last file.
                int progressPercent = 100 * currentFileCount / fileMap.Keys.Count;
                string progressMessage = string.Format(Properties.Resources.progressMessage, currentFileCount, fileMap.Keys.Count);
                task.ReportProgress(progressPercent, progressMessage);
            }

            // Now that all of the files are added, make sure that the folders are created correctly.
            // First no files does not get saved in empty folders - see DE19719.
            // Second, redox's include folders are always empty - see DE20965
            foreach (string folder in folders)
            {
                if (!Vault.Exists(folder))
                    Vault.MakeDirectory(folder);
            }

        }

        private static void Operate(List<VaultItem> items, SimpleOperationType operationType, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return;

            LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);

            task.AllowCancel = true;
            task.ProgressBarStyle = ProgressBarStyle.Continuous;
            task.ProgressMessage = string.Format(Properties.Resources.progressMessage, 0, items.Count);
            task.RunTask += new RunTaskEventHandler(operateTask_RunTask);
            // The handler is added even when null, which adds nothing.
            task.TaskCompleted += handler;

            // When the task is completed, the repository security needs to be "released".
            task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject); 
            // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler
            VaultSecurityContext.Instance.BeginTransaction();
            
            // The order must match operateTask_RunTask: items, then operation type.
            task.Start(new object[] { items, operationType });
        }

        private static void operateTask_RunTask(object sender, object[] args)
        {
            LibrarianBackgroundTask task = sender as LibrarianBackgroundTask;

            List<VaultItem> items = args[0] as List<VaultItem>;
            SimpleOperationType operationType = (SimpleOperationType)args[1];

            // The context is created inside the task because this body can run on another thread.
            // It suppresses security UI there.
            using (ScopedSecurityContext scopedSecurity = new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Both))
            {
                // NEW in 2021: scopedSecurity MUST be created on each run since it could run on a different thread: 
                // DE26962 (Chinese) - A Virtual lock loss introduced; this is because we didn't scope the UI off.
                //
                // NOTE: The suppression of the UI primarily comes from the fact that we have normalized factories for security
                //       meaning that we control the behavior of security calls so that the UI cannot be shown by Fusion. This is not
                //       true for Core, but we might as well just setup the scoped security context anyway so that any interactions 
                //       with security/vault do not inadvertently show UI (which can likely happen since the repository is currently
                //       disconnected).

                int currentFileCount = 0;
                int totalFileCount = items.Count;

                foreach (VaultItem item in items)
                {
                    // Cancelling leaves earlier items done and their in-memory flags updated, and
                    // later items untouched.
                    if (task.Cancelled)
                        return;

                    switch (operationType)
                    {
                        case SimpleOperationType.Lock:
                            Vault.Lock(item.Path);
                            // The local item is updated to match without reading it back from the
                            // vault.
                            item.Locked = true;
                            // The lock user is recorded as the current Windows account name.
                            item.LockUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                            break;
                        case SimpleOperationType.Unlock:
                            Vault.Unlock(item.Path);
                            item.Locked = false;
                            item.LockUser = "";
                            break;
                        case SimpleOperationType.Delete:
                            Vault.Delete(item.Path, null);
                            item.IsDeleted = true;
                            break;
                        case SimpleOperationType.Undelete:
                            Vault.Undelete(item.Path, null);
                            item.IsDeleted = false;
                            break;
                        case SimpleOperationType.Purge:
                            Vault.Purge(item.Path);
                            break;
                    }
                    currentFileCount++;
                    int progressPercent = 100 * currentFileCount / totalFileCount;
                    string progressMessage = string.Format(Properties.Resources.progressMessage, currentFileCount, totalFileCount);
                    task.ReportProgress(progressPercent, progressMessage);
                }

                if (operationType == SimpleOperationType.Purge)
                    args[0] = null; // can't update anything we've purged
            }
        }

        /// <summary>
        /// This method sets the selected workflow state on each item.
        /// </summary>
        private static void changeStateTask_RunTask(object sender, object[] args)
        {
            LibrarianBackgroundTask task = sender as LibrarianBackgroundTask;
            List<VaultItem> items = args[0] as List<VaultItem>;
            SubmitForm submitForm = args[1] as SubmitForm;

            int currentFileCount = 0;
            int totalFileCount = items.Count;

            foreach (VaultItem item in items)
            {
                if (task.Cancelled) 
                    return;

                // This builds the same "path?r" plus revision form used when the submit form was
                // opened.
                string pathAndRevision = item.Path + "?r" + item.Revision;

                // Change the file state.
                VaultManagerForm.Instance.WorkflowInterface.SetFileState(pathAndRevision, submitForm.SelectedFileState.Id, submitForm.Comments);

                // Update the item state - we have to assume that the file state change didn't fail.  Otherwise we would have to
                // go back out to the repository and query the state for this item again.
                item.State = submitForm.SelectedFileState.Name;


                currentFileCount++;
                int progressPercent = 100 * currentFileCount / totalFileCount;
                string progressMessage = string.Format(Properties.Resources.progressMessage, currentFileCount, totalFileCount);
                task.ReportProgress(progressPercent, progressMessage);

            }
        }
        #region Copy and Move
        public static void Copy(List<VaultItem> items, string destinationFolder, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return;

            LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);

            task.AllowCancel = true;
            task.ProgressBarStyle = ProgressBarStyle.Continuous;
            task.ProgressMessage = string.Format(Properties.Resources.progressMessage, 0, items.Count);
            task.RunTask += new RunTaskEventHandler(copyTask_RunTask);
            task.TaskCompleted += handler;

            // When the task is completed, the repository security needs to be "released".
            task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject); 
            // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler 
            VaultSecurityContext.Instance.BeginTransaction();

            task.Start(new object[] { items, destinationFolder });
        }

        private static void copyTask_RunTask(object sender, object[] args)
        {
            LibrarianBackgroundTask task = sender as LibrarianBackgroundTask;
            List<VaultItem> items = args[0] as List<VaultItem>;
            string destinationFolder = args[1] as string;

            using (ScopedSecurityContext scopedSecurity = new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Both))
            {
                // NEW in 2021: scopedSecurity MUST be created on each run since it could run on a different thread: 
                // DE26962 (Chinese) - A Virtual lock loss introduced; this is because we didn't scope the UI off.
                //
                // NOTE: The suppression of the UI primarily comes from the fact that we have normalized factories for security
                //       meaning that we control the behavior of security calls so that the UI cannot be shown by Fusion. This is not
                //       true for Core, but we might as well just setup the scoped security context anyway so that any interactions 
                //       with security/vault do not inadvertently show UI (which can likely happen since the repository is currently
                //       disconnected).

                // DE27379: Ensure user has security rights before attempting copy
                List<SecurityManager.FileSecurityQuery> filesQuery = new List<SecurityManager.FileSecurityQuery>();
                foreach (VaultItem item in items)
                {
                    SecurityManager.FileSecurityQuery fileQuery = new SecurityManager.FileSecurityQuery();
                    fileQuery.path = item.Path;
                    fileQuery.requested = (UInt32)FileSystemPermission.Read;
                    filesQuery.Add(fileQuery);
                }
                SecurityManager.FileSecurityQuery destFileQuery = new SecurityManager.FileSecurityQuery();
                destFileQuery.path = destinationFolder;
                destFileQuery.requested = (UInt32)FileSystemPermission.Write;
                filesQuery.Add(destFileQuery);
                List<SecurityPermission> permissions = new List<SecurityPermission>() { SecurityPermission.Admin };
                // The rights check runs on the background thread inside the UI-suppressing
                // context. If it fails, nothing is copied and the task simply ends.
                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, filesQuery, permissions))
                    return;

                int currentFileCount = 0;
                int totalFileCount = items.Count;

                foreach (VaultItem vaultItem in items)
                {
                    string newVaultPath = VaultPath.Combine(destinationFolder, vaultItem.Name);
                    string comment = vaultItem.IsDirectory ? 
                        string.Format(Properties.Resources.defaultCommentCopyFolder, vaultItem.Path, newVaultPath) :
                        string.Format(Properties.Resources.defaultCommentCopyFile, vaultItem.Path, newVaultPath);
                    
                    // The destination folder is passed, not newVaultPath. newVaultPath is used
                    // only to build the comment text.
                    Vault.Copy(vaultItem.Path, destinationFolder, comment);

                    currentFileCount++;
                    int progressPercent = 100 * currentFileCount / totalFileCount;
                    string progressMessage = string.Format(Properties.Resources.progressMessage, currentFileCount, totalFileCount);
                    task.ReportProgress(progressPercent, progressMessage);
                }
            }

            // Clearing args[0] tells completion handlers that the copied items are not to be
            // updated in place. This also happens when the rights check returns early.
            args[0] = null; // can't go back
        }

        public static void CopyDirectory(string sourceDirectory, string destinationFolder, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return;

            LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);

            task.AllowCancel = true;
            task.ProgressBarStyle = ProgressBarStyle.Continuous;
            task.RunTask += new RunTaskEventHandler(copyDirectoryTask_RunTask);
            task.TaskCompleted += handler;

            // When the task is completed, the repository security needs to be "released".
            task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject);
            // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler 
            VaultSecurityContext.Instance.BeginTransaction();

            task.Start(new object[] { sourceDirectory, destinationFolder });
        }

        private static void copyDirectoryTask_RunTask(object sender, object[] args)
        {
            string sourceDirectory = args[0] as string;
            string destinationFolder = args[1] as string;
            // A single copy call covers the whole folder, so no per-item progress is reported.
            string comment = string.Format(Properties.Resources.defaultCommentCopyFolder, sourceDirectory, destinationFolder);
            Vault.Copy(sourceDirectory, destinationFolder, comment);
        }

        public static void Move(string itemPath, string destinationFolder, TaskCompletedEventHandler handler)
        {
            List<VaultItem> items = new List<VaultItem>();
            VaultItem vaultItem = new VaultItem();
            vaultItem.Path = itemPath;
            // The name comes from Path.GetFileName, which splits on "/" as well as "\", so a vault
            // path yields its last segment.
            vaultItem.Name = Path.GetFileName(itemPath);
            items.Add(vaultItem);
            Move(items, destinationFolder, handler);
        }

        public static void Move(List<VaultItem> items, string destinationFolder, TaskCompletedEventHandler handler)
        {
            if (!CanConnect())
                return;

            LibrarianBackgroundTask task = new LibrarianBackgroundTask(VaultManagerForm.Instance);

            task.AllowCancel = true;
            task.ProgressBarStyle = ProgressBarStyle.Continuous;
            task.ProgressMessage = string.Format(Properties.Resources.progressMessage, 0, items.Count);
            task.RunTask += new RunTaskEventHandler(moveTask_RunTask);
            task.TaskCompleted += handler;

            // When the task is completed, the repository security needs to be "released".
            task.TaskCompleted += new TaskCompletedEventHandler(ReleaseRepositorySecurityObject);
            // This ensures that we get an object, which will necessitate the ReleaseRepositorySecurityObject handler 
            VaultSecurityContext.Instance.BeginTransaction();

            task.Start(new object[] { items, destinationFolder });
        }

        private static void moveTask_RunTask(object sender, object[] args)
        {
            LibrarianBackgroundTask task = sender as LibrarianBackgroundTask;
            List<VaultItem> items = args[0] as List<VaultItem>;
            List<VaultItem> itemsWithDuplicateNames = new List<VaultItem>();
            string destinationFolder = args[1] as string;

            int currentFileCount = 0;
            int totalFileCount = items.Count;

            foreach (VaultItem itemBeingMoved in items)
            {
                // The item keeps its name and is moved under the destination folder.
                string newVaultPath = VaultPath.Combine(destinationFolder, itemBeingMoved.Name);
                // An existing item at the target path is never overwritten. The item is set aside
                // and reported through args[0].
                if (!Vault.Exists(newVaultPath))
                {
                    string comment = string.Format(Properties.Resources.defaultCommentMoveFile, itemBeingMoved.Path, newVaultPath);
                    Vault.Rename(itemBeingMoved.Path, newVaultPath, comment);
                }
                else
                {
                    // Handle exception outside thread later
                    itemsWithDuplicateNames.Add(itemBeingMoved);
                }

                currentFileCount++;
                int progressPercent = 100 * currentFileCount / totalFileCount;
                string progressMessage = string.Format(Properties.Resources.progressMessage, currentFileCount, totalFileCount);
                task.ReportProgress(progressPercent, progressMessage);
            }

            // Completion handlers receive args[0] as the list of items that were skipped because
            // the target name already existed, or null when every item was moved.
            if (itemsWithDuplicateNames.Count > 0)
                args[0] = itemsWithDuplicateNames;
            else
                args[0] = null;
        }
        #endregion
        #region comments
        public static void AddComment(List<VaultItem> items)
        {
            if (!CanConnect())
                return;

            List<string> itemsToCheckin = new List<string>();
            foreach (VaultItem vaultItem in items)
            {
                itemsToCheckin.Add(string.Format("{0}?r{1}", vaultItem.Path, vaultItem.Revision));
            }

            using (ScopedSecurityContext securityNormalized = new ScopedSecurityContext())
            {
                SubmitForm submitForm = new SubmitForm(itemsToCheckin.ToArray(), SubmitForm.SubmitMode.Comment);
                // The comment box is forced to start empty, whatever the form filled in.
                submitForm.Comments = string.Empty; // Clear comment per PDT 011833
                if (submitForm.ShowDialog(VaultManagerForm.Instance) == DialogResult.Cancel)
                {
                    return;
                }
                // A failure partway stops the loop. Items already handled keep the new comment
                // both locally and in the vault.
                try
                {
                    foreach (VaultItem item in items)
                    {
                        item.Comment = submitForm.Comments;
                        VaultItem commentItem = new VaultItem();
                        commentItem.Comment = submitForm.Comments;
                        // Only a comment is set on the new item, so Put is used to attach the
                        // comment to the existing path.
                        Vault.Put(item.Path, commentItem);
                    }

                    VaultManagerForm.Instance.HistoryPane.RefreshView();
                }
                catch (Exception e)
                {
                    Support.HandleException(e);
                }
            }
        }
        #endregion
        #region Queries

        public static bool FileExists(string vaultDirectory, string fileName)
        {
            return FileExists(VaultPath.Combine(vaultDirectory, fileName));
        }
        public static bool FileExists(string vaultFile)
        {
            return Vault.Exists(vaultFile);
        }

        /// <summary>
        /// Adds the full path of each input that is neither hidden nor system. Hidden or system
        /// items found during the recursive search are dropped, but their contents are still
        /// listed.
        /// </summary>
        static Action<List<string>, string[]> addVisiblePaths = new Action<List<string>, string[]>(
            (List<string> output, string[] input) => {
                        FileInfo info;
                        foreach (string s in input)
                        {
                            info = new FileInfo(s);
                            // Will exclude hidden and system files
                            if ((info.Attributes & (System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System)) == 0)
                                output.Add(info.FullName);
                        }
                    });

        /// <summary>
        /// This method recurses through the directory and its subdirectories to find all of the files.
        /// It also recurses through the subdirectories to find all of the subdirectories.
        /// </summary>
        private static void GetLocalFilesAndFolders(string directory, out List<string> files, out List<string> folders)
        {
            files = new List<string>();
            folders = new List<string>(); 

            // Bound to members defined above
            addVisiblePaths(files, System.IO.Directory.GetFiles(directory, "*", System.IO.SearchOption.AllDirectories));
            // Every nested subfolder is listed, so empty folders can be recreated in the library.
            addVisiblePaths(folders, System.IO.Directory.GetDirectories(directory, "*", System.IO.SearchOption.AllDirectories));

            // Add top level folder
            folders.Add(directory);
        }

        #endregion
        #region Utility

        public static FileState GetFileState(VaultItem item)
        {
            return GetFileState(item, null);
        }
        /// <summary>
        /// When states is given, it is used as a cache and the workflow interface is not queried.
        /// Passing it avoids one call per item in loops.
        /// </summary>
        public static FileState GetFileState(VaultItem item, ReadOnlyCollection<FileState> states)
        {
            ReadOnlyCollection<FileState> cachedStates = null;
            if (states != null)
                cachedStates = states;
            else
            {
                try
                {
                    // A vault error is reported to the user and the method returns null instead of
                    // throwing.
                    cachedStates = VaultManagerForm.Instance.WorkflowInterface.GetStates();
                }
                catch (VaultException ex)
                {
                    Support.HandleException(ex);
                    cachedStates = null;
                }
            }
            
            if (cachedStates != null)
            {
                foreach (FileState fileState in cachedStates)
                {
                    // States are matched by exact, case-sensitive name. A missing or unknown state
                    // returns null.
                    if (fileState.Name == item.State)
                        return fileState;
                }
            }

            return null;
        }

        /// <summary>
        /// Every action calls this first. A failed connect is reported to the user and the action
        /// returns false without changing anything.
        /// </summary>
        public static bool CanConnect()
        {
            try
            {
                Vault.Connect();
                return true;
            }
            catch (Exception e)
            {
                Support.HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// This method ensures that DfS is done with the security transaction.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <param name="ex"></param>
        private static void ReleaseRepositorySecurityObject(object sender, object[] args, Exception ex)
        {
            // This releases the object we got when we executed 'BeginTransaction'
            VaultSecurityContext.Instance.EndTransaction(); 
        }
       
        #endregion
        /// <summary>
        /// Selects the vault call that operateTask_RunTask makes for each item.
        /// </summary>
        private enum SimpleOperationType
        {
            Lock,
            Unlock,
            Delete,
            Undelete,
            Purge
        }
    }
}
