/*
 * Hosts the folder, file and history panes in a docking control, and routes menu commands,
 * address-bar navigation and background data work through them. VaultManagerForm_Load builds and
 * lays out the panes, then starts a background connect task; when it completes, the form creates
 * the root node, starts a full refresh and sets up data polling. Both the poll callback and the
 * refresh tasks put change sets on a queue guarded by _refreshSyncObject, and UpdateView drains
 * that queue on the UI thread into the three panes. Each background task opens a security
 * transaction just before it starts, and ReleaseRepositorySecurityObject closes it when the task
 * completes. The pane layout, bar visibility, item filters and window bounds are saved and loaded
 * as named views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AxXtremeDockingPane;
using XtremeDockingPane;
using Seagull.BtSystem.Support;
using Seagull.BtSystem.UI;
using Seagull.Librarian;
using Seagull.Framework;
using Seagull.Framework.About;
using Seagull.Framework.Controls;
using Seagull.Framework.Utility;
using Seagull.Librarian.Core;
using Seagull.Librarian.Refresh;
using Seagull.Security;
using Librarian.Directory;
using Librarian.Files;
using Librarian.History;

namespace Librarian
{
    public partial class VaultManagerForm : FrameworkForm
    {
        #region Constants
        /// <summary>
        /// Cap on the address bar's recent-address list: when the list already holds 20 entries,
        /// UpdateAddressBar drops the oldest one before adding a new address.
        /// </summary>
        private const int _recentItemLimit = 20;
        /// <summary>
        /// The same section name is passed to the property exchange and to ViewSettings in both
        /// LoadView and SaveView, so stored values are read back from the section they were written
        /// to.
        /// </summary>
        public const string ViewSectionName = "Main";
        /// <summary>
        /// Each id serves as both the docking pane id and the icon id. LoadView sizes its title
        /// array LAST + 1 and loops from FIRST to LAST, so the ids must stay contiguous; index 0 is
        /// left unused.
        /// </summary>
        private static class PaneID
        {
            /// <summary>
            /// FIRST and LAST are loop bounds, not panes in their own right; they equal the Folders
            /// and FileHistory ids.
            /// </summary>
            public const int FIRST = 1;
            public const int Folders = 1;
            public const int Files = 2;
            public const int FileHistory = 3;
            public const int LAST = 3;
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Guards _updateQueue and _suppressUpdate, and holds the data manager stop, refresh and
        /// restart sequence together. It is taken on background threads (poll callback, refresh
        /// task) and on the UI thread (UpdateView, SuppressUpdate).
        /// </summary>
        private object _refreshSyncObject = new object();
        /// <summary>
        /// Change sets waiting to be shown. The poll callback and the refresh tasks add to it, and
        /// UpdateView removes them in FIFO order, so the panes apply changes in the order they were
        /// produced.
        /// </summary>
        private Queue<RefreshChanges> _updateQueue = new Queue<RefreshChanges>();
        /// <summary>
        /// Mirrors the address strip's visibility and the View menu check. It is stored as
        /// "AddressBar", and ResizeAddressComboBox does nothing while it is false.
        /// </summary>
        private bool _showAddressBar = true;
        /// <summary>
        /// Recent addresses, oldest first. The combo box is sorted, so the order needed to find the
        /// oldest entry is kept only in this list.
        /// </summary>
        private List<string> _recentItemList = new List<string>();
        /// <summary>
        /// Set by the autocomplete worker when a listing is finished; addressComboBox_TextUpdate
        /// waits on it for up to two seconds. Because it resets automatically, each successful wait
        /// uses up one signal.
        /// </summary>
        private AutoResetEvent _autoCompleteWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Protects _autoCompleteDirectory, which the UI thread writes and the autocomplete worker
        /// reads.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Directory whose listing was last requested for autocomplete. TextUpdate starts no new
        /// listing while the typed text still points into this directory.
        /// </summary>
        private string _autoCompleteDirectory = string.Empty;

        // Panes
        private DirectoryPane _directoryPane = new DirectoryPane();
        /// <summary>
        /// The pane controls are created with the form, and dockingPane_AttachPaneEvent hands them
        /// to the docking control by window handle.
        /// </summary>
        private FilePane _filePane = new FilePane();
        private HistoryPane _historyPane = new HistoryPane();

        /// <summary>
        /// Single data source for all three panes. Its requested properties, polling interval and
        /// show-deleted/show-inaccessible flags are all set from this form.
        /// </summary>
        private DataManager _dataManager = new DataManager();

        /// <summary>
        /// Set by every UpdateView and by each accepted manual refresh. The Refresh menu ignores
        /// clicks within one second of it. It starts at DateTime.MinValue, so the first click
        /// always proceeds.
        /// </summary>
        private DateTime lastRefreshTime = new DateTime();

        /// <summary>
        /// Edition and trial flags are fixed at construction. They decide the window title and
        /// IsExpiredTrial.
        /// </summary>
        private BtEdition _edition;
        private bool _validTrial = false;
        private bool _trialFeaturesEnabled = false;

        /// <summary>
        /// While true, UpdateView returns without draining the queue, so changes pile up until
        /// SuppressUpdate(false) flushes them.
        /// </summary>
        private bool _suppressUpdate = false;
        /// <summary>
        /// Hidden unless a stored view says otherwise; LoadView's default for "StatusBar" is 0.
        /// </summary>
        private bool _showStatusBar = false;
        /// <summary>
        /// Raised while code itself changes the combo's text or items, so
        /// addressComboBox_SelectedIndexChanged does not treat those changes as navigation.
        /// </summary>
        private bool _updatingAddressBar = false;

        /// <summary>
        /// Static and written from the connect task's background thread. UpdateView and the
        /// Administer menu read it through WorkflowSchemaValid.
        /// </summary>
        private static bool _workflowSchemaValid = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The window title depends on edition and trial state, and the window is sized and centred
        /// on the primary screen before LoadView can override those bounds.
        /// </summary>
        public VaultManagerForm(BtEdition edition, bool validTrial, bool trialFeaturesEnabled)
        {
            _edition = edition;
            _validTrial = validTrial;
            _trialFeaturesEnabled = trialFeaturesEnabled;

            // Assigned before InitializeComponent, so Instance is non-null from here on, including
            // while the components are being built.
            _instance = this;
            InitializeComponent();

            gettingStartedManualToolStripMenuItem.Image = Seagull.Framework.Properties.Resources.GettingStarted;
            trainingVideosToolStripMenuItem.Image = Seagull.Framework.Properties.Resources.Tutorial;
            // The Getting Started item is disabled when its file is not present.
            gettingStartedManualToolStripMenuItem.Enabled = Seagull.Framework.Utility.HelpUtility.GettingStartedFileExists();

            // Express edition shows the trial suffix only for a valid trial. Every other edition
            // shows the trial suffix when either trial flag is set, and the expired-trial suffix
            // otherwise. This is the same split IsExpiredTrial uses.
            if (_edition == BtEdition.Express)
            {
                if (_validTrial)
                    Text = Identity.Product.Name + " (" + Properties.Resources.trial + ")";
                else
                    Text = Identity.Product.Name;
            }
            else
            {
                // Example: a non-Express edition with validTrial false but trialFeaturesEnabled
                // true still gets the plain trial suffix.
                if (_validTrial || _trialFeaturesEnabled)
                    Text = Identity.Product.Name + " (" + Properties.Resources.trial + ")";
                else
                    Text = Identity.Product.Name + " (" + Properties.Resources.expiredTrial + ")";
            }

            // resize and center the main window
            Width = Screen.PrimaryScreen.Bounds.Width * 2 / 3;
            // Integer arithmetic on a 1920 x 1080 primary screen gives a 1280 x 720 window at left
            // 320 and top 180.
            Height = Screen.PrimaryScreen.Bounds.Height * 2 / 3;
            Left = (Screen.PrimaryScreen.Bounds.Width - Width) / 2;
            Top = (Screen.PrimaryScreen.Bounds.Height - Height) / 2;

            // Must run before any refresh, because it tells the data manager which item properties
            // to fetch for directories, files and transactions.
            SetRequestedProperties();
        }
        #endregion

        #region Refresh Methods
        /// <summary>
        /// Called from connectTask_TaskCompleted. The Refreshed handler is attached whether or not
        /// polling is enabled, and each call attaches it again.
        /// </summary>
        private void LoadRefreshTimerSettings()
        {
            GeneralSettings settings = VaultManagerSettings.GeneralSettings;

            // The setting is in seconds and the data manager takes milliseconds: 30 becomes 30000.
            _dataManager.RefreshInterval = settings.DataPollingInterval * 1000;
            // The callback can arrive on a thread other than the UI thread, which is why it queues
            // changes and marshals UpdateView with BeginInvoke.
            _dataManager.Refreshed += _dataManager_Refreshed;
            if (settings.DataPollingEnabled)
            {
                _dataManager.Start();
            }
        }

        /// <summary>
        /// Ignores null change sets. When more than 12 sets are waiting, an UpdateView is posted to
        /// the UI thread so the queue gets drained instead of growing, unless updates are
        /// suppressed then.
        /// </summary>
        private void EnqueueRefreshChanges(RefreshChanges changes)
        {
            if (changes == null)
                return;

            lock (_refreshSyncObject)
            {
                _updateQueue.Enqueue(changes);
                // Example: when a 13th set arrives before the UI thread has drained the queue, an
                // UpdateView is posted, and another is posted for each further set until the queue
                // shrinks. BeginInvoke needs the form's window handle to exist.
                if (_updateQueue.Count > 12)
                    BeginInvoke(new DelegateVoid(UpdateView));
            }
        }

        /// <summary>
        /// Express is never treated as expired. Edition None is always expired, and other editions
        /// are expired only when neither trial flag is set. Edit, Administer and Tools &gt; Options
        /// use this to disable commands.
        /// </summary>
        public bool IsExpiredTrial
        {
            get
            {
                if (_edition == BtEdition.None)
                    return true;
                
                if (_edition != BtEdition.Express && !_validTrial && !_trialFeaturesEnabled)
                    return true;
                
                return false;
            }
        }

        /// <summary>
        /// Poll errors are dropped without any message and nothing is queued for them.
        /// </summary>
        void _dataManager_Refreshed(object sender, RefreshChanges changes, Exception ex)
        {
           if (ex != null)
               return;

            // An UpdateView is posted for each poll result. If EnqueueRefreshChanges has already
            // posted one, the later one finds the queue empty and only updates lastRefreshTime and
            // the workflow flag.
            EnqueueRefreshChanges(changes);
            BeginInvoke(new DelegateVoid(UpdateView));
        }

        /// <summary>
        /// With redraw, the directory tree is cleared on the UI thread first, and the background
        /// task then also clears the queue and the data manager's cache.
        /// </summary>
        public void RefreshView(bool redraw)
        {
            if (redraw)
                DirectoryPane.ClearDirectories();
            LibrarianBackgroundTask refreshTask = new LibrarianBackgroundTask(this);
            refreshTask.ProgressFormDelay = -1;
            refreshTask.ApplyMessageFilter = true;
            refreshTask.RunTask += refreshTask_RunTask;
            refreshTask.TaskCompleted += refreshTask_TaskCompleted;
            // Handlers run in the order they were added: UpdateView runs through
            // refreshTask_TaskCompleted before the security transaction opened below is ended.
            refreshTask.TaskCompleted += ReleaseRepositorySecurityObject;
            VaultSecurityContext.Instance.BeginTransaction();
            // A null type list tells refreshTask_RunTask to do a full refresh.
            refreshTask.Start(new object[] { redraw, null });
        }

        /// <summary>
        /// Refreshes only the given item types, with no redraw. Calling it with no arguments passes
        /// an empty array, not null, so it goes to DataManager.Refresh with no types rather than to
        /// a full refresh.
        /// </summary>
        public void RefreshView(params ItemType[] types)
        {
            LibrarianBackgroundTask refreshTask = new LibrarianBackgroundTask(this);
            refreshTask.ProgressFormDelay = -1;
            refreshTask.ApplyMessageFilter = false;
            refreshTask.RunTask += refreshTask_RunTask;
            refreshTask.TaskCompleted += refreshTask_TaskCompleted;
            refreshTask.TaskCompleted += ReleaseRepositorySecurityObject;
            VaultSecurityContext.Instance.BeginTransaction();
            // Argument layout matches the other overload: [redraw flag, type list].
            refreshTask.Start(new object[] { false, types });
        }

        /// <summary>
        /// Runs on the background thread. The whole stop, fetch, queue and restart sequence is
        /// under _refreshSyncObject, so UpdateView and SuppressUpdate wait for it to finish.
        /// </summary>
        private void refreshTask_RunTask(object sender, object[] args)
        {
            RefreshChanges changes = null;
            ItemType[] types = args[1] as ItemType[];
            bool redraw = false;
            // The redraw flag is read only when the first argument really is a bool; anything else
            // leaves redraw false.
            if (args[0].GetType() == typeof(bool))
                redraw = (bool)args[0];

            lock (_refreshSyncObject)
            {
                // Polling is stopped before the fetch and restarted below only when the polling
                // setting is enabled. This happens even if SuppressUpdate(true) had stopped it.
                DataManager.Stop();
                // A redraw throws away pending change sets and cached data, and marks the view
                // unpopulated so the next UpdateView selects the root node if nothing is selected.
                if (redraw)
                {
                    _updateQueue.Clear();
                    DataManager.Clear();
                    _populated = false;
                }

                // Security prompts are suppressed for the fetch, because this runs off the UI
                // thread.
                using (new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Enable))
                {
                    changes = types == null ? DataManager.FullRefresh() : DataManager.Refresh(types);
                }

                // The result is only queued here; the UpdateView in refreshTask_TaskCompleted
                // applies it on the UI thread.
                EnqueueRefreshChanges(changes);
                // Polling restarts while the lock is still held, so a poll result cannot be queued
                // ahead of this refresh's changes.
                if (VaultManagerSettings.GeneralSettings.DataPollingEnabled)
                    DataManager.Start();
            }
        }

        /// <summary>
        /// Cleared by a redraw refresh and set by the first UpdateView afterwards. EnforcePopulated
        /// reads it.
        /// </summary>
        private bool _populated;
        public bool IsPopulated
        {
            get { return _populated; }
            set { _populated = value; }
        }

        /// <summary>
        /// On failure UpdateView is skipped, and anything already queued stays until the next
        /// UpdateView.
        /// </summary>
        private void refreshTask_TaskCompleted(object sender, object[] args, Exception ex)
        {
            if (ex != null)
                return;

            UpdateView();
        }

        /// <summary>
        /// Runs on the UI thread. The first-view root selection happens outside the lock, so it
        /// runs even while updates are suppressed. The queue drain below stops early when
        /// suppressed.
        /// </summary>
        public void UpdateView()
        {
            lastRefreshTime = DateTime.UtcNow;

            //Select root node if this is a first view refresh
            if (!IsPopulated)
            {
                IsPopulated = true;
                // The root is selected only when nothing is selected yet, so a selection made
                // before the first update is kept.
                if (DirectoryPane.CurrentSelected == null)
                    DirectoryPane.SelectRootNode();
            }

            // Re-entrant for SuppressUpdate, which calls this method while it already holds the
            // same lock on the same thread.
            lock (_refreshSyncObject)
            {
                if (_suppressUpdate)
                    return;
                System.Collections.ObjectModel.ReadOnlyCollection<FileState> states = DataManager.FileStates;
                // Workflow is enabled only when the data manager has at least one file state and
                // the schema check at connect time passed.
                _workflowEnabled = states != null && states.Count > 0 && WorkflowSchemaValid;

                RefreshChanges changes = null;
                // Every waiting set is applied in arrival order, and each pane receives only its
                // own part of the set.
                while (_updateQueue.Count != 0)
                {
                    changes = _updateQueue.Dequeue();
                    _directoryPane.ApplyChanges(changes.Directories);
                    _filePane.ApplyChanges(changes.Files);
                    _historyPane.ApplyChanges(changes.Transactions);
                }
            }
        }
        #endregion

        #region View Settings
        /// <summary>
        /// Passing true stops polling and freezes the panes. Passing false restarts polling if the
        /// setting allows, and, once the view has been populated, immediately applies everything
        /// queued in the meantime.
        /// </summary>
        public void SuppressUpdate(bool suppress)
        {
            lock (_refreshSyncObject)
            {
                _suppressUpdate = suppress;

                if (_suppressUpdate == true)
                {
                    _dataManager.Stop();
                }
                else
                {
                    if (VaultManagerSettings.GeneralSettings.DataPollingEnabled)
                    {
                        _dataManager.Start();
                    }
                    //Refresh the view at this point, if the system has been initialized
                    if (IsPopulated)
                    {
                        // Skipped before the first population, so the root-node selection in
                        // UpdateView still happens on the first normal update.
                        UpdateView();
                    }
                }
            }
        }

        /// <summary>
        /// Method to determine whether the logged in user has potential for the
        /// given permission.
        /// </summary>
        /// <param name="permission">Permission to check.</param>
        /// <returns>True if the user has the permission, false otherwise.</returns>
        public static bool HasPotentialPermission(SecurityPermission permission)
        {
            return SecurityManager.Instance.HasPotentialPermission(permission);
        }

        /// <summary>
        /// Method to determine whether the logged in user has the
        /// given permission.
        /// </summary>
        /// <param name="permission">Permission to check.</param>
        /// <returns>True if the user has the permission, false otherwise.</returns>
        public static bool HasPermission(SecurityPermission permission)
        {
            // The check needs no path and no file-system permissions. On denial it shows the error
            // dialog itself, so callers only need to return.
            if (VaultSecurityContext.Instance.HasPermissions(null, 0, permission, null))
                return true;

            //Show Error Message
            ShowPermissionError(permission);
            return false;
        }

        /// <summary>
        /// Method to show a dialog with permission error message.
        /// </summary>
        public static bool ShowPermissionError(SecurityPermission permission)
        {
            // The message is built from the current Windows account name, the text for the denied
            // permission and the application's display text.
            string msg = String.Format(Properties.Resources.denyMessage,
                    System.Security.Principal.WindowsIdentity.GetCurrent().Name,
                    SecurityManager.SecurityPermissionText(permission),
                    SecurityManager.SecurityApplicationText(SecurityApplication.SeagullLibrarian));
            Support.ShowMessage(msg, MessageBoxIcon.Exclamation);
            return false;
        }

        /// <summary>
        /// Method to show a dialog with permission error message.
        /// </summary>
        public static bool ShowPermissionsError()
        {
            // Same dialog as ShowPermissionError, but no single permission is named.
            string msg = String.Format(Properties.Resources.denyMultiplePermissions,
                  System.Security.Principal.WindowsIdentity.GetCurrent().Name,
                  SecurityManager.SecurityApplicationText(SecurityApplication.SeagullLibrarian));
            Support.ShowMessage(msg, MessageBoxIcon.Exclamation);
            return false;
        }

        /// <summary>
        /// Method to determine if the logged in user has specific FileSysPermissions for
        /// a given vault path.
        /// </summary>
        /// <param name="path">Vault Path to check.  Can be null.</param>
        /// <param name="filesystemPermissions">FileSysPermission to look for.</param>
        /// <returns>True if the user has the given permission, false otherwise.</returns>
        public bool HasPermissions(string path, FileSystemPermission filesystemPermissions)
        {
            // Unlike HasPermission, this check shows no dialog on denial.
            return VaultSecurityContext.Instance.HasPermissions(path, filesystemPermissions, 0, null);
        }

        /// <summary>
        /// The pane accessors return the same instances for the lifetime of the form.
        /// </summary>
        public Librarian.Directory.DirectoryPane DirectoryPane
        {
            get { return _directoryPane; }
        }

        public Librarian.Files.FilePane FilesPane
        {
            get { return _filePane; }
        }

        public Librarian.History.HistoryPane HistoryPane
        {
            get { return _historyPane; }
        }

        //True to show deleted items; false otherwise
        private bool _showDeletedItems = false;
        /// <summary>
        /// The setter passes the flag to the data manager, but the change shows only after a
        /// refresh; the menu handler starts one right after setting it.
        /// </summary>
        public bool ShowDeletedItems
        {
            get { return _showDeletedItems; }
            set
            {
                // update the data manager refresh flag
                _dataManager.ShowDeleted = value;
                _showDeletedItems = value;
            }
        }

        //True to show Inaccessible items; false otherwise
        private bool _showInaccessibleItems = false;
        /// <summary>
        /// Passed on to the data manager as ShowUnopenable, and, like ShowDeletedItems, takes
        /// effect at the next refresh.
        /// </summary>
        public bool ShowInaccessibleItems
        {
            get { return _showInaccessibleItems; }
            set
            {
                // update the data manager refresh flag
                _dataManager.ShowUnopenable = value;
                _showInaccessibleItems = value;
            }
        }

        /// <summary>
        /// Points to the most recently constructed form. Code such as the static
        /// CopyPasteIsValidFolderLocation helper path and the help handler reach the form through
        /// it.
        /// </summary>
        private static VaultManagerForm _instance;
        public static VaultManagerForm Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Pane titles are captured before the stored layout is applied and written back after, so
        /// the titles on screen are the ones set in code rather than any in the stored layout.
        /// </summary>
        public void LoadView(string viewName)
        {
            // Sized LAST + 1 so the pane ids can be used directly as indexes.
            string[] paneTitles = new string[PaneID.LAST + 1];
            for (int i = PaneID.FIRST; i <= PaneID.LAST; i++)
            {
                paneTitles[i] = dockingPane.FindPane(i).Title;
            }

            DockingPaneGlobalSettings settings = new DockingPaneGlobalSettingsClass();
            PropExchange propExchange = settings.CreatePropExchange();
            // true puts the exchange in load mode; SaveView passes false to write.
            propExchange.CreateAsXML(true, ViewSectionName);
            // When no stored view exists, layout, bars, filters and window bounds stay as they
            // are, but the menu checks and the panes' own settings below are still synced.
            if (ViewSettings.LoadViewProperties(viewName, ViewSectionName, propExchange))
            {
                DockingPaneLayout layout = dockingPane.CreateLayout();
                layout.DoPropExchange(propExchange);

                dockingPane.SetLayout(layout);
                // Each ExchangeInt falls back to its third argument when the key is missing:
                // address bar shown, at the top, status bar hidden, deleted and inaccessible items
                // hidden.
                int showAddressBar = 1;
                propExchange.ExchangeInt("AddressBar", ref showAddressBar, showAddressBar);
                _showAddressBar = Convert.ToBoolean(showAddressBar);
                addressStrip.Visible = _showAddressBar;
                int addressBarPosition = 1;
                propExchange.ExchangeInt("AddressBarPosition", ref addressBarPosition, addressBarPosition);
                // 1 selects the top panel and any other value selects the bottom panel; SaveView
                // writes only 1 or 0.
                addressStrip.Parent = addressBarPosition == 1 ? toolStripContainer1.TopToolStripPanel : toolStripContainer1.BottomToolStripPanel;
                int showStatusBar = 0;
                propExchange.ExchangeInt("StatusBar", ref showStatusBar, showStatusBar);
                _showStatusBar = Convert.ToBoolean(showStatusBar);
                statusStrip.Visible = _showStatusBar;
                int showDeletedItems = 0;
                propExchange.ExchangeInt("ShowDeletedItems", ref showDeletedItems, showDeletedItems);
                // Set through the properties so the data manager's flags change along with the
                // fields.
                ShowDeletedItems = Convert.ToBoolean(showDeletedItems);
                int showInaccessibleItems = 0;
                propExchange.ExchangeInt("ShowInaccessibleItems", ref showInaccessibleItems, showInaccessibleItems);
                ShowInaccessibleItems = Convert.ToBoolean(showInaccessibleItems);

                int formLeft = Left;
                int formTop = Top;
                int formWidth = Width;
                int formHeight = Height;
                propExchange.ExchangeInt("WindowLeft", ref formLeft, formLeft);
                propExchange.ExchangeInt("WindowTop", ref formTop, formTop);
                propExchange.ExchangeInt("WindowWidth", ref formWidth, formWidth);
                propExchange.ExchangeInt("WindowHeight", ref formHeight, formHeight);
                // A stored 0 is treated as "not set". For example, a stored left of 0 keeps the
                // centred left of 320 computed in the constructor.
                if (formLeft != 0)
                    Left = formLeft;
                if (formTop != 0)
                    Top = formTop;
                if (formWidth != 0)
                    Width = formWidth;
                if (formHeight != 0)
                    Height = formHeight;

                // The stored integer is cast straight back to FormWindowState, and the current
                // state is the default.
                int windowState = (int)WindowState;
                propExchange.ExchangeInt("WindowState", ref windowState, windowState);
                WindowState = (FormWindowState)windowState;
            }

            // don't split these settings between application/specified view-
            // user probably wants any changes made to apply across all views
            vaultMenu_View_ShowDeletedItemsToolStripMenuItem.Checked = _showDeletedItems;
            // These checks are set whether or not a stored view was found, so they always match
            // the fields.
            vaultMenu_View_ShowInaccessibleItemsToolStripMenuItem.Checked = _showInaccessibleItems;
            vaultMenu_View_AddressBar.Checked = _showAddressBar;

            // Each pane loads its own settings under the same view name.
            _directoryPane.LoadView(viewName);
            _filePane.LoadView(viewName);
            _historyPane.LoadView(viewName);

            // Writes back the titles captured before the layout was applied.
            for (int i = PaneID.FIRST; i <= PaneID.LAST; i++)
            {
                dockingPane.FindPane(i).Title = paneTitles[i];
            }

            // Recalculates so the bar visibility changes above take effect in the docking layout.
            dockingPane.RecalcLayout();
        }

        /// <summary>
        /// Mirror of LoadView and writes the same keys. -1 is the default argument given to each
        /// ExchangeInt in save mode.
        /// </summary>
        public void SaveView(string viewName)
        {
            DockingPaneGlobalSettings settings = new DockingPaneGlobalSettingsClass();
            PropExchange propExchange = settings.CreatePropExchange();
            // false puts the exchange in write mode.
            propExchange.CreateAsXML(false, ViewSectionName);
            DockingPaneLayout layout = dockingPane.CreateLayout();
            dockingPane.GetLayout(layout);
            layout.DoPropExchange(propExchange);
            int showAddressBar = _showAddressBar ? 1 : 0;
            propExchange.ExchangeInt("AddressBar", ref showAddressBar, -1);
            // 1 means the strip sits in the top panel and 0 means anywhere else, which LoadView
            // reads back as the bottom panel.
            int addressBarPosition = (addressStrip.Parent == toolStripContainer1.TopToolStripPanel) ? 1 : 0;
            propExchange.ExchangeInt("AddressBarPosition", ref addressBarPosition, -1);
            int showStatusBar = _showStatusBar ? 1 : 0;
            propExchange.ExchangeInt("StatusBar", ref showStatusBar, -1);
            int showDeletedItems = _showDeletedItems ? 1 : 0;
            propExchange.ExchangeInt("ShowDeletedItems", ref showDeletedItems, -1);
            int showInaccessibleItems = _showInaccessibleItems ? 1 : 0;
            propExchange.ExchangeInt("ShowInaccessibleItems", ref showInaccessibleItems, -1);
            int windowState = (int)WindowState;
            propExchange.ExchangeInt("WindowState", ref windowState, -1);

            int formLeft = Left;
            int formTop = Top;
            int formWidth = Width;
            int formHeight = Height;
            // For a maximized or minimized window, RestoreBounds is saved instead, so reloading
            // restores the normal-size rectangle and then reapplies the stored state.
            if (WindowState != FormWindowState.Normal)
            {
                formLeft = RestoreBounds.Left;
                formTop = RestoreBounds.Top;
                formWidth = RestoreBounds.Width;
                formHeight = RestoreBounds.Height;
            }
            propExchange.ExchangeInt("WindowLeft", ref formLeft, -1);
            propExchange.ExchangeInt("WindowTop", ref formTop, -1);
            propExchange.ExchangeInt("WindowWidth", ref formWidth, -1);
            propExchange.ExchangeInt("WindowHeight", ref formHeight, -1);

            // The form's section is written first, then each pane saves its own settings under the
            // same view name.
            ViewSettings.SaveViewProperties(viewName, ViewSectionName, propExchange);

            _directoryPane.SaveView(viewName);
            _filePane.SaveView(viewName);
            _historyPane.SaveView(viewName);
        }
        #endregion

        #region Form Events
        /// <summary>
        /// Order matters here. The panes are created before SaveView("{default}") so the default
        /// view captures this initial layout. LoadView("{current}") then applies the last session's
        /// layout. Only after that does the connect task start.
        /// </summary>
        private void VaultManagerForm_Load(object sender, EventArgs e)
        {
            Icon = Properties.Resources.Librarian;

            //Docking Pane configuration
            dockingPane.Options.AlphaDockingContext = true;
            dockingPane.Options.ShowDockingContextStickers = true;
            dockingPane.Options.ShowCaptionMaximizeButton = true;
            dockingPane.Options.ThemedFloatingFrames = true;

            // Pane look and keyboard navigation are set before any pane is created.
            dockingPane.Options.LunaColors = false;
            dockingPane.Options.FloatingFrameCaption = "Panes";
            dockingPane.EnableKeyboardNavigate(DockingPaneKeyboardNavigate.xtpPaneKeyboardUseAll);

            dockingPane.VisualTheme = VisualTheme.ThemeOffice2007;

            // hide center pane caption
            dockingPane.Options.HideClient = true;

            //Set the pane widths
            int dockingPaneFolderWidth = Width / 3;
            // Integer split of the form width: a 1280-wide form gives folders 426 and files 854.
            int dockingPaneFilesWidth = Width - dockingPaneFolderWidth;

            // set up dock pane icons
            dockingPane.Icons.AddBitmap(Properties.Resources.Folders.GetHbitmap().ToInt32(), PaneID.Folders, XTPImageState.xtpImageNormal, true);
            // Icons are registered under the pane ids, so each pane's IconId can simply be its
            // PaneID.
            dockingPane.Icons.AddBitmap(Properties.Resources.Files.GetHbitmap().ToInt32(), PaneID.Files, XTPImageState.xtpImageNormal, true);
            dockingPane.Icons.AddBitmap(Properties.Resources.FileHistory.GetHbitmap().ToInt32(), PaneID.FileHistory, XTPImageState.xtpImageNormal, true);

            //Create the panes
            Pane folderDockPane = dockingPane.CreatePane(PaneID.Folders, dockingPaneFolderWidth, 150, DockingDirection.DockLeftOf, null);
            // Folders docks left; files docks to its right; history docks below the files pane,
            // because fileDockPane is passed as its neighbour.
            folderDockPane.Title = Properties.Resources.folderPaneTitle;
            folderDockPane.IconId = PaneID.Folders;

            // The files pane's width is dockingPaneFilesWidth, the remainder of the form width
            // after the folders pane.
            Pane fileDockPane = dockingPane.CreatePane(PaneID.Files, dockingPaneFilesWidth, 150, DockingDirection.DockRightOf, null);
            fileDockPane.Title = Properties.Resources.filePaneTitle;
            fileDockPane.IconId = PaneID.Files;

            // History shares the files pane's width, with 150 as the other size argument, like the
            // other panes.
            Pane historyDockPane = dockingPane.CreatePane(PaneID.FileHistory, dockingPaneFilesWidth, 150, DockingDirection.DockBottomOf, fileDockPane);
            historyDockPane.Title = Properties.Resources.historyPaneTitle;
            historyDockPane.IconId = PaneID.FileHistory;

            // save the current view as the default
            SaveView("{default}");

            // load the last used view
            LoadView("{current}");

            // The status-bar item is removed from the View menu, so the strip's visibility then
            // comes only from the stored "StatusBar" value.
            vaultMenu_View.DropDownItems.Remove(vaultMenu_View_StatusBar);
            ResizeAddressComboBox();
            // The root string is the first autocomplete entry, and addressComboBox_TextUpdate
            // keeps it when it rebuilds the list.
            addressComboBox.AutoCompleteCustomSource.Add(Constants.VaultRootString);

            // Connecting runs in the background with a progress caption and message; the outcome
            // is handled in connectTask_TaskCompleted.
            LibrarianBackgroundTask connectTask = new LibrarianBackgroundTask(this);
            connectTask.ProgressCaption = Properties.Resources.connectionInProgress;
            connectTask.ProgressMessage = Properties.Resources.connectingToSystemDatabase;
            connectTask.RunTask += connectTask_RunTask;
            connectTask.TaskCompleted += connectTask_TaskCompleted;
            connectTask.TaskCompleted += ReleaseRepositorySecurityObject;
            // Opened before the task starts; ReleaseRepositorySecurityObject ends it when the task
            // completes.
            VaultSecurityContext.Instance.BeginTransaction();
            connectTask.Start(new object[0]);
        }

        //We want to force-focus on the VaultManager after it has shown
        //and has focus.
        protected override void OnShown(EventArgs e)
        {
            // Activate is called after the base Shown handling, once the window is actually
            // visible.
            base.OnShown(e);
            Activate();
        }

        /// <summary>
        /// Background thread. Exceptions from Vault.Connect are not caught here and reach
        /// connectTask_TaskCompleted as its exception argument. Failures while opening the database
        /// or validating the schema are swallowed and leave WorkflowSchemaValid false.
        /// </summary>
        private void connectTask_RunTask(object sender, object[] args)
        {
            Vault.Connect();

            // Reset first, so a failed check on this connection does not keep a valid result from
            // an earlier one.
            WorkflowSchemaValid = false;
            try
            {
                using (DbConnection connection = GetConnection(Vault.GetConnectionString()))
                {
                    if (connection != null)
                    {
                        try
                        {
                            connection.Open();
                            // The connection is disposed by the using block whether or not
                            // validation throws.
                            WorkflowSchemaValid = LibrarianSchema.ValidateLibrarianWorkflowSchema(connection, 200);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the provider from a "provider" key in the connection string, falling back to
        /// System.Data.SqlClient. For example, "provider=X;..." asks DbProviderFactories for X. An
        /// unregistered provider makes GetFactory throw, and connectTask_RunTask's outer catch
        /// swallows that.
        /// </summary>
        private DbConnection GetConnection(string connStr)
        {
            string providerName = "System.Data.SqlClient";
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();
            connectionStringBuilder.ConnectionString = connStr;
            // DbConnectionStringBuilder matches keys case-insensitively, so "Provider" is found as
            // well.
            if (connectionStringBuilder.ContainsKey("provider"))
            {
                providerName = connectionStringBuilder["provider"].ToString();
            }

            if (providerName != null)
            {
                // The full string, including any provider key, is assigned to the new connection.
                DbConnection conn = DbProviderFactories.GetFactory(providerName).CreateConnection();
                conn.ConnectionString = connStr;
                return conn;
            }
            return null;
        }


        /// <summary>
        /// The root node is created even when connecting failed, so the tree is never empty. Only
        /// the refresh and root selection depend on success.
        /// </summary>
        private void connectTask_TaskCompleted(object sender, object[] args, Exception ex)
        {
            // Created before RefreshView, because both UpdateView and SelectRootNode below act on
            // the root node.
            DirectoryPane.CreateRootNode();

            //Skip the refresh if the connection is not successful
            if (ex == null)
            {
                RefreshView(false);
                DirectoryPane.SelectRootNode();
            }

            // Runs after both success and failure, so polling starts whenever the polling setting
            // is enabled.
            LoadRefreshTimerSettings();
        }

        /// <summary>
        /// The layout is saved as "{current}", which the next VaultManagerForm_Load reads back, and
        /// then temporary open files are removed.
        /// </summary>
        private void VaultManagerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveView("{current}");
            Utility.CleanUpTempOpenFiles();
        }

        /// <summary>
        /// The docking control asks for a window for each pane id, and the matching UserControl's
        /// handle is passed as an int. Reading Handle creates the control's window if it does not
        /// exist yet. Unknown ids get no content.
        /// </summary>
        private void dockingPane_AttachPaneEvent(object sender, _DDockingPaneEvents_AttachPaneEvent e)
        {
            UserControl paneControl = null;
            switch (e.item.Id)
            {
                case PaneID.Folders:
                    paneControl = DirectoryPane;
                    break;
                case PaneID.Files:
                    paneControl = FilesPane;
                    break;
                case PaneID.FileHistory:
                    paneControl = HistoryPane;
                    break;
            }
            if (paneControl != null)
            {
                paneControl.Dock = DockStyle.Fill;
                // The handle is narrowed to 32 bits because the control's Handle property is an
                // int.
                e.item.Handle = paneControl.Handle.ToInt32();
            }
        }
        #endregion

        #region View Menu
        /// <summary>
        /// Flips the pane's Closed state. The menu item's check has already flipped because of
        /// CheckOnClick, and vaultMenu_View_DropDownOpening resyncs it from the pane each time the
        /// menu opens.
        /// </summary>
        void TogglePane(int id)
        {
            Pane pane = GetDockingPane(id);
            if (pane != null)
                pane.Closed = !pane.Closed;
        }

        Pane GetDockingPane(int id)
        {
            return dockingPane.FindPane(id);
        }

        private void vaultMenu_View_FoldersPane_Click(object sender, EventArgs e)
        {
            TogglePane(PaneID.Folders);
        }

        private void vaultMenu_View_FilesPane_Click(object sender, EventArgs e)
        {
            TogglePane(PaneID.Files);
        }

        private void vaultMenu_View_FileHistoryPane_Click(object sender, EventArgs e)
        {
            TogglePane(PaneID.FileHistory);
        }

        /// <summary>
        /// The combo width is recalculated and the docking layout redone, because showing or hiding
        /// the strip changes the space available.
        /// </summary>
        private void vaultMenu_View_AddressBar_Click(object sender, EventArgs e)
        {
            _showAddressBar = vaultMenu_View_AddressBar.Checked;
            addressStrip.Visible = _showAddressBar;
            ResizeAddressComboBox();
            dockingPane.RecalcLayout();
        }

        /// <summary>
        /// Copies the menu check to the flag and the strip, then recalculates the docking layout to
        /// fit.
        /// </summary>
        private void statusBarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showStatusBar = vaultMenu_View_StatusBar.Checked;
            statusStrip.Visible = _showStatusBar;
            dockingPane.RecalcLayout();
        }

        /// <summary>
        /// "{default}" is the layout saved in VaultManagerForm_Load before the stored view was
        /// applied. The refresh follows because loading can change the deleted and inaccessible
        /// filters.
        /// </summary>
        private void viewMenu_RestoreDefaultView_Click(object sender, EventArgs e)
        {
            LoadView("{default}");
            RefreshView(false);
        }

        /// <summary>
        /// The new flag comes from the clicked item's own check state, which CheckOnClick has
        /// already toggled.
        /// </summary>
        private void vaultMenu_View_ShowDeletedItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            ShowDeletedItems = mi.Checked;
            RefreshView(false);
        }

        private void vaultMenu_View_ShowInaccessibleItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            ShowInaccessibleItems = mi.Checked;
            RefreshView(false);
        }

        /// <summary>
        /// Throttles the Refresh command. Because UpdateView also sets lastRefreshTime, a click
        /// within one second of any view update, including a poll, is ignored.
        /// </summary>
        private void vaultMenu_View_Refresh_Click(object sender, EventArgs e)
        {
            DateTime now = DateTime.UtcNow;
            // Example: a refresh at 10.0 s ignores clicks at 10.4 s and 10.9 s and accepts one at
            // 11.2 s.
            if (now - lastRefreshTime > TimeSpan.FromSeconds(1))
            {
                //Refresh the whole UI
                RefreshView(true);
                // The time of the accepted click is recorded, not the time the refresh finishes.
                lastRefreshTime = now;
            }
        }
        #endregion

        #region Tools Menu
        /// <summary>
        /// The Tools items each launch a separate installed application; whether each one is
        /// enabled is decided when the menu opens.
        /// </summary>
        private void barTenderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchBarTender();
        }

        private void integrationBuilderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchBarTenderIntegrationBuilder();
        }

        private void printerMaestroToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchPrinterMaestro();
        }

        private void reprintConsoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchReprintConsole();
        }

        private void historyExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchHistoryExplorer();
        }

        private void licenseServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchLicenseServer();
        }

        private void batchMakerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchBatchMaker();
        }

        private void printStationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchPrintStation();
        }

        private void administrationConsoleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchAdministrationConsole();
        }

        /// <summary>
        /// Dialog result is checked only after the modal call returns. On OK the view is fully
        /// redrawn and polling is reconfigured from the dialog's values.
        /// </summary>
        private void generalOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ViewSettingsForm form = new ViewSettingsForm();
            form.ShowDialog(this);
            if (form.DialogResult == DialogResult.OK)
            {
                RefreshView(true);

                // Seconds to milliseconds, as in LoadRefreshTimerSettings.
                _dataManager.RefreshInterval = form.DataPollingInterval * 1000;
                if (form.DataPollingEnabled)
                {
                    _dataManager.Start();
                }
                else
                {
                    _dataManager.Stop();
                }
            }
        }

        /// <summary>
        /// Licensing info is reread each time the menu opens, then each item is set up from its
        /// executable name, and finally the separators are tidied for whatever items remain.
        /// </summary>
        private void vaultMenu_View_Tools_DropDownOpening(object sender, EventArgs e)
        {
            BarTenderLicensingRegistryInfo.Refresh();

            UiHelper.InitializeToolsMenuItem(barTenderToolStripMenuItem, "BarTend.exe");
            UiHelper.InitializeToolsMenuItem(integrationBuilderToolStripMenuItem, "IntegrationBuilder.exe");
            UiHelper.InitializeToolsMenuItem(printerMaestroToolStripMenuItem, "Maestro.exe");
            UiHelper.InitializeToolsMenuItem(reprintConsoleToolStripMenuItem, "ReprintConsole.exe");
            UiHelper.InitializeToolsMenuItem(administrationConsoleToolStripMenuItem, "AdminConsole.exe");

            UiHelper.InitializeToolsMenuItem(batchMakerToolStripMenuItem, "BatchMaker.exe");
            UiHelper.InitializeToolsMenuItem(historyExplorerToolStripMenuItem, "HistoryExplorer.exe");
            UiHelper.InitializeToolsMenuItem(licenseServerToolStripMenuItem, "SLS.exe");
            UiHelper.InitializeToolsMenuItem(printStationToolStripMenuItem, "PrintStation.exe");

            UpdateSeparatorVisibility(vaultMenu_View_Tools.DropDownItems);

            // Options is only ever disabled here and never re-enabled by this handler.
            if (IsExpiredTrial)
                generalOptionsToolStripMenuItem.Enabled = false;
        }
        #endregion

        #region Help Menu
        /// <summary>
        /// The two support tools appear only when their executables are installed.
        /// </summary>
        private void vaultMenu_Help_DropDownOpening(object sender, EventArgs e)
        {
            systemInformationToolStripMenuItem.Visible = SeagullAppManager.IsInstalled("SysInfo.exe");
            sendInformationToSupportToolStripMenuItem.Visible = SeagullAppManager.IsInstalled("SupportCollector.exe");
        }
        #endregion

        #region Administration Menu
        /// <summary>
        /// The permission check shows its own denial dialog, and VaultActions.CanConnect gates the
        /// dialog. The settings are saved only on OK.
        /// </summary>
        private void vaultMenu_Administer_SystemSetup_Click(object sender, EventArgs e)
        {
            using (ScopedSecurityContext securityContext = new ScopedSecurityContext())
            {
                if (!HasPermission(SecurityPermission.SystemAdministrationRights))
                    return;
                if (!VaultActions.CanConnect())
                    return;

                SystemSetupForm form = new SystemSetupForm();
                // The dialog is seeded with the current vault settings so Cancel leaves them
                // unchanged.
                form.ConfirmOnCheckOut = VaultManagerSettings.VaultSettings.ConfirmOnCheckOut;
                form.RequireCommentOnCheckIn = VaultManagerSettings.VaultSettings.RequireCommentOnCheckIn;
                form.PromptForCheckIn = VaultManagerSettings.VaultSettings.PromptForCheckIn;
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    VaultManagerSettings.VaultSettings.ConfirmOnCheckOut = form.ConfirmOnCheckOut;
                    VaultManagerSettings.VaultSettings.RequireCommentOnCheckIn = form.RequireCommentOnCheckIn;
                    VaultManagerSettings.VaultSettings.PromptForCheckIn = form.PromptForCheckIn;
                    VaultManagerSettings.VaultSettings.Save();
                }
            }
        }

        private void vaultMenu_Administer_WorkflowSetup_Click(object sender, EventArgs e)
        {
            ShowWorkflowSetup();
        }

        /// <summary>
        /// Public so other code can open workflow setup with the same permission and connection
        /// checks.
        /// </summary>
        public void ShowWorkflowSetup()
        {
            using (ScopedSecurityContext securityContext = new ScopedSecurityContext())
            {
                if (!HasPermission(SecurityPermission.SystemAdministrationRights))
                    return;
                if (!VaultActions.CanConnect())
                    return;

                WorkflowSetupForm form = new WorkflowSetupForm();
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Dynamic permissions are reloaded before the view refresh, so the refresh
                    // sees any permission changes made in the dialog.
                    SecurityManager.RefreshDynamicPermissions(true); //Force a refresh
                    RefreshView(false);
                }
            }
        }
        #endregion

        #region Menu Separators
        /// <summary>
        /// Hides leading, doubled and trailing separators. For example, [A, sep, B(hidden), sep, C]
        /// shows as A, separator, C, and [A, sep, B(hidden)] ends with the separator hidden. It
        /// recurses into submenus of available items.
        /// </summary>
        private static void UpdateSeparatorVisibility(ToolStripItemCollection items)
        {
            bool prevVisible = true;
            ToolStripItem lastSep = null;
            foreach (ToolStripItem tsi in items)
            {
                if (tsi is ToolStripSeparator)
                {
                    // prevVisible starts true, so a separator is shown only when the last
                    // available item before it was not a separator.
                    tsi.Available = !prevVisible;
                    if (tsi.Available)
                        lastSep = tsi;
                    prevVisible = true;
                }
                else if (tsi.Available)
                {
                    prevVisible = false;

                    // check for sub menu
                    if ((tsi is ToolStripMenuItem) && (((ToolStripMenuItem)tsi).DropDownItems.Count > 0))
                        UpdateSeparatorVisibility(((ToolStripMenuItem)tsi).DropDownItems);
                }
            }

            // After the loop, prevVisible is still true when no available item followed the last
            // shown separator, so that separator is hidden.
            if (lastSep != null)
                lastSep.Visible = !prevVisible;
        }
        #endregion

        #region File Menu
        /// <summary>
        /// The File menu is rebuilt on each opening from the focused pane. Focus in either the
        /// files or the history pane uses the files pane's items.
        /// </summary>
        private void vaultMenu_File_DropDownOpening(object sender, EventArgs e)
        {
            // Clear also removes the separator and Exit, so both are added back at the end.
            vaultMenu_File.DropDownItems.Clear();
            if (FilesPane.ContainsFocus || HistoryPane.ContainsFocus)
                FilesPane.AddMenuItems(vaultMenu_File);
            else
                DirectoryPane.AddMenuItems(vaultMenu_File);
            vaultMenu_File.DropDownItems.Add(toolStripMenuItem2);
            vaultMenu_File.DropDownItems.Add(vaultMenu_File_Exit);
        }

        private void vaultMenu_File_Exit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Picks the user name field by the display-style setting.
        /// </summary>
        internal static string GetUserNameFormat(VaultItem item)
        {
            string userName = string.Empty;
            switch (VaultManagerSettings.GeneralSettings.UserNameStyle)
            {
                case GeneralSettings.DisplayStyle.DomainUsername:
                    userName = item.DomainUserName;
                    break;
                case GeneralSettings.DisplayStyle.Username:
                    userName = item.UserName;
                    break;
                case GeneralSettings.DisplayStyle.RealName:
                    userName = item.UserDisplayName;
                    break;
                case GeneralSettings.DisplayStyle.UserPrincipalName:
                    userName = item.UserPrincipalName;
                    break;
            }

            // Falls back to the domain user name when the chosen field is empty or the style is
            // not one of the four handled.
            if (String.IsNullOrEmpty(userName))
                userName = item.DomainUserName;

            return userName;
        }

        /// <summary>
        /// A null entry in a template marks a property to request. Directories request four
        /// properties; files and transactions request every property except SerialNo and TransName.
        /// </summary>
        private void SetRequestedProperties()
        {
            VaultItem directoryTemplate = new VaultItem();
            directoryTemplate[VaultItem.Property.Path] = null;
            directoryTemplate[VaultItem.Property.Login] = null;
            directoryTemplate[VaultItem.Property.OtherFlags] = null;
            directoryTemplate[VaultItem.Property.WorkflowState] = null; 
            DataManager.SetRequestedProperties(ItemType.Directory, directoryTemplate);

            // One template object is shared by both the File and Transaction item types.
            VaultItem itemTemplate = new VaultItem();
            foreach (VaultItem.Property property in Enum.GetValues(typeof(VaultItem.Property)))
            {
                switch (property)
                {
                    case VaultItem.Property.SerialNo:
                    case VaultItem.Property.TransName:
                        break;
                    default:
                        itemTemplate[property] = null;
                        break;
                }
            }
            // The same data manager instance is reached through both _dataManager and the
            // DataManager property.
            _dataManager.SetRequestedProperties(ItemType.File, itemTemplate);
            _dataManager.SetRequestedProperties(ItemType.Transaction, itemTemplate);
                
        }

        /// <summary>
        /// An expired trial disables all three admin items. Otherwise purge follows the permission
        /// check below and workflow setup follows schema validity.
        /// </summary>
        private void vaultMenu_Administer_DropDownOpening(object sender, EventArgs e)
        {
            if (IsExpiredTrial)
            {
                vaultMenu_Administer_SystemSetup.Enabled = false;
                vaultMenu_Administer_WorkflowSetup.Enabled = false;
                vaultMenu_Administer_PurgeDeletedItems.Enabled = false;
            }
            else
            {
                VaultSecurityExtraDetails extraDetails;
                using (ScopedSecurityContext securityContext = new ScopedSecurityContext(
                    ScopedSecurityContext.UISuppression.Enable))
                {
                    extraDetails = new VaultSecurityExtraDetails();
                    // The extended check fills extraDetails with no prompts shown. Merging the
                    // allowed list into the potential list enables purge when the permission is
                    // either held or potentially available.
                    VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.SystemAdministrationRights, null, null, extraDetails, true);
                    extraDetails.potential.AddRange(extraDetails.allowed);
                    vaultMenu_Administer_PurgeDeletedItems.Enabled = extraDetails.potential.Contains(SecurityPermission.SystemAdministrationRights);
                }
                // Workflow setup depends only on the connect-time schema check here; its click
                // handler checks permissions separately.
                vaultMenu_Administer_WorkflowSetup.Enabled = WorkflowSchemaValid;
            }
        }

        #endregion

        #region Help
        /// <summary>
        /// The help event carries the mouse position, but VaultManagerForm_HelpRequested shows the
        /// same overview topic regardless of it.
        /// </summary>
        private void vaultMenu_Help_Context_Click(object sender, EventArgs e)
        {
            OnHelpRequested(new HelpEventArgs(MousePosition));
        }
        
        private void VaultManagerForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Seagull.Librarian.Core.HelpUtility.ShowTopic(Instance, "LibrarianOverview.html");
            hlpevent.Handled = true;
        }
        /// <summary>
        /// Shows a wait cursor while data is collected and the dialog is open. The finally block
        /// puts the arrow back even if collecting data throws.
        /// </summary>
        private void vaultMenu_Help_About_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                AboutDialog aboutDialog = new AboutDialog();
                aboutDialog.Title = Identity.Product.Name;
                aboutDialog.CollectData();
                aboutDialog.ShowDialog(this);
            }
            finally
            {
                // The arrow is set explicitly rather than restoring whatever cursor was shown
                // before.
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The remaining Help items each delegate to a help or launcher utility.
        /// </summary>
        private void technicalSupportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowTechSupport(this);
        }

        private void systemInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchSystemInfo();
        }

        private void sendInformationToSupportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SeagullAppManager.LaunchSupportCollector();
        }

        private void registerOnTheWebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowRegisterOnTheWeb();
        }

        private void seagullOnTheWebToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowSeagullOnTheWeb();
        }

        #endregion

        #region View Menu
        /// <summary>
        /// The pane checks are reloaded from the docking control each time the menu opens, so
        /// closing a pane from its own caption is reflected too.
        /// </summary>
        private void vaultMenu_View_DropDownOpening(object sender, EventArgs e)
        {
            vaultMenu_View_FoldersPane.Checked = !GetDockingPane(PaneID.Folders).Closed;
            vaultMenu_View_FilesPane.Checked = !GetDockingPane(PaneID.Files).Closed;
            vaultMenu_View_FileHistoryPane.Checked = !GetDockingPane(PaneID.FileHistory).Closed;
        }
        #endregion

        #region Enforce Populated Methods

        /// <summary>
        /// Method to refresh the view if the vault has not been populated.
        /// </summary>
        /// <returns>True if the vault is populated (before or after refresh), false otherwise.</returns>
        public bool EnforcePopulated()
        {
            // RefreshView only starts a background task, so the value returned is _populated at
            // the moment of return; it becomes true when that task's UpdateView runs.
            if (!_populated)
                RefreshView(false);
            return _populated;
        }
        #endregion

        /// <summary>
        /// Checks potential permission, asks for confirmation, then purges on a background task and
        /// refreshes on success.
        /// </summary>
        private void purgeDeletedFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ScopedSecurityContext securityContext = new ScopedSecurityContext())
            {
                //Check if the logged in user has potential for the required permission:
                //Critical permission for purging items. 
                List<SecurityPermission> requiredPermissions = new List<SecurityPermission>(new SecurityPermission[] { SecurityPermission.SystemAdministrationRights });
                // The permission is passed as a required list with no path and no other
                // permissions, and a denial returns without starting anything.
                if (!VaultSecurityContext.Instance.HasPermissions(null, 0, 0, null, requiredPermissions))
                    return;

                // Confirmation text and button label come from resources; anything other than OK
                // cancels.
                CustomMessageForm form = new CustomMessageForm();
                form.Message = Properties.Resources.purgeDeletedWarning;
                form.AcceptButtonText = Properties.Resources.buttonPurge;
                if (form.ShowDialog() != DialogResult.OK)
                    return;

                // This task uses the same transaction bracketing as the refresh tasks.
                LibrarianBackgroundTask purgeTask = new LibrarianBackgroundTask(this);
                purgeTask.ProgressMessage = Properties.Resources.purgeProgressMessage;
                purgeTask.RunTask += purgeTask_RunTask;
                purgeTask.TaskCompleted += purgeTask_TaskCompleted;
                purgeTask.TaskCompleted += ReleaseRepositorySecurityObject;
                VaultSecurityContext.Instance.BeginTransaction();
                purgeTask.Start(new object[0]);
            }
            }

        /// <summary>
        /// Background thread; exceptions reach purgeTask_TaskCompleted.
        /// </summary>
        private void purgeTask_RunTask(object sender, object[] args)
        {
            Vault.PurgeDeleted();
        }

        /// <summary>
        /// The view is refreshed only after a successful purge.
        /// </summary>
        private void purgeTask_TaskCompleted(object sender, object[] args, Exception ex)
        {
            if (ex != null)
                return;

            RefreshView(false);
        }

        /// <summary>
        /// Reads the selected directory and the copied tree node, if any. Any exception makes the
        /// paste location invalid.
        /// </summary>
        private bool CopyPasteIsValidFolderLocation()
        {
            try
            {
                String selectedDirectory = Instance.DirectoryPane.SelectedDirectory;
                TreeNode copySelectionTree = CopyPasteTracker.Object as TreeNode;
                return CopyPasteIsValidFolderLocation(copySelectionTree, selectedDirectory);
            }
            catch
            {
            }
            return false;
            
        }

        /// <summary>
        /// Refuses a paste that would put a folder inside itself or inside one of its own
        /// subfolders. The prefix test ignores case and compares whole folder names. Example with
        /// root R: the copied node is named R/A with text A. Pasting into R/A gives R/A/A, which is
        /// under R/A, so it is refused. Pasting into R/B or R/AB gives R/B/A or R/AB/A, which is
        /// allowed.
        /// </summary>
        public static bool CopyPasteIsValidFolderLocation(TreeNode copySelectionTree, String selectedDirectory)
        {
            // A null node means no folder is on the copy tracker, so there is nothing that could
            // be nested in itself. An exception, for example from a null selectedDirectory,
            // returns false.
            try
            {
                if (copySelectionTree == null)
                    return true;
                string destinationPath = selectedDirectory;
                string CopySourcePath = copySelectionTree.Name;

                // A selected directory without a trailing slash gets one before the copied
                // folder's name is appended.
                if (!destinationPath.EndsWith("/"))
                    destinationPath += "/";
                destinationPath += copySelectionTree.Text;

                // Both sides get a trailing slash, so R/AB/A is not mistaken for a path under R/A.
                return !(destinationPath + "/").StartsWith(CopySourcePath + "/", StringComparison.InvariantCultureIgnoreCase);
                }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Enables commands by which area has focus: files pane, history pane, address strip, and
        /// otherwise the directory tree. An expired trial disables copy, cut and paste but leaves
        /// Select All as it was.
        /// </summary>
        private void vaultMenu_Edit_DropDownOpening(object sender, EventArgs e)
        {
            if (IsExpiredTrial)
            {
                editMenu_Copy.Enabled = false;
                editMenu_Cut.Enabled = false;
                editMenu_Paste.Enabled = false;
            }
            else if (FilesPane.ContainsFocus)
            {
                System.Collections.Generic.List<VaultItem> selection = FilesPane.CurrentSelection;
                if (selection == null || selection.Count == 0)
                {
                    editMenu_Copy.Enabled = false;
                    editMenu_Cut.Enabled = false;
                }
                else if (selection.Count == 1)
                {
                    VaultItem selectedItem = selection[0];
                    // A single deleted file cannot be copied or cut, while a selection of several
                    // files enables both without checking each one.
                    editMenu_Copy.Enabled = !selectedItem.IsDeleted;
                    editMenu_Cut.Enabled = !selectedItem.IsDeleted;
                }
                else
                {
                    // i.e. more than 1 selected item
                    editMenu_Copy.Enabled = true;
                    editMenu_Cut.Enabled = true;
                }
                // Paste needs both a valid folder target and something on the tracker that can be
                // pasted.
                editMenu_Paste.Enabled = CopyPasteIsValidFolderLocation() && CopyPasteTracker.CanPaste;
                editMenu_SelectAll.Enabled = true;
            }
            else if (HistoryPane.ContainsFocus)
            {
                editMenu_Copy.Enabled = false;
                editMenu_Cut.Enabled = false;
                editMenu_Paste.Enabled = false;
                editMenu_SelectAll.Enabled = false;
            }
            else if (addressStrip.ContainsFocus)
            {
                // Copy and cut need a text selection in the combo, while paste and select-all are
                // always offered there.
                editMenu_Copy.Enabled = addressComboBox.SelectionLength > 0;
                editMenu_Cut.Enabled = addressComboBox.SelectionLength > 0;
                editMenu_Paste.Enabled = true;
                editMenu_SelectAll.Enabled = true;
            }
            else
            {
                TreeNode selection = DirectoryPane.CurrentSelected;
                if (selection != null)
                {
                    // A folder with a pending delete is recognised by its tree icon. The root,
                    // which has no parent, cannot be copied or cut.
                    bool hasPendingDelete = selection.ImageIndex == DirectoryPane.ImageIcon.DirectoryDeleted;
                    editMenu_Copy.Enabled = !hasPendingDelete && (selection.Parent != null);
                    editMenu_Cut.Enabled = !hasPendingDelete && (selection.Parent != null);
                }
                else
                {
                    editMenu_Copy.Enabled = false;
                    editMenu_Cut.Enabled = false;
                }
                editMenu_Paste.Enabled = CopyPasteIsValidFolderLocation() && CopyPasteTracker.CanPaste;
                editMenu_SelectAll.Enabled = false;
            }

        }

        /// <summary>
        /// Each Edit command goes to the focused pane. The address strip is handled here on the
        /// combo's text.
        /// </summary>
        private void editMenu_Cut_Click(object sender, EventArgs e)
        {
            if (FilesPane.ContainsFocus)
            {
                FilesPane.editMenu_Cut_Click(sender, e);
            }
            else if (DirectoryPane.ContainsFocus)
            {
                DirectoryPane.editMenu_Cut_Click(sender, e);
            }
            else if (addressStrip.ContainsFocus)
            {
                // The selected text is copied first, then removed from the combo's text.
                Clipboard.SetText(addressComboBox.SelectedText);
                addressComboBox.Text = addressComboBox.Text.Remove(addressComboBox.SelectionStart, addressComboBox.SelectionLength);
            }
        }

        private void editMenu_Copy_Click(object sender, EventArgs e)
        {
            if (FilesPane.ContainsFocus)
            {
                FilesPane.editMenu_Copy_Click(sender, e);
            }
            else if (DirectoryPane.ContainsFocus)
            {
                DirectoryPane.editMenu_Copy_Click(sender, e);
            }
            else if (addressStrip.ContainsFocus)
            {
                Clipboard.SetText(addressComboBox.SelectedText);
            }
        }

        /// <summary>
        /// In the address bar the clipboard text replaces the selection. Example: "abcd" with "bc"
        /// selected and "XY" pasted becomes "aXYd" with the caret at 3.
        /// </summary>
        private void editMenu_Paste_Click(object sender, EventArgs e)
        {
            if (FilesPane.ContainsFocus)
            {
                FilesPane.editMenu_Paste_Click(sender, e);
            }
            else if (DirectoryPane.ContainsFocus)
            {
                DirectoryPane.editMenu_Paste_Click(sender, e);
            }
            else if (addressStrip.ContainsFocus)
            {
                string clipboardText = Clipboard.GetText();
                if (!string.IsNullOrEmpty(clipboardText))
                {
                    // The start is saved before the text is changed, because assigning Text can
                    // move the selection.
                    int currentPosition = addressComboBox.SelectionStart;
                    addressComboBox.Text = addressComboBox.Text.Remove(addressComboBox.SelectionStart, addressComboBox.SelectionLength);
                    addressComboBox.Text = addressComboBox.Text.Insert(currentPosition, clipboardText);
                    addressComboBox.SelectionStart = currentPosition + clipboardText.Length;
                }
            }
        }

        /// <summary>
        /// Select All works only in the files pane and the address bar; the directory tree is not
        /// handled.
        /// </summary>
        private void editMenu_SelectAll_Click(object sender, EventArgs e)
        {
            if (FilesPane.ContainsFocus)
            {
                FilesPane.editMenu_SelectAll_Click(sender, e);
            }
            else if (addressStrip.ContainsFocus)
            {
                addressComboBox.Select(0, addressComboBox.Text.Length);
            }
        }

        private void VaultManagerForm_Resize(object sender, EventArgs e)
        {
            ResizeAddressComboBox();
        }

        /// <summary>
        /// The combo fills the strip's parent panel minus 15 pixels. Nothing is resized while the
        /// address bar is hidden.
        /// </summary>
        private void ResizeAddressComboBox()
        {
            if (_showAddressBar)
            {
                // Example: a panel 1264 pixels wide gives a combo 1249 pixels wide.
                addressComboBox.Width = addressStrip.Parent.ClientSize.Width - 15;
            }
        }

        /// <summary>
        /// Enter navigates to the typed address. Marking the key handled keeps it from being
        /// processed further.
        /// </summary>
        private void addressComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                OnAddressChanged();
                e.Handled = true;
                // The caret is moved to the end because OnAddressChanged may rewrite the text.
                addressComboBox.SelectionStart = addressComboBox.Text.Length;
            }
        }

        /// <summary>
        /// Picking an item from the list navigates to it, but changes that UpdateAddressBar makes
        /// itself are ignored.
        /// </summary>
        private void addressComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_updatingAddressBar)
                OnAddressChanged();
        }

        /// <summary>
        /// Normalises the typed address before navigating. Backslashes become '/', and a missing
        /// root prefix is added, so "labels\a" becomes the root string followed by "labels/a". When
        /// SetCurrentPath fails, a warning shows the normalised text.
        /// </summary>
        private void OnAddressChanged()
        {
            addressComboBox.Text = addressComboBox.Text.Replace('\\', '/');
            addressComboBox.Text = addressComboBox.Text.Replace(Path.AltDirectorySeparatorChar, '/');
            // The root check ignores case, so a root typed in other casing is not prefixed again.
            if (!addressComboBox.Text.StartsWith(Constants.VaultRootString, StringComparison.InvariantCultureIgnoreCase))
            {
                addressComboBox.Text = Constants.VaultRootString + addressComboBox.Text;
            }
            // Each Text assignment above does not raise SelectedIndexChanged navigation, because
            // navigation happens only here.
            if (!SetCurrentPath(addressComboBox.Text))
            {
                string message = String.Format(Properties.Resources.pathNotFound, addressComboBox.Text);
                Support.ShowMessage(message, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Tries the path as a directory first, then as a file inside its parent directory. It
        /// returns false when the path does not exist in the vault or the parent cannot be
        /// selected.
        /// </summary>
        private bool SetCurrentPath(string path)
        {
            using (ScopedSecurityContext securityContext = new ScopedSecurityContext())
            {
                if (!Vault.Exists(path))
                    return false;

                if (_directoryPane.SelectDirectory(path))
                    return true;

                // Parent is the text before the last '/', but never shorter than the root prefix,
                // so an item directly under the root gets the root as its parent.
                string parent = path.Substring(0, Math.Max(path.LastIndexOf('/'), Constants.VaultRootLength));
                // If the parent is already selected, the file pane is refreshed directly so the
                // requested file is selected.
                if (!_directoryPane.SelectedDirectory.Equals(parent, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!_directoryPane.SelectDirectory(parent))
                        return false;
                    _filePane.SetLastSelectedFile(path);
                }
                else
                {
                    // The file to select is set before the refresh, so the refresh can select it.
                    _filePane.SetLastSelectedFile(path);
                    _filePane.RefreshView();
                }
                return true;
            }
        }

        /// <summary>
        /// Keeps the recent list in recency order and updates the combo's text without triggering
        /// navigation. A null address is ignored.
        /// </summary>
        public void UpdateAddressBar(string address)
        {
            if (address == null)
                return;
            // A known address is moved to the end (most recent) and is not added to the combo a
            // second time.
            if (_recentItemList.Contains(address))
            {
                _recentItemList.Remove(address);
                _recentItemList.Add(address);
            }
            else
            {
                // Example: with 20 entries, adding a 21st removes list[0], the oldest, from both
                // the list and the combo before adding the new one.
                if (_recentItemList.Count >= VaultManagerForm._recentItemLimit)
                {
                    string oldestAddress = _recentItemList[0];
                    _recentItemList.Remove(oldestAddress);
                    // Removing an item of the sorted combo can move its selection to another
                    // item, which must not count as navigation either.
                    _updatingAddressBar = true;
                    addressComboBox.Items.Remove(oldestAddress);
                    _updatingAddressBar = false;
                }
                _recentItemList.Add(address);
                addressComboBox.Items.Add(address);
            }

            // The text is set only when it differs, and the caret is put after the last character.
            if (addressComboBox.Text != address)
            {
                _updatingAddressBar = true;
                addressComboBox.Text = address;
                _updatingAddressBar = false;
                addressComboBox.SelectionStart = address.Length;
            }
        }

        /// <summary>
        /// Refreshes the autocomplete list for the directory being typed. Once a timeout has
        /// switched the source to ListItems, this method returns at once and never switches it
        /// back.
        /// </summary>
        private void addressComboBox_TextUpdate(object sender, EventArgs e)
        {
            if (addressComboBox.AutoCompleteSource == AutoCompleteSource.ListItems)
            {
                return;
            }
            string directoryName;
            // Text shorter than the root prefix lists the root. Otherwise the directory is
            // everything before the last '/', but never shorter than the root prefix: root +
            // "labels/ab" gives root + "labels".
            if (addressComboBox.Text.Length < Constants.VaultRootLength)
                directoryName = Constants.VaultRootString;
            else
                directoryName = addressComboBox.Text.Substring(0, Math.Max(addressComboBox.Text.LastIndexOf('/'), Constants.VaultRootLength));

            // Nothing is reloaded while the user keeps typing inside the same directory.
            if (AutoCompleteDirectory == directoryName)
                return;
            AutoCompleteDirectory = directoryName;
            BackgroundWorker autoCompleteWorker = new BackgroundWorker();
            autoCompleteWorker.DoWork += autoCompleteWorker_DoWork;
            List<string> list = new List<string>();
            autoCompleteWorker.RunWorkerAsync(list);
            // Blocks the UI thread for up to two seconds while the worker lists the directory.
            if (!_autoCompleteWaitHandle.WaitOne(2000))
            {
                //Fallback
                addressComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                return;
            }
            // The selection is saved because rebuilding the custom source can disturb it. -1
            // records that the whole text was selected, so the full length can be reselected
            // afterwards.
            int selectionStart = addressComboBox.SelectionStart;
            int selectionLength = (addressComboBox.SelectionLength == addressComboBox.Text.Length) ?
                -1 : addressComboBox.SelectionLength;

            // remove the TextUpdate handler so that we can update addressbar items without calling this function
            addressComboBox.TextUpdate -= new EventHandler(addressComboBox_TextUpdate);

            // don't remove root dir from list since it never changes -- just for increased speed
            AutoCompleteStringCollection customSource = addressComboBox.AutoCompleteCustomSource;
            // The list is rebuilt only when more than the root entry is present; the root entry is
            // put back first.
            if (customSource.Count > 1)
            {
                customSource.Clear();
                customSource.Add(Constants.VaultRootString);
            }
            if (list.Count > 0)
                customSource.AddRange(list.ToArray());
            // When the whole text was selected, everything from the saved start to the end of the
            // current text is reselected.
            addressComboBox.SelectionStart = selectionStart;
            addressComboBox.SelectionLength =
                (selectionLength == -1) ? (addressComboBox.Text.Length - selectionStart) : selectionLength;
            addressComboBox.TextUpdate += new EventHandler(addressComboBox_TextUpdate);
        }

        /// <summary>
        /// Runs on a pool thread and reads the directory through the locked property. The wait
        /// handle is set on every path, because GetListing catches listing errors.
        /// </summary>
        private void autoCompleteWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> list = e.Argument as List<string>;
            string autoCompleteDirectory = AutoCompleteDirectory;
            if (!string.IsNullOrEmpty(autoCompleteDirectory))
                GetListing(autoCompleteDirectory, list);
            // Signals the UI thread waiting in addressComboBox_TextUpdate that the list is ready.
            _autoCompleteWaitHandle.Set();
            return;
        }

        /// <summary>
        /// The list is cleared first. Only directories starting with the root prefix are listed,
        /// returning the full path of each non-deleted file and subdirectory. An error during
        /// listing leaves whatever was added before it.
        /// </summary>
        private static void GetListing(string directory, List<string> listing)
        {
            listing.Clear();
            // This prefix test is case-sensitive, unlike the root checks in OnAddressChanged.
            if (directory.StartsWith(Constants.VaultRootString))
            {
                try
                {
                    using (ScopedSecurityContext securityContext = new ScopedSecurityContext())
                    {
                        foreach (VaultItem item in Vault.GetDirectoryListing(directory,
                            ListingFlags.NonDeleted | ListingFlags.IncludeDirectories | ListingFlags.SkipCheckoutStateRetrieval,
                            null))
                        {
                            listing.Add(item.Path);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Locked access because the UI thread writes this value and the worker thread reads it.
        /// </summary>
        private string AutoCompleteDirectory
        {
            get
            {
                lock (_lock)
                {
                    return _autoCompleteDirectory;
                }
            }
            set
            {
                lock (_lock)
                {
                    _autoCompleteDirectory = value;
                }
            }
        }

        /// <summary>
        /// Cancels a pending cut. It clears the cut marking from a tree node or redraws each file
        /// in a cut file list, then resets the tracker whatever the operation was.
        /// </summary>
        internal void AbandonCurrentClipboardOperation()
        {
            // Only a move (cut) marks items on screen, so only a move needs the panes updated.
            if (CopyPasteTracker.Operation == CopyPasteTracker.OperationType.Move)
            {
                TreeNode moveTree = CopyPasteTracker.Object as TreeNode;
                if (moveTree != null)
                {
                    Seagull.Librarian.CopyPasteTracker.Object = null;
                    _directoryPane.ClearCutItemStatus(moveTree);
                }
                List<VaultItem> moveList = CopyPasteTracker.Object as List<VaultItem>;
                if (moveList != null)
                {
                    CopyPasteTracker.Object = null;
                    foreach (VaultItem fileItem in moveList)
                        _filePane.UpdateFile(fileItem);
                }
            }

            // The operation and the object are reset even for copy operations and for trackers
            // holding neither type.
            CopyPasteTracker.Operation = CopyPasteTracker.OperationType.None;
            CopyPasteTracker.Object = null;
        }

        /// <summary>
        /// Ends the transaction each task starter opens with BeginTransaction. It is added after
        /// each task's own completion handler, so it runs after that handler.
        /// </summary>
        private static void ReleaseRepositorySecurityObject(object sender, object[] args, Exception ex)
        {
            VaultSecurityContext.Instance.EndTransaction();
        }

        /// <summary>
        /// The Getting Started, knowledge base and training video items each delegate to a help
        /// utility.
        /// </summary>
        private void gettingStartedManualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowGettingStartedFile();
        }

        private void knowledgeBaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowKnowledgeBaseOnTheWeb();
        }

        private void trainingVideosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Seagull.Framework.Utility.HelpUtility.ShowTrainingVideosOnTheWeb();
        }

        /// <summary>
        /// Method to get a value indicating whether the workflow schema in the Librarian database is valid.
        /// </summary>
        public static bool WorkflowSchemaValid
        {
            // Written by the connect task on a background thread and read on the UI thread; it
            // stays false until a connection validates the schema.
            get { return _workflowSchemaValid; }
            private set {_workflowSchemaValid=value;}
        }

        /// <summary>
        /// Method to obtain the WorkflowInterface object for the Vault.
        /// </summary>
        public IWorkflow WorkflowInterface
        {
            // Created on first use and reused after that.
            get
            {
                if (_workflowInterface == null)
                {
                    _workflowInterface = new Workflow();
                }
                return _workflowInterface;
            }
        }

        /// <summary>
        /// Method to return the data manager of the Vault.
        /// </summary>
        public DataManager DataManager
        {
            // Same instance as _dataManager.
            get { return _dataManager; }
        }

        private IWorkflow _workflowInterface;

        private bool _workflowEnabled = false;
        /// <summary>
        /// Recomputed by each UpdateView that is not suppressed: true only when file states exist
        /// and the schema is valid.
        /// </summary>
        public Boolean WorkflowEnabled
        {
            get { return _workflowEnabled; }
        }
    }
}
