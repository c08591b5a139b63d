/*
 * Shows the revision history of one vault file in a report grid, with one record per transaction,
 * grouped by revision and sorted newest first. SetCurrentFile clears the grid, points the
 * DataManager at the new path and asks the main form to refresh. Change batches for that path come
 * in through ApplyChanges, which rebuilds records, tracks the newest revision and modified time,
 * and restores the earlier selection. Context-menu commands (open, get, comment, change state,
 * rollback, properties) act on the single selected record behind permission checks, then refresh
 * this pane and the files pane. Column visibility changes feed UpdateRequestedProperties, so only
 * the columns on show are fetched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.BtSystem.Support;
using Seagull.Framework.Utility;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using Seagull.Librarian.Refresh;
using Seagull.Security;
using XtremeReportControl;

namespace Librarian.History
{
  /// <summary>
  /// Encapsulates the contents of the history pane which appears in the user interface.
  /// </summary>
  public class HistoryPane : UserControl
  {
    #region Private Fields

    // Required designer variable.
    private IContainer components = null;
    private AxReportControl historyReportControl;
    private ContextMenuStrip historyMenu;
    private ToolStripMenuItem historyMenu_GetRevision;
    private ToolStripMenuItem historyMenu_Fields;
    /// <summary>
    /// Highest revision seen by ApplyChanges since the last ClearHistory, which resets it to 0.
    /// Rollback enablement and UpdateFilePane compare the selected revision against it.
    /// </summary>
    private int _latestRevision = 0;
    private ToolStripMenuItem historyMenu_EditComment;
    private ToolStrip historyPaneToolStrip;
    private ToolStripButton historyPaneToolStrip_ViewComments;
    private ToolStripMenuItem historyMenu_AddComment;
    /// <summary>
    /// Wraps the grid's records, selection, sorting and grouping. Records are keyed and tagged by
    /// the transaction path string built in GetTransactionPath.
    /// </summary>
    private readonly Librarian.Controls.ReportControlHelper<string> _reportHelper;
    /// <summary>
    /// Path whose history is shown. ClearHistory sets it to empty. Every comparison against it
    /// ignores case using the invariant culture, except the one in RestorePreviousSelection.
    /// </summary>
    private string _currentFile;
    private ToolStripMenuItem historyMenu_Properties;
    private ToolStripSeparator toolStripSeparatorAddComment;
    private ToolStripMenuItem historyMenu_ChangeState;
    private ToolStripSeparator toolStripSeparatorChangeState;
    private ToolStripSeparator toolStripSeparatorRollback;
    private ToolStripMenuItem historyMenu_Rollback;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripLabel historyPaneToolStrip_FileText;
    private ToolStripMenuItem historyMenu_Open;
    /// <summary>
    /// Snapshot of the context menu items, taken in the constructor. UpdateAvailability hides or
    /// shows them each time the menu opens.
    /// </summary>
    private ToolStripItem[] _menuItems;
    /// <summary>
    /// Newest ModifiedTime seen by ApplyChanges. GetCurrentPath uses it to find the newest record.
    /// </summary>
    private DateTime _lastModified = DateTime.MinValue;
    /// <summary>
    /// TransactionID of the row last selected by the user. It is null when nothing is selected or
    /// after SetLastSelectedFile. RestorePreviousSelection uses it to refocus that row.
    /// </summary>
    private int? _lastSelectedTransactionID;
    private string _lastSelectedFile;
    /// <summary>
    /// Set while RestorePreviousSelection moves focus in code, so
    /// historyReportControl_SelectionChanged does not overwrite _lastSelectedTransactionID.
    /// </summary>
    private bool _suppressSelectionChangedHandling;
    private ReportColumn _columnRevision;
    private ReportColumn _columnTime;
    private ReportColumn _columnUser;
    private ReportColumn _columnComputer;
    private ReportColumn _columnAction;
    private ReportColumn _columnState;
    /// <summary>
    /// Created on first use by the RepositoryClientSupport property.
    /// </summary>
    private RepositoryClientSupport _support;

    /// <summary>
    /// Item positions of the grid columns. ApplyChanges must call record.AddItem in exactly this
    /// order (time, action, user, revision, state, computer), or values land under the wrong
    /// headers.
    /// </summary>
    private static class ColumnIndex
    {
      public const int Modified = 0;
      public const int Action = 1;
      public const int ModifiedBy = 2;
      public const int Revision = 3;
      public const int State = 4;
      public const int Computer = 5;
    }

    #endregion

    #region Construction

    /// <summary>
    /// InitializeComponent must run first, because the menu snapshot and the report helper both use
    /// controls it creates. InitializeView runs last because it configures the grid through
    /// _reportHelper.
    /// </summary>
    public HistoryPane()
    {
      InitializeComponent();
      // Copies the menu items into an array so UpdateAvailability and UpdateMenuItems can work on
      // them as a fixed set.
      _menuItems = new ToolStripItem[historyMenu.Items.Count];
      historyMenu.Items.CopyTo(_menuItems, 0);
      _reportHelper = new Librarian.Controls.ReportControlHelper<string>(historyReportControl);
      InitializeView();
    }

    /// <summary>
    /// Serves as the settings section name and the XML root name in LoadView and SaveView.
    /// </summary>
    public const string ViewSectionName = "HistoryPane";

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the context menu, the toolbar and the report grid, and wires their events.
    /// historyMenu_Fields gets no Click handler here; it is passed to
    /// _reportHelper.InitializeFieldsMenu instead. The comments button starts checked and toggles
    /// the grid's preview mode.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Librarian.History.HistoryPane));
      this.historyMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.historyMenu_Open = new System.Windows.Forms.ToolStripMenuItem();
      this.historyMenu_GetRevision = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorAddComment = new System.Windows.Forms.ToolStripSeparator();
      this.historyMenu_AddComment = new System.Windows.Forms.ToolStripMenuItem();
      this.historyMenu_EditComment = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorChangeState = new System.Windows.Forms.ToolStripSeparator();
      this.historyMenu_ChangeState = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparatorRollback = new System.Windows.Forms.ToolStripSeparator();
      this.historyMenu_Rollback = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.historyMenu_Properties = new System.Windows.Forms.ToolStripMenuItem();
      this.historyMenu_Fields = new System.Windows.Forms.ToolStripMenuItem();
      this.historyPaneToolStrip = new System.Windows.Forms.ToolStrip();
      this.historyPaneToolStrip_ViewComments = new System.Windows.Forms.ToolStripButton();
      this.historyPaneToolStrip_FileText = new System.Windows.Forms.ToolStripLabel();
      this.historyReportControl = new AxXtremeReportControl.AxReportControl();
      this.historyMenu.SuspendLayout();
      this.historyPaneToolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.historyReportControl)).BeginInit();
      this.SuspendLayout();
      // 
      // historyMenu
      // 
      this.historyMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.historyMenu_Open,
            this.historyMenu_GetRevision,
            this.toolStripSeparatorAddComment,
            this.historyMenu_AddComment,
            this.historyMenu_EditComment,
            this.toolStripSeparatorChangeState,
            this.historyMenu_ChangeState,
            this.toolStripSeparatorRollback,
            this.historyMenu_Rollback,
            this.toolStripMenuItem1,
            this.historyMenu_Properties,
            this.historyMenu_Fields});
      this.historyMenu.Name = "historyMenu";
      resources.ApplyResources(this.historyMenu, "historyMenu");
      this.historyMenu.Opening += new System.ComponentModel.CancelEventHandler(this.historyMenu_Opening);
      // 
      // historyMenu_Open
      // 
      resources.ApplyResources(this.historyMenu_Open, "historyMenu_Open");
      this.historyMenu_Open.Name = "historyMenu_Open";
      this.historyMenu_Open.Click += new System.EventHandler(this.historyMenu_Open_Click);
      // 
      // historyMenu_GetRevision
      // 
      this.historyMenu_GetRevision.Name = "historyMenu_GetRevision";
      resources.ApplyResources(this.historyMenu_GetRevision, "historyMenu_GetRevision");
      this.historyMenu_GetRevision.Click += new System.EventHandler(this.historyMenu_GetRevision_Click);
      // 
      // toolStripSeparatorAddComment
      // 
      this.toolStripSeparatorAddComment.Name = "toolStripSeparatorAddComment";
      resources.ApplyResources(this.toolStripSeparatorAddComment, "toolStripSeparatorAddComment");
      // 
      // historyMenu_AddComment
      // 
      this.historyMenu_AddComment.Name = "historyMenu_AddComment";
      resources.ApplyResources(this.historyMenu_AddComment, "historyMenu_AddComment");
      this.historyMenu_AddComment.Click += new System.EventHandler(this.historyMenu_AddComment_Click);
      // 
      // historyMenu_EditComment
      // 
      this.historyMenu_EditComment.Name = "historyMenu_EditComment";
      resources.ApplyResources(this.historyMenu_EditComment, "historyMenu_EditComment");
      this.historyMenu_EditComment.Click += new System.EventHandler(this.historyMenu_EditComment_Click);
      // 
      // toolStripSeparatorChangeState
      // 
      this.toolStripSeparatorChangeState.Name = "toolStripSeparatorChangeState";
      resources.ApplyResources(this.toolStripSeparatorChangeState, "toolStripSeparatorChangeState");
      // 
      // historyMenu_ChangeState
      // 
      this.historyMenu_ChangeState.Image = global::Librarian.Properties.Resources.ChangeState;
      this.historyMenu_ChangeState.Name = "historyMenu_ChangeState";
      resources.ApplyResources(this.historyMenu_ChangeState, "historyMenu_ChangeState");
      this.historyMenu_ChangeState.Click += new System.EventHandler(this.historyMenu_ChangeState_Click);
      // 
      // toolStripSeparatorRollback
      // 
      this.toolStripSeparatorRollback.Name = "toolStripSeparatorRollback";
      resources.ApplyResources(this.toolStripSeparatorRollback, "toolStripSeparatorRollback");
      // 
      // historyMenu_Rollback
      // 
      this.historyMenu_Rollback.Image = global::Librarian.Properties.Resources.Rollback;
      this.historyMenu_Rollback.Name = "historyMenu_Rollback";
      resources.ApplyResources(this.historyMenu_Rollback, "historyMenu_Rollback");
      this.historyMenu_Rollback.Click += new System.EventHandler(this.historyMenu_Rollback_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // historyMenu_Properties
      // 
      this.historyMenu_Properties.Image = global::Librarian.Properties.Resources.PropertiesImage;
      this.historyMenu_Properties.Name = "historyMenu_Properties";
      resources.ApplyResources(this.historyMenu_Properties, "historyMenu_Properties");
      this.historyMenu_Properties.Click += new System.EventHandler(this.historyMenu_Properties_Click);
      // 
      // historyMenu_Fields
      // 
      this.historyMenu_Fields.Name = "historyMenu_Fields";
      resources.ApplyResources(this.historyMenu_Fields, "historyMenu_Fields");
      // 
      // historyPaneToolStrip
      // 
      this.historyPaneToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.historyPaneToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.historyPaneToolStrip_ViewComments,
            this.historyPaneToolStrip_FileText});
      resources.ApplyResources(this.historyPaneToolStrip, "historyPaneToolStrip");
      this.historyPaneToolStrip.Name = "historyPaneToolStrip";
      // 
      // historyPaneToolStrip_ViewComments
      // 
      this.historyPaneToolStrip_ViewComments.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.historyPaneToolStrip_ViewComments.Checked = true;
      this.historyPaneToolStrip_ViewComments.CheckState = System.Windows.Forms.CheckState.Checked;
      this.historyPaneToolStrip_ViewComments.Image = global::Librarian.Properties.Resources.Comments;
      resources.ApplyResources(this.historyPaneToolStrip_ViewComments, "historyPaneToolStrip_ViewComments");
      this.historyPaneToolStrip_ViewComments.Name = "historyPaneToolStrip_ViewComments";
      this.historyPaneToolStrip_ViewComments.Click += new System.EventHandler(this.historyPaneToolStrip_Preview_Click);
      // 
      // historyPaneToolStrip_FileText
      // 
      this.historyPaneToolStrip_FileText.Name = "historyPaneToolStrip_FileText";
      resources.ApplyResources(this.historyPaneToolStrip_FileText, "historyPaneToolStrip_FileText");
      // 
      // historyReportControl
      // 
      resources.ApplyResources(this.historyReportControl, "historyReportControl");
      this.historyReportControl.Name = "historyReportControl";
      this.historyReportControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("historyReportControl.OcxState")));
      this.historyReportControl.RowDblClick += new AxXtremeReportControl._DReportControlEvents_RowDblClickEventHandler(this.historyReportControl_RowDblClick);
      this.historyReportControl.SelectionChanged += new System.EventHandler(this.historyReportControl_SelectionChanged);
      // 
      // HistoryPane
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.historyReportControl);
      this.Controls.Add(this.historyPaneToolStrip);
      this.Name = "HistoryPane";
      this.historyMenu.ResumeLayout(false);
      this.historyPaneToolStrip.ResumeLayout(false);
      this.historyPaneToolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.historyReportControl)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    #region Initialiation

    /// <summary>
    /// Construct the columns, groups and initial sort order for the control.
    /// </summary>
    private void InitializeView()
    {
      // Each column gets its ColumnIndex constant as its item index, so cell positions match the
      // AddItem order in ApplyChanges.
      _columnTime = historyReportControl.Columns.Add(ColumnIndex.Modified, Librarian.Properties.Resources._Time, 40, true);
      _columnAction = historyReportControl.Columns.Add(ColumnIndex.Action, Librarian.Properties.Resources._Action, 25, true);
      _columnUser = historyReportControl.Columns.Add(ColumnIndex.ModifiedBy, Librarian.Properties.Resources._User, 25, true);
      _columnRevision = historyReportControl.Columns.Add(ColumnIndex.Revision, Librarian.Properties.Resources._Revsion, 15, true);
      _columnState = historyReportControl.Columns.Add(ColumnIndex.State, Librarian.Properties.Resources._State, 20, true);
      _columnComputer = historyReportControl.Columns.Add(ColumnIndex.Computer, Librarian.Properties.Resources._Computer, 10, true);

      // The revision column is hidden, yet it still acts as the group key and the secondary sort
      // column below.
      _columnRevision.Visible = false;

      // The time column cannot be removed, and it and the revision column both sort descending, so
      // the newest transaction comes first.
      _columnTime.AllowRemove = false;
      _columnTime.SortAscending = false;
      _columnRevision.SortAscending = false;

      // Rows are grouped by revision, then sorted by time with revision breaking ties.
      historyReportControl.GroupsOrder.Add(_columnRevision);
      historyReportControl.MultipleSelection = false;
      historyReportControl.SortOrder.Add(_columnTime);
      historyReportControl.SortOrder.Add(_columnRevision);
      // Column show, hide and sort events decide which properties are fetched (see
      // historyReportControl_ColumnOrderChangedEx).
      historyReportControl.ColumnOrderChangedEx += new _DReportControlEvents_ColumnOrderChangedExEventHandler(this.historyReportControl_ColumnOrderChangedEx);

      // Setup sorting
      _reportHelper.SecondarySortOrder = ColumnIndex.Revision;
      // Repeats the descending revision tie-break and revision grouping in the helper's own
      // settings.
      _reportHelper.SecondarySortAscending = false;
      _reportHelper.GroupBy(ColumnIndex.Revision);
      _reportHelper.AttachContextMenu(historyMenu);
      _reportHelper.InitializeFieldsMenu(historyMenu_Fields, Librarian.Properties.Resources._HistoryFields);

      // Set no items text
      historyReportControl.PaintManager.NoItemsText = "";

      // Set initial toolbar state
      historyReportControl.PreviewMode = historyPaneToolStrip_ViewComments.Checked;
      // The file label stays blank until ApplyChanges fills records for the current file.
      historyPaneToolStrip_FileText.Text = "";
    }
    #endregion

    #region Properties
    /// <summary>
    /// Get the current selection (may be null)
    /// </summary>
    public VaultItem CurrentSelection
    {
      // Returns the vault item for the first selected key, or null when nothing is selected.
      // MultipleSelection is off, so there is at most one key.
      get
      {
        List<string> selection = _reportHelper.Selection;
        if (selection.Count >= 1)
        {
          return DataManager.GetVaultItem(selection[0]);
        }
        return null;
      }
    }

    /// <summary>
    /// Resolved through the main form singleton on every access, so VaultManagerForm.Instance must
    /// exist when any data is needed.
    /// </summary>
    private Seagull.Librarian.Refresh.DataManager DataManager
    {
      get
      {
        return VaultManagerForm.Instance.DataManager;
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Load the view for this pane.
    /// </summary>
    /// <param name="viewName"></param>
    public void LoadView(string viewName)
    {
      // Layout and the comments toggle change only when saved properties exist for viewName. If
      // none exist, the current layout stays. When the key is absent, preview mode defaults to
      // true.
      ReportControlGlobalSettings settingsManager = new ReportControlGlobalSettingsClass();
      PropExchange exchange = settingsManager.CreatePropExchange();
      exchange.CreateAsXML(true, ViewSectionName);
      if (ViewSettings.LoadViewProperties(viewName, ViewSectionName, exchange))
      {
        _reportHelper.DoPropExchange(exchange);
        historyReportControl.PreviewMode = ViewSettings.LoadBoolean(viewName, "HistoryPane.ViewComments", true);
        historyPaneToolStrip_ViewComments.Checked = historyReportControl.PreviewMode;
      }
    }

    /// <summary>
    /// Save the view for this pane.
    /// </summary>
    /// <param name="viewName"></param>
    public void SaveView(string viewName)
    {
      // Writes under the same section name and "HistoryPane.ViewComments" key that LoadView reads,
      // so a saved view loads back the same way.
      ReportControlGlobalSettings settingsManager = new ReportControlGlobalSettingsClass();
      PropExchange exchange = settingsManager.CreatePropExchange();
      exchange.CreateAsXML(false, ViewSectionName);
      _reportHelper.DoPropExchange(exchange);
      ViewSettings.SaveViewProperties(viewName, ViewSectionName, exchange);
      ViewSettings.SaveBoolean(viewName, "HistoryPane.ViewComments", historyReportControl.PreviewMode);
    }

    /// <summary>
    /// Get a RepositoryClientSupport object.
    /// </summary>
    public RepositoryClientSupport RepositoryClientSupport
    {
      // Created lazily and reused by OpenSelectedFileRevision. historyMenu_GetRevision_Click
      // builds its own instance instead.
      get
      {
        if (_support == null)
        {
          _support = new RepositoryClientSupport();
        }

        return _support;
      }
    }

    /// <summary>
    /// Set the file currently represented by the history.
    /// </summary>
    public void SetCurrentFile(string file)
    {
      // Switching only between paths that differ in case (for example "A.btw" to "a.BTW") does
      // nothing. Otherwise the pane is cleared, with a progress message only when a new file
      // follows. ClearHistory empties _currentFile, so the assignment must come after it. A null
      // or empty file leaves the pane cleared and triggers no refresh.
      if (!StringUtility.EqualInvariantCultureIgnoreCase(file, _currentFile))
      {
        bool hasFile = !string.IsNullOrEmpty(file);

        ClearHistory(hasFile);
        DataManager.SetHistoryPath(file);
        _currentFile = file;

        if (hasFile)
        {
          RefreshView();
        }
      }
    }

    /// <summary>
    /// Switches to file when it differs from the shown one; otherwise reloads the current history.
    /// </summary>
    public void RefreshView(string file)
    {
      if (!StringUtility.EqualInvariantCultureIgnoreCase(file, _currentFile))
      {
        SetCurrentFile(file);
      }
      else
      {
        RefreshView();
      }
    }

    /// <summary>
    /// Consider the specified DataChange object and update this pane accordingly
    /// </summary>
    public void ApplyChanges(RefreshChange<VaultItem> change)
    {
      // Merges one batch of history data into the grid. Records are updated in place by
      // transaction key, and the grid is repopulated once at the end.
      if (change == null)
      {
        return;
      }

      // Batches for any other path are dropped, such as results still arriving for a file the user
      // has moved away from.
      if (!StringUtility.EqualInvariantCultureIgnoreCase(change.Path, _currentFile))
      {
        return;
      }

      // ClearHistory(false) also empties _currentFile, so later batches for this path are ignored
      // until SetCurrentFile is called again.
      if (change.ChangeType == ChangeType.Cleared)
      {
        ClearHistory(false);
        return;
      }

      // An empty batch is skipped unless the helper is mid-update; in that case it still reaches
      // Populate below.
      if ((change.Items.Count == 0) && !_reportHelper.IsUpdating)
      {
        return;
      }

      // Items whose own ChangeType is Cleared are skipped here.
      foreach (RefreshItem<VaultItem> refreshItem in change.Items)
      {
        if (refreshItem.ChangeType != ChangeType.Cleared)
        {
          VaultItem properties = refreshItem.Data;
          string path = GetTransactionPath(properties);

          // An existing record has its items removed and added again, so the same transaction
          // never appears twice. Unknown transactions get a new record.
          ReportRecord record = _reportHelper.FindRecord(path);
          if (record != null)
          {
            record.DeleteAll();
          }
          else
          {
            // Insert each unknown record
            record = _reportHelper.AddRecord(path);
          }

          // Set modified if a later time is present on this entry.
          if (properties.ModifiedTime > _lastModified)
          {
            // Running maxima across every batch until ClearHistory. For example, revisions 1, 3
            // and 2 arriving in that order leave _latestRevision at 3.
            _lastModified = properties.ModifiedTime;
          }
          if (properties.Revision > _latestRevision)
          {
            _latestRevision = properties.Revision;
          }

          // One item is added per column in ColumnIndex order. Hidden columns get empty strings
          // but still take their slot, so later indices stay aligned. Time and revision are always
          // filled because sorting and grouping use them.
          record.AddItem(properties.ModifiedTime);
          record.AddItem((_columnAction.Visible ? properties.Action : string.Empty));
          record.AddItem((_columnUser.Visible ? VaultManagerForm.GetUserNameFormat(properties) : string.Empty));
          record.AddItem(properties.Revision);
          record.AddItem((_columnState.Visible ? properties.State : string.Empty));
          record.AddItem((_columnComputer.Visible ? properties.Computer : string.Empty));
          // Shown under the row when the grid is in preview (comments) mode.
          record.PreviewText = properties.Comment;
        }
      }

      // Selection is restored only after Populate, when the rows exist.
      _reportHelper.Populate();
      RestorePreviousSelection();
      historyPaneToolStrip_FileText.Text = _currentFile;
    }

    /// <summary>
    /// Set the last selected path to the specified string, resetting the transaction ID.
    /// </summary>
    /// <param name="filename">Path to set as the last selected file.</param>
    public void SetLastSelectedFile(string filename)
    {
      // Clearing the transaction ID means RestorePreviousSelection will not refocus any row for
      // this file until the user selects one.
      _lastSelectedFile = filename;
      _lastSelectedTransactionID = null;
    }

    /// <summary>
    /// Refocuses the transaction the user last selected when the same file is shown again and the
    /// grid has no selection. For example, if transaction 42 of A was selected and A is reloaded,
    /// the row whose TransactionID is 42 gets focus. If no row matches, the focused row is set to
    /// null. The file check here is case-sensitive.
    /// </summary>
    private void RestorePreviousSelection()
    {
      bool isSameFile = false;

      // If the same file was previously selected and no selection has been made in the history pane, set the selection to
      // the last transaction which was shown in the history pane.  (This means the user switched from the file pane
      // to the history pane)
      if (!String.IsNullOrEmpty(_lastSelectedFile) && _reportHelper.Selection.Count == 0 && _lastSelectedFile == _currentFile)
      {
        isSameFile = true;
        ReportRow row = null;
        if (_lastSelectedTransactionID != null)
        {
          foreach (ReportRow r in historyReportControl.Rows)
          {
            if (r.Record != null)
            {
              VaultItem properties = DataManager.GetVaultItem(r.Record.Tag as string);
              if (properties != null)
              {
                if (properties.TransactionID == _lastSelectedTransactionID.Value)
                {
                  row = r;
                  break;
                }
              }
            }
          }

          // Only set the focus to a row if it isn't already the focused row.
          // The waits of the updating event handler are because this tends to get invoked when something 
          // else is already changing and because this selection doesn't occur through a UI event, 
          // the SelectionChanged event handler gets invoked twice
          if (historyReportControl.FocusedRow != row)
          {
            // The flag is cleared only after the sleep. Any SelectionChanged raised while focus
            // moves therefore leaves _lastSelectedTransactionID unchanged.
            _suppressSelectionChangedHandling = true;
            historyReportControl.FocusedRow = row;
            System.Threading.Thread.Sleep(100);
            _suppressSelectionChangedHandling = false;
          }
        }
      }

      // For a different file, only the file is remembered; the stored transaction ID is kept until
      // a selection event or SetLastSelectedFile replaces it.
      if (!isSameFile)
      {
        _lastSelectedFile = _currentFile;
      }
    }

    /// <summary>
    /// Empties the grid and the DataManager's history cache, and resets the label, current file and
    /// both maxima. Callers that want a new file must set _currentFile afterwards, as
    /// SetCurrentFile does.
    /// </summary>
    public void ClearHistory(bool showProgressMessage)
    {
      _reportHelper.DeleteAllRecords(showProgressMessage);
      DataManager.Clear(ItemType.History);

      historyPaneToolStrip_FileText.Text = string.Empty;
      _currentFile = string.Empty;

      _lastModified = DateTime.MinValue;
      _latestRevision = 0;
    }

    /// <summary>
    /// Requires a selected row. The files pane is refreshed only when the selected revision equals
    /// _latestRevision.
    /// </summary>
    private void UpdateFilePane()
    {
      if (CurrentSelection.Revision == _latestRevision)
      {
        VaultManagerForm.Instance.FilesPane.RefreshView();
      }
    }

    /// <summary>
    /// Refresh the pane.
    /// </summary>
    public void RefreshView()
    {
      // Only asks the main form to refresh the history item type; the grid itself is not reloaded
      // here. It does nothing when there is no main form instance.
      VaultManagerForm vaultManagerForm = VaultManagerForm.Instance;
      if (vaultManagerForm != null)
      {
        vaultManagerForm.RefreshView(ItemType.History);
      }
    }

    /// <summary>
    /// Finds the record whose ModifiedTime equals _lastModified, which is the newest transaction,
    /// and returns its path. It returns an empty string when none match. Each record's tag must
    /// resolve to a vault item.
    /// </summary>
    public string GetCurrentPath()
    {
      foreach (ReportRecord record in historyReportControl.Records)
      {
        VaultItem item = DataManager.GetVaultItem(record.Tag as string);
        if (item.ModifiedTime == _lastModified)
        {
          return item.Path;
        }
      }
      return string.Empty;
    }

    #endregion
    #region Event Handling

    /// <summary>
    /// Saves the selected revision to a local file. The query path is
    /// "&lt;path&gt;?&lt;revision&gt;". It needs GetRevision, and also GetAnyRevision when the
    /// revision's state is not published. All of this runs inside one security scope.
    /// </summary>
    private void historyMenu_GetRevision_Click(object sender, EventArgs e)
    {
      VaultItem properties = CurrentSelection;
      if (properties == null)
      {
        return;
      }

      using (ScopedSecurityContext scope = new ScopedSecurityContext())
      {
        if (!VaultManagerForm.HasPermission(VaultPermissions.GetRevision))
        {
          return;
        }

        RepositoryClientSupport support = new RepositoryClientSupport();
        string path = properties.Path + "?" + properties.Revision;

        FileState state = support.GetCurrentState(path);
        if (!Support.IsStatePublished(state) &&
             !VaultManagerForm.HasPermission(VaultPermissions.GetAnyRevision))
        {
          return;
        }

        Seagull.Librarian.FileDialog saveDlg = new Seagull.Librarian.FileDialog();
        saveDlg.Multiselect = false;
        saveDlg.OverwritePrompt = true;
        saveDlg.CreatePrompt = false;
        saveDlg.Title = Librarian.Properties.Resources.getFiles;
        saveDlg.FileName = properties.Name;
        saveDlg.ShowBasicView = true;
        saveDlg.ShowPreview = false;
        saveDlg.ShowDetails = false;
        saveDlg.FileView = Seagull.Librarian.FileDialog.ViewType.List;
        saveDlg.LoadViewSettings("Librarian Files");
        saveDlg.LoadPathSettings("Librarian Files");

        try
        {
          // Dialog and path settings are saved only when the user confirms. Failures from the
          // dialog or from Vault.Get are passed to Support.HandleException.
          if (saveDlg.Save() == DialogResult.OK)
          {
            saveDlg.SaveViewSettings("Librarian Files");
            saveDlg.SavePathSettings("Librarian Files");

            Vault.Get(path, saveDlg.FileName);
          }
        }
        catch (Exception ex)
        {
          Support.HandleException(ex);
        }
      }
    }

    /// <summary>
    /// The menu is also cancelled when UpdateMenuItems leaves no item enabled. An expired trial
    /// disables the whole menu but still lets it open.
    /// </summary>
    private void historyMenu_Opening(object sender, CancelEventArgs e)
    {
      // If the mouse was not showing we should not pop up the context menu since
      // this is likely to be a case of right arrow key being pressed which usually pops up the WinForms
      // context menu rather than this one. Nor with no entry selected, as every item needs one.
      if (_reportHelper.ContextMenuZone == Librarian.Controls.ReportControlHelper<string>.ContextMenuZoneType.DoNotShow || CurrentSelection == null)
      {
        e.Cancel = true;
        return;
      }

      if (!UpdateMenuItems())
      {
        e.Cancel = true;
      }

      if (VaultManagerForm.Instance.IsExpiredTrial)
      {
        historyMenu.Enabled = false;
      }
    }

    /// <summary>
    /// Sets each item's enabled state for the selected record, hides the disabled ones, and reports
    /// whether anything is left. Security prompts are suppressed while permissions are checked.
    /// </summary>
    private bool UpdateMenuItems()
    {
      using (new ScopedSecurityContext(ScopedSecurityContext.UISuppression.Suppress))
      {
        // Rollback enabled when a different revision is selected
        bool rollbackEnabled = historyReportControl.Records.Count > 1 && (CurrentSelection.Revision != _latestRevision);
        historyMenu_Rollback.Enabled = rollbackEnabled;
        toolStripSeparatorRollback.Enabled = rollbackEnabled;

        // Change state enabled for all files at least till current revision.
        bool changeStateEnabled = Actions.ShowChangeFileStateMenuItem(CurrentSelection);
        historyMenu_ChangeState.Enabled = changeStateEnabled;
        toolStripSeparatorChangeState.Enabled = changeStateEnabled;

        VaultSecurityExtraDetails details = new VaultSecurityExtraDetails();

        List<SecurityPermission> potentialPermissions = new List<SecurityPermission>()
        {
          VaultPermissions.EditComment,
          VaultPermissions.AddComment
        };

        VaultSecurityContext securityContext = VaultSecurityContext.Instance;
        // Checks Select on the selected path and fills details with the comment permissions that
        // could apply.
        bool hasWideSelectAccess = securityContext.HasPermissions(CurrentSelection.Path, FileSystemPermission.Select,
          SecurityPermission.None, null,
          potentialPermissions, details, true);

        /*
        * these Vault permissions don't have a set equivalent in FileSystemPermission so we will treat them 
        * like Select Permissions.  They are really "well known rights" NTFSFileSecuity.AccessRights.
        */
        details.allowed.AddRange(details.potential);

        // Editing a comment needs broad Select access or the EditComment right.
        bool editCommentEnabled = hasWideSelectAccess ||
           (details.allowed.Contains(VaultPermissions.EditComment));

        // Without broad access, adding a comment also needs the first file query to have been
        // granted everything it asked for.
        bool addCommentEnabled = hasWideSelectAccess ||
            (details.allowed.Contains(VaultPermissions.AddComment) && 
            // even if there are partial successes these calls only apply to one object at a time so we
            // don't care if there are partial successes but we still test this way.
            (details.fileQuery[0].allowed == details.fileQuery[0].requested));

        historyMenu_EditComment.Enabled = editCommentEnabled;
        historyMenu_AddComment.Enabled = addCommentEnabled;
        // The comment separator stays only if at least one comment command is usable.
        toolStripSeparatorAddComment.Enabled = editCommentEnabled || addCommentEnabled;

        // Disabled items, separators included, become unavailable, so the menu shows only usable
        // commands.
        UpdateAvailability(_menuItems);
      }

      // Returning false makes historyMenu_Opening cancel the menu.
      return _menuItems.Any(i => i.Enabled);
    }

    /// <summary>
    /// Makes each item visible exactly when it is enabled, and hides shortcut text on menu items.
    /// </summary>
    void UpdateAvailability(ToolStripItem[] items)
    {
      foreach (var target in items)
      {
        target.Available = target.Enabled;

        if (target is ToolStripMenuItem)
        {
          (target as ToolStripMenuItem).ShowShortcutKeys = false;
        }
      }
    }

    /// <summary>
    /// Adds a comment to the selected revision by putting an item that carries only the comment to
    /// "&lt;path&gt;?r&lt;revision&gt;". No permission is checked here beyond the enablement set in
    /// UpdateMenuItems. Cancelling the dialog changes nothing.
    /// </summary>
    private void historyMenu_AddComment_Click(object sender, EventArgs e)
    {
      VaultItem properties = CurrentSelection;
      string[] filenames = new string[] { properties.Path };

      SubmitForm submitForm = new SubmitForm(filenames, SubmitForm.SubmitMode.AddComment);
      submitForm.Comments = String.Empty;
      if (submitForm.ShowDialog(Parent) == DialogResult.Cancel)
      {
        return;
      }
      try
      {
        properties.Comment = submitForm.Comments;
        VaultItem commentItem = new VaultItem();
        commentItem.Comment = submitForm.Comments;

        using (new ScopedSecurityContext())
        {
          Vault.Put(properties.Path + "?r" + properties.Revision, commentItem);
        }
        RefreshView();
        UpdateFilePane();
      }
      catch (Exception ex)
      {
        Support.HandleException(ex);
      }
    }

    /// <summary>
    /// Unlike adding, editing targets the transaction ("&lt;path&gt;?t&lt;transaction&gt;"). The
    /// dialog starts with the existing comment, and EditComment is checked again before it opens.
    /// </summary>
    private void historyMenu_EditComment_Click(object sender, EventArgs e)
    {
      using (new ScopedSecurityContext())
      {
        if (!VaultManagerForm.HasPermission(VaultPermissions.EditComment))
        {
          return;
        }

        VaultItem properties = CurrentSelection;
        string[] filenames = new string[] { properties.Path };

        SubmitForm submitForm = new SubmitForm(filenames, SubmitForm.SubmitMode.EditComment);
        submitForm.Comments = properties.Comment;
        if (submitForm.ShowDialog(Parent) == DialogResult.Cancel)
        {
          return;
        }
        try
        {
          VaultItem commentItem = new VaultItem();
          commentItem.Comment = submitForm.Comments;
          Vault.Put(properties.Path + "?t" + properties.Transaction, commentItem);
          RefreshView();
          UpdateFilePane();
        }
        catch (Exception ex)
        {
          Support.HandleException(ex);
        }
      }
    }

    /// <summary>
    /// With no workflow states defined, shows a warning that can open workflow setup, and stops
    /// there. Otherwise it sends the selected items to VaultActions.ChangeState, which calls
    /// HistoryPane_ChangeStateCompleted when done.
    /// </summary>
    private void historyMenu_ChangeState_Click(object sender, EventArgs e)
    {
      ReadOnlyCollection<FileState> states = VaultManagerForm.Instance.WorkflowInterface.GetStates();
      if (states.Count == 0)
      {
        CustomMessageForm messageBox = new CustomMessageForm();
        messageBox.Message = Librarian.Properties.Resources.noStatesDefined;
        messageBox.MessageIcon = MessageBoxIcon.Warning;
        messageBox.AcceptButtonText = Librarian.Properties.Resources.openWorkflowSetup;

        if (messageBox.ShowDialog() == DialogResult.OK)
        {
          VaultManagerForm.Instance.ShowWorkflowSetup();
        }
        return;
      }

      List<VaultItem> selectedVaultItems = new List<VaultItem>();

      foreach (var path in _reportHelper.Selection)
      {
        VaultItem vaultItem = DataManager.GetVaultItem(path);
        selectedVaultItems.Add(vaultItem);
      }

      if (!Actions.CanPotentiallyChangeState(selectedVaultItems))
      {
        return;
      }

      VaultActions.ChangeState(selectedVaultItems,
        new TaskCompletedEventHandler(HistoryPane_ChangeStateCompleted));
    }

    /// <summary>
    /// Refreshes both panes whether or not ex is set. UpdateFilePane needs a row to still be
    /// selected at that point.
    /// </summary>
    void HistoryPane_ChangeStateCompleted(object sender, object[] args, Exception ex)
    {
      RefreshView();
      UpdateFilePane();
    }

    /// <summary>
    /// Rolls back to the selected revision using the newest record's path from GetCurrentPath, not
    /// the selection's path. For example, selecting revision 2 sends "&lt;newest path&gt;?2". The
    /// comment is prefilled with the revision, and a file state ID is passed only if one was
    /// chosen. Both panes refresh even when the rollback throws.
    /// </summary>
    private void historyMenu_Rollback_Click(object sender, EventArgs e)
    {
      if (!Actions.CanPotentiallyRollbackFiles())
      {
        return;
      }

      VaultItem properties = CurrentSelection;
      if (properties != null)
      {
        int revision = properties.Revision;
        string path = GetCurrentPath();

        string[] filenames = new string[] { path };
        string comment = string.Format(Librarian.Properties.Resources.commentRollback, revision);

        SubmitForm submitForm = new SubmitForm(filenames, SubmitForm.SubmitMode.Rollback);
        submitForm.Comments = comment;

        if (submitForm.ShowDialog(Parent) == DialogResult.Cancel)
        {
          return;
        }

        int? fileStateId = null;
        if (submitForm.SelectedFileState != null)
        {
          fileStateId = submitForm.SelectedFileState.Id;
        }

        try
        {
          using (new ScopedSecurityContext())
          {
            Vault.Rollback(path + "?" + revision, submitForm.Comments, fileStateId);
          }
        }
        catch (Exception ex)
        {
          Support.HandleException(ex);
        }

        RefreshView();
        VaultManagerForm.Instance.FilesPane.RefreshView();
      }
    }

    /// <summary>
    /// Toggles comment preview and keeps the button's check mark in step with the grid. Populate
    /// redraws the rows in the new mode.
    /// </summary>
    private void historyPaneToolStrip_Preview_Click(object sender, EventArgs e)
    {
      historyReportControl.PreviewMode = !historyReportControl.PreviewMode;
      historyPaneToolStrip_ViewComments.Checked = historyReportControl.PreviewMode;
      historyReportControl.Populate();
    }
    
    /// <summary>
    /// Fetches every VaultItem.Property value for "&lt;path&gt;?&lt;revision&gt;" and shows them in
    /// a dialog. Only VaultException is handled here.
    /// </summary>
    private void historyMenu_Properties_Click(object sender, EventArgs e)
    {
      using (new ScopedSecurityContext())
      {
        try
        {
          VaultItem selectedItem = CurrentSelection;
          string selectedPath = string.Format("{0}?{1}", selectedItem.Path, selectedItem.Revision);

          IEnumerable<VaultItem.Property> properties = Enum.GetValues(typeof(VaultItem.Property)) as IEnumerable<VaultItem.Property>;
          VaultItem vaultItem = Vault.Get(selectedPath, properties);

          PropertyForm form = new PropertyForm(vaultItem);
          form.ShowDialog();
        }
        catch (VaultException ex)
        {
          Support.HandleException(ex);
        }
      }
    }

    /// <summary>
    /// Remembers the selected row's TransactionID, or null when nothing is selected. Changes made
    /// in code during RestorePreviousSelection are ignored.
    /// </summary>
    private void historyReportControl_SelectionChanged(object sender, EventArgs e)
    {
      if (!_suppressSelectionChangedHandling)
      {
        VaultItem selectedItem = CurrentSelection;
        if (selectedItem == null)
        {
          _lastSelectedTransactionID = null;
        }
        else
        {
          _lastSelectedTransactionID = selectedItem.TransactionID;
        }
      }
    }

    /// <summary>
    /// Shared by double-click and the Open menu item; it needs a selected row. It does nothing for
    /// an expired trial. Published revisions need GetRevision; others need GetAnyRevision. Any
    /// exception is swallowed.
    /// </summary>
    private void OpenSelectedFileRevision()
    {
      if (VaultManagerForm.Instance.IsExpiredTrial)
      {
        return;
      }

      VaultItem item = CurrentSelection;

      string path = string.Format("{0}?{1}", item.Path, item.Revision);

      using (new ScopedSecurityContext())
      {
        try
        {
          FileState state = RepositoryClientSupport.GetCurrentState(path);
          if (Support.IsStatePublished(state))
          {
            if (VaultManagerForm.HasPermission(VaultPermissions.GetRevision))
            {
              OpenVaultItem(item);
            }
          }
          else if (VaultManagerForm.HasPermission(VaultPermissions.GetAnyRevision))
          {
            OpenVaultItem(item);
          }
        }
        catch
        {
          // This operation failed because the pieces weren't available. Don't open and don't tell anyone.
        }
      }
    }

    /// <summary>
    /// Chooses the opener by the file extension, ignoring case. For example, "Labels/a.btw" at
    /// revision 3 goes to BarTender as /AF="Labels/a.btw?3". .btbat files go straight to the batch
    /// maker. .btin and .tl items are passed on as they are. Any other file is fetched again for
    /// that revision with only IsFolder and Name, then handed to the files pane.
    /// </summary>
    private void OpenVaultItem(VaultItem item)
    {
      // items to be opened by BarTender
      List<string> filenames = new List<string>();

      // items to be opened by VaultManager
      List<VaultItem> items = new List<VaultItem>();

      // add the file and its version to either filenames or items
      if (StringUtility.EqualInvariantCultureIgnoreCase(Path.GetExtension(item.Path),
        ".btw"))
      {
        filenames.Add(string.Format("/AF=\"{0}?{1}\"", item.Path, item.Revision));
      }
      else if (StringUtility.EqualInvariantCultureIgnoreCase(Path.GetExtension(item.Path), ".btbat"))
      {
        SeagullAppManager.LaunchBatchMaker(new string[] { string.Format("\"{0}?{1}\"", item.Path, item.Revision) });
      }
      else
      {
        VaultItem itemToOpen;

        if (StringUtility.EqualInvariantCultureIgnoreCase(Path.GetExtension(item.Path),
          ".btin") ||
          StringUtility.EqualInvariantCultureIgnoreCase(Path.GetExtension(item.Path),
          ".tl"))
        {
          itemToOpen = item;
        }
        else
        {
          string path = string.Format("{0}?{1}", item.Path, item.Revision);
          VaultItem.Property[] properties = new VaultItem.Property[] { VaultItem.Property.IsFolder,
                                                                        VaultItem.Property.Name };
          itemToOpen = Vault.Get(path, properties);
        }

        items.Add(itemToOpen);
      }

      // check for permissions and available selection for launching the different applications
      if (filenames.Count > 0)
      {
        SeagullAppManager.LaunchBarTender(filenames.ToArray());
      }
      if (items.Count > 0)
      {
        VaultManagerForm.Instance.FilesPane.OpenNonBartenderFiles(items);
      }
    }

    private void historyReportControl_RowDblClick(object sender, _DReportControlEvents_RowDblClickEvent e)
    {
      OpenSelectedFileRevision();
    }

    private void historyMenu_Open_Click(object sender, EventArgs e)
    {
      OpenSelectedFileRevision();
    }

    /// <summary>
    /// Builds the record key for a transaction, for example "X.btw?t17" for transaction 17. This
    /// differs from the "?r" (revision) and "?" forms used in queries.
    /// </summary>
    private string GetTransactionPath(VaultItem properties)
    {
      return properties.Path + "?t" + properties.Transaction.ToString();
    }
    /// <summary>
    /// Set up the properties of a file model which is to be used as the basis of a vault query.
    /// </summary>
    private void UpdateRequestedProperties()
    {
      // Without a main form there is no DataManager, so nothing is requested.
      if (VaultManagerForm.Instance == null)
      {
        return;
      }

      // Path, Name, TransactionID, Transaction, ModifiedTime, Comment, Revision and Utc are always
      // requested. They supply the record key, the sort, the grouping, the comment preview and
      // selection restore.
      VaultItem requestedProperties = new VaultItem();

      // Default properties needed for the pane
      requestedProperties[VaultItem.Property.Path] = null;
      requestedProperties[VaultItem.Property.Name] = null;
      requestedProperties[VaultItem.Property.TransactionID] = null;
      requestedProperties[VaultItem.Property.Transaction] = null;
      requestedProperties[VaultItem.Property.ModifiedTime] = null;
      requestedProperties[VaultItem.Property.Comment] = null;
      requestedProperties[VaultItem.Property.Revision] = null;
      requestedProperties[VaultItem.Property.Utc] = null;

      // Optional properties are requested only for visible columns, matching ApplyChanges, which
      // writes empty strings for hidden ones.
      if (_columnAction.Visible)
      {
        requestedProperties[VaultItem.Property.Action] = null;
        requestedProperties[VaultItem.Property.ActionNumber] = null;
      }
      if (_columnUser.Visible)
      {
        requestedProperties[VaultItem.Property.UserName] = null;
        requestedProperties[VaultItem.Property.UserFullName] = null;
        requestedProperties[VaultItem.Property.UserExternal] = null;
        requestedProperties[VaultItem.Property.UserGroupId] = null;
      }
      if (_columnState.Visible)
      {
        requestedProperties[VaultItem.Property.CurrentState] = null;
      }
      if (_columnComputer.Visible)
      {
        requestedProperties[VaultItem.Property.Computer] = null;
      }

      DataManager.SetRequestedProperties(ItemType.History, requestedProperties);
    }

    /// <summary>
    /// Hide, drop, visible, show and sort changes update the requested property set. Only show and
    /// sort also trigger a reload, so a newly shown column gets data.
    /// </summary>
    private void historyReportControl_ColumnOrderChangedEx(object sender, _DReportControlEvents_ColumnOrderChangedExEvent e)
    {
      if ((e.reason & (XTPReportColumnOrderChangedReason.xtpGridOrderChangedHide | XTPReportColumnOrderChangedReason.xtpGridOrderChangedDrop |
          XTPReportColumnOrderChangedReason.xtpGridOrderChangedVisible | XTPReportColumnOrderChangedReason.xtpGridOrderChangedShow |
          XTPReportColumnOrderChangedReason.xtpGridOrderChangedSort)) != 0)
      {
        UpdateRequestedProperties();
      }

      if ((e.reason & (XTPReportColumnOrderChangedReason.xtpGridOrderChangedShow |
        XTPReportColumnOrderChangedReason.xtpGridOrderChangedSort)) != 0)
      {
        RefreshView();
      }
    }
    #endregion
  }
}
