/*
 * Shows the files of one vault directory in a report control and runs the file commands of its
 * context menu. SetCurrentDirectory and RefreshView ask the shared data manager to load a
 * directory. ApplyChanges later feeds the resulting add, change and delete notices into UpdateFile
 * and the record helper, then reselects the remembered files. Selection changes are stored in
 * _lastSelectedFileNames and, after a short wait on a pool thread, passed to the history pane.
 * Before a menu opens, UpdateMenuItems enables each command from one batched permission query; the
 * click handlers then start vault actions whose completion callback re-reads and redraws the
 * affected rows. Cut and copy marks, paste sources and drag data are shared with other panes
 * through CopyPasteTracker and DragTracker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using AxXtremeReportControl;
using XtremeReportControl;

using Librarian.Properties;
using Seagull.BtSystem.Support;
using Seagull.Framework.Utility;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using Seagull.Librarian.Core.Drawing;
using Seagull.Librarian.Refresh;

using Seagull.Security;

using FileDialog = Seagull.Librarian.FileDialog;
using FileSecurityQuery = Seagull.Security.SecurityManager.FileSecurityQuery;

namespace Librarian.Files
{
	/// <summary>
	/// Rows are keyed by vault path: AddRecord, FindRecord and DeleteRecord take item.Path, and
	/// Record.Tag is read back as that path string. Most path comparisons here ignore case under
	/// the invariant culture.
	/// </summary>
	public class FilePane : UserControl
	{
		/// <summary>
		/// An icon index is the base index ImageManager gives for an extension, with exactly one of
		/// these bits ORed in, so each extension has four related indexes. GetIconIndexForItemState
		/// registers all four together and switches on these exact values, so a state must be
		/// passed as a single flag, never a combination.
		/// </summary>
		private const int dimmedIconBitFlag = 1 << 16;
		private const int checkedIconBitFlag = 1 << 20;
		private const int lockedIconBitFlag = 1 << 24;

		/// <summary>
		/// Key for the integration-file argument built in OpenNonBartenderFiles, giving for example
		/// IntegrationFile="folder/a.tl?3".
		/// </summary>
		private static readonly string CommandLine_IntegrationFile = "IntegrationFile";

		/// <summary>
		/// Cell position of each column in a record. UpdateFile adds cells in exactly this order
		/// and UpdateRecord reads them back by these indexes, so both must change together with the
		/// Columns.Add calls in InitializeView.
		/// </summary>
		private static class ColumnIndex
		{
			public const int Name = 0;
			public const int Revision = 1;
			public const int Size = 2;
			public const int State = 3;
			public const int Modified = 4;
			public const int ModifiedBy = 5;
			public const int Computer = 6;
			public const int Comment = 7;
		}

		/// <summary>
		/// Bit masks written to FileSecurityQuery.requested and tested against
		/// FileSecurityQuery.allowed. Potential asks for the rename, read and write bits at once,
		/// so one query per path answers every check UpdateMenuItems makes.
		/// </summary>
		private static class FilePermissions
		{
			public const uint List = 1u;
			public const uint Write = 2u;
			public const uint Read = 8u;
			public const uint Rename = 262144u;
			public const uint Potential = Rename | Read | Write;
		}

		/// <summary>
		/// Accumulated with |= over the files being opened. Both equals Published | Unpublished, so
		/// OpenSelectedFiles ends up with one of four values; None matches no case in its switches,
		/// so it opens nothing and shows no error.
		/// </summary>
		[Flags]
		private enum PublishedStates : int
		{
			None = 0,
			Unpublished = 1,
			Published = 2,
			Both = 3,
		}

		public const string ViewSectionName = "FilePane";

		/// <summary>
		/// Wraps fileReportControl; the string type argument is the vault path each record is keyed
		/// by.
		/// </summary>
		private readonly Controls.ReportControlHelper<string> _reportHelper;
		/// <summary>
		/// One dialog shared by get, check-out and check-in. Any property a caller does not set
		/// keeps the value the previous caller left, so each caller resets the ones it depends on,
		/// such as FileNames, DefaultExt and SelectOnlyDirectories.
		/// </summary>
		private FileDialog _fileDialog;
		/// <summary>
		/// Separate Open item built once for the main menu bar. fileMenu_Open itself stays in the
		/// context menu; this item copies its state and calls the same click handler.
		/// </summary>
		private ToolStripMenuItem _mainMenuBarOpen;

		/// <summary>
		/// Set while RestoreLastSelection selects rows from code, so the selection events it
		/// triggers do not overwrite the remembered selection or queue another history update.
		/// </summary>
		private bool _suppressSelectionChangedHandling;
		private string _currentDirectory;
		/// <summary>
		/// Paths the user last selected, kept so RestoreLastSelection can reselect them after the
		/// rows are rebuilt. Cleared when the directory changes.
		/// </summary>
		private List<string> _lastSelectedFileNames = new List<string>();
		/// <summary>
		/// Guards _firstSelectedPath, which the UI thread writes and DoRefreshDelay reads on a pool
		/// thread.
		/// </summary>
		private object _selectionLock = new object();
		private string _lastFocusedFileName;
		/// <summary>
		/// Newest first-selected path. DoRefreshDelay compares it with the path it was queued for,
		/// so only the latest selection reaches the history pane.
		/// </summary>
		private string _firstSelectedPath;

		private ReportColumn _columnName;
		private ReportColumn _columnRevision;
		private ReportColumn _columnSize;
		private ReportColumn _columnModified;
		private ReportColumn _columnModifiedBy;
		private ReportColumn _columnComputer;
		private ReportColumn _columnComment;
		private ReportColumn _columnState;
		/// <summary>
		/// File whose name is being edited in place. RenameFile sets it and
		/// fileReportControl_ValueChanged reads the old name from it.
		/// </summary>
		private VaultItem _renamedItem;

		private Random _random = new Random();
		/// <summary>
		/// Copy of fileMenu's items in designer order, taken in the constructor. AddMenuItems and
		/// toolStripMenuItem_DropDownClosed move items out of fileMenu and back, and they loop over
		/// this array because fileMenu.Items changes while items are borrowed.
		/// </summary>
		private ToolStripItem[] _menuItems = null;

		private IContainer components;
		private AxReportControl fileReportControl;
		private ContextMenuStrip fileMenu;
		private ToolStripMenuItem fileMenu_GetFile;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem fileMenu_Rename;
		private ToolStripMenuItem fileMenu_Delete;
		private ToolStripMenuItem fileMenu_CheckOut;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem fileMenu_UndoCheckOut;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem fileMenu_Fields;
		private ToolStripMenuItem fileMenu_CheckIn;
		private ToolStripMenuItem fileMenu_Undelete;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem fileMenu_ChangeState;
		private ToolStripMenuItem fileMenu_Properties;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem fileMenu_AddComment;
		private ToolStripMenuItem fileMenu_Add;
		private ToolStripMenuItem fileMenu_Open;
		private ToolStripMenuItem fileMenu_Purge;
		private ToolStripMenuItem editMenu_Cut;
		private ToolStripMenuItem editMenu_Copy;
		private ToolStripMenuItem editMenu_Paste;
		private ToolStripSeparator editMenu_SelectAll_Seperator;
		private ToolStripMenuItem editMenu_SelectAll;
		private ToolStripMenuItem fileMenu_EmbeddedRevisionLog;

		/// <summary>
		/// The order matters. InitializeComponent creates fileMenu and fileReportControl, the item
		/// snapshot has to be taken before any item is moved, and InitializeView needs
		/// _reportHelper to exist.
		/// </summary>
		public FilePane()
		{
			InitializeComponent();
			_menuItems = new ToolStripItem[fileMenu.Items.Count];
			fileMenu.Items.CopyTo(_menuItems, 0);

			_reportHelper = new Librarian.Controls.ReportControlHelper<string>(fileReportControl);
			_fileDialog = new FileDialog();

			InitializeView();
		}

		/// <summary>
		/// Builds a new list on each read by resolving every selected path through the data
		/// manager. Callers that need it several times read it into a local once. With no selection
		/// the list is empty.
		/// </summary>
		public List<VaultItem> CurrentSelection
		{
			get
			{
				var items = new List<VaultItem>();
				foreach (string s in _reportHelper.Selection)
				{
					items.Add(DataManager.GetVaultItem(s));
				}

				return items;
			}
		}

		/// <summary>
		/// Looked up through VaultManagerForm.Instance on every access, so it can only be used once
		/// the main form exists.
		/// </summary>
		private Seagull.Librarian.Refresh.DataManager DataManager
		{
			get
			{
				return VaultManagerForm.Instance.DataManager;
			}
		}

		/// <summary>
		/// Adds the eight columns using the ColumnIndex values as item indexes, shows the first
		/// five and sorts by name. The Name column cannot be removed, so the cell that carries the
		/// icon and the rename edit is always there. Hooking ColumnOrderChangedEx lets column
		/// changes adjust the fetched properties and reload.
		/// </summary>
		public void InitializeView()
		{
			_columnName = fileReportControl.Columns.Add(
					ColumnIndex.Name,
					Resources._Name,
					30,
					true);
			_columnRevision = fileReportControl.Columns.Add(
					ColumnIndex.Revision,
					Resources._Revsion,
					15,
					true);
			_columnSize = fileReportControl.Columns.Add(
					ColumnIndex.Size,
					Resources._Size,
					15,
					true);
			_columnState = fileReportControl.Columns.Add(
					ColumnIndex.State,
					Resources._State,
					30,
					true);
			_columnModified = fileReportControl.Columns.Add(
					ColumnIndex.Modified,
					Resources._LastModified,
					25,
					true);
			_columnModifiedBy = fileReportControl.Columns.Add(
					ColumnIndex.ModifiedBy,
					Resources._LastModifiedBy,
					25,
					true);
			_columnComputer = fileReportControl.Columns.Add(
					ColumnIndex.Computer,
					Resources._Computer,
					10,
					true);
			_columnComment = fileReportControl.Columns.Add(
					ColumnIndex.Comment,
					Resources._Comment,
					100,
					true);

			_columnName.Visible = true;
			_columnSize.Visible = true;
			_columnRevision.Visible = true;
			_columnState.Visible = true;
			_columnModified.Visible = true;
			_columnModifiedBy.Visible = false;
			_columnComputer.Visible = false;
			_columnComment.Visible = false;

			_columnName.AllowRemove = false;
			fileReportControl.SortOrder.Add(_columnName);
			fileReportControl.ColumnOrderChangedEx += new AxXtremeReportControl._DReportControlEvents_ColumnOrderChangedExEventHandler(fileReportControl_ColumnOrderChangedEx);

			_reportHelper.AttachContextMenu(fileMenu);
			_reportHelper.InitializeFieldsMenu(fileMenu_Fields, Properties.Resources._FileFields);
			_reportHelper.AddIcon(4);
			_reportHelper.AddIcon(5);

			// Manual OLE drop mode, together with the OLEDragOver handler that sets the effect to
			// 0, refuses drops onto the list while the control still allows internal drag.
			fileReportControl.OLEDropMode = OLEDropConstants.xtpOLEDropManual;
			fileReportControl.EnableDragDrop(
				Identity.Product.Name + ":DragDrop",
				XTPReportDragDrop.xtpReportAllowDrop | XTPReportDragDrop.xtpReportAllowDrag);
			// An empty directory shows a blank list instead of the control's default text.
			fileReportControl.PaintManager.NoItemsText = "";
		}

		/// <summary>
		/// Opens an XML property exchange for loading (true) and applies it to the report only when
		/// LoadViewProperties found saved settings for this view, so the InitializeView defaults
		/// stay in place otherwise.
		/// </summary>
		public void LoadView(string viewName)
		{
			var rcgs = new ReportControlGlobalSettings();
			var pex = rcgs.CreatePropExchange();
			pex.CreateAsXML(true, ViewSectionName);

			if (ViewSettings.LoadViewProperties(viewName, ViewSectionName, pex))
			{
				_reportHelper.DoPropExchange(pex);
			}
		}

		/// <summary>
		/// Mirror of LoadView: the exchange is opened for writing (false), the helper writes the
		/// current layout into it, and the result is stored under the same section name.
		/// </summary>
		public void SaveView(string viewName)
		{
			var rcgs = new ReportControlGlobalSettings();
			var pex = rcgs.CreatePropExchange();
			pex.CreateAsXML(false, ViewSectionName);
			_reportHelper.DoPropExchange(pex);
			ViewSettings.SaveViewProperties(viewName, ViewSectionName, pex);
		}

		/// <summary>
		/// Does nothing when the directory is the same ignoring case, so repeated calls do not
		/// clear the list. On a change, the remembered selection is dropped first so the next
		/// ApplyChanges does not try to reselect files from the old folder. The rows and the cached
		/// file items are then cleared, the data manager is pointed at the new path and a reload is
		/// requested. The history pane is emptied because no file is selected yet.
		/// </summary>
		public void SetCurrentDirectory(string directory)
		{
			if (!StringUtility.EqualInvariantCultureIgnoreCase(directory, _currentDirectory))
			{
				_currentDirectory = directory;
				_lastSelectedFileNames.Clear();
				_lastFocusedFileName = null;

				ClearFiles(true);
				DataManager.SetFilesPath(_currentDirectory);
				VaultManagerForm.Instance.UpdateAddressBar(directory);
				RefreshView();
				VaultManagerForm.Instance.HistoryPane.SetCurrentFile(null);
			}
		}

		/// <summary>
		/// Lets callers refresh without knowing whether the directory changed. A different path
		/// goes through SetCurrentDirectory, which clears before it reloads; the same path only
		/// reloads.
		/// </summary>
		public void RefreshView(string directory)
		{
			if (!StringUtility.EqualInvariantCultureIgnoreCase(directory, _currentDirectory))
			{
				SetCurrentDirectory(directory);
			}
			else
			{
				RefreshView();
			}
		}

		/// <summary>
		/// Applies one refresh notice from the data manager. Notices for other directories are
		/// ignored. A Delete of the directory itself empties the list and the history. Otherwise
		/// each file entry is applied in turn: Add and Change go through UpdateFile, Delete removes
		/// the row by path. Populate then redraws once for the whole batch, and the previous
		/// selection is put back.
		/// </summary>
		public void ApplyChanges(RefreshChange<VaultItem> change)
		{
			if (change == null)
			{ return; }

			if (!StringUtility.EqualInvariantCultureIgnoreCase(change.Path, _currentDirectory))
			{ return; }

			if (change.ChangeType == ChangeType.Delete)
			{
				ClearFiles(false);
				VaultManagerForm.Instance.HistoryPane.ClearHistory(false);
			}
			else
			{
				// Populate also runs for a batch with no items while the helper reports
				// IsUpdating.
				if (change.Items.Count > 0 || _reportHelper.IsUpdating)
				{
					foreach (var refreshItem in change.Items)
					{
						var item = refreshItem.Data;
						switch (refreshItem.ChangeType)
						{

							case ChangeType.Add:
							case ChangeType.Change:
								UpdateFile(item);
								break;

							case ChangeType.Delete:
								_reportHelper.DeleteRecord(item.Path);
								break;

							default:
								break;
						}
					}
					// One Populate after the loop, rather than one per item, keeps a large batch
					// to a single rebuild.
					_reportHelper.Populate();
				}
				// Runs even when the notice carried no items, so a refresh without file changes
				// still reselects the files.
				RestoreLastSelection();
			}
		}

		/// <summary>
		/// For each remembered path, scans the rows for the first one whose Tag matches ignoring
		/// case. The focused row is the match for _lastFocusedFileName, or the first matched row
		/// when that file is gone. Example: a.btw and b.txt were selected with b.txt focused, and a
		/// refresh removed a.btw; rows then holds only b.txt and it is focused. The history pane
		/// follows the focused file.
		/// </summary>
		private void RestoreLastSelection()
		{
			if (_lastSelectedFileNames.Count == 0)
			{ return; }

			List<ReportRow> rows = new List<ReportRow>();
			ReportRow focusedNew = null;
			foreach (var s in _lastSelectedFileNames)
			{
				foreach (ReportRow row in fileReportControl.Rows)
				{
					if (row.Record != null)
					{
						var path = row.Record.Tag as string;
						if (StringUtility.EqualInvariantCultureIgnoreCase(s, path))
						{
							rows.Add(row);
							if (focusedNew == null && !string.IsNullOrEmpty(_lastFocusedFileName) && StringUtility.EqualInvariantCultureIgnoreCase(path, _lastFocusedFileName))
							{
								focusedNew = row;
							}
							// Leaves only the row scan and goes on to the next remembered path.
							break;
						}
					}
				}
			}

			if (rows.Count > 0)
			{
				if (focusedNew == null)
				{ focusedNew = rows[0]; }

				string pathNew = focusedNew.Record.Tag as string;
				if (pathNew != null)
				{ VaultManagerForm.Instance.HistoryPane.SetCurrentFile(pathNew); }

				// The flag stops the selection events raised by SelectRows from replacing
				// _lastSelectedFileNames and queuing another history update.
				_suppressSelectionChangedHandling = true;
				_reportHelper.SelectRows(rows, focusedNew);
				Thread.Sleep(100);
				_suppressSelectionChangedHandling = false;
			}
		}

		/// <summary>
		/// Adds or refreshes one file's row. An existing record goes to UpdateRecord. A new one
		/// gets its cells in ColumnIndex order; cells of hidden columns get 0, an empty string or
		/// DateTime.MinValue so the later indexes still line up, and UpdateRecord updates visible
		/// columns only. The size cell shows readable text but sorts by the raw byte count through
		/// SortPriority.
		/// </summary>
		public void UpdateFile(VaultItem item)
		{
			var record = _reportHelper.FindRecord(item.Path);
			if (record != null)
			{
				UpdateRecord(record, item);
				return;
			}

			record = _reportHelper.AddRecord(item.Path);

			var recordItem = record.AddItem(item.Name);

			if (item.Locked)
			{
				// Determine which icon to use
				recordItem.Icon = IsCutFile(item) ? GetDimmedIconIndexForItem(item.Name) : GetCheckedIconIndexForItem(item.Name);

				// The tooltip is built from the resource text and the item's DomainUserName.
				recordItem.Tooltip = string.Format(Properties.Resources.filePaneItemToolTip, item.DomainUserName);
			}
			else
			{
				// If item is not locked, determine which icon to use - locked, cut or dimmed.				
				recordItem.Icon = IsCutFile(item) ? GetDimmedIconIndexForItem(item.Name) : (item.IsDeleted ? GetDimmedIconIndexForItem(item.Name) : GetLockedIconIndexForItem(item.Name));
			}

			// Cells after Name follow ColumnIndex order; the Visible test decides only whether the
			// real value or a filler is stored.
			record.AddItem(_columnRevision.Visible ? item.Revision : 0);
			if (_columnSize.Visible)
			{
				var sizeItem = record.AddItem(Utility.ToHumanReadableBytes(item.Size));
				sizeItem.SortPriority = item.Size;
			}
			else
			{
				record.AddItem(0);
			}
			record.AddItem(_columnState.Visible ? item.State : string.Empty);
			record.AddItem(_columnModified.Visible ? item.ModifiedTime : DateTime.MinValue);
			record.AddItem(_columnModifiedBy.Visible ? VaultManagerForm.GetUserNameFormat(item) : string.Empty);
			record.AddItem(_columnComputer.Visible ? item.Computer : string.Empty);
			record.AddItem(_columnComment.Visible ? item.Comment : string.Empty);

			_reportHelper.RecordChanged(record);
		}

		/// <summary>
		/// Finds the record by path and updates it; a null item is ignored.
		/// </summary>
		private void UpdateRecord(VaultItem item)
		{
			if (item == null)
			{
				return;
			}

			UpdateRecord(_reportHelper.FindRecord(item.Path), item);
		}

		/// <summary>
		/// Updates cells of visible columns only, each through UpdateItemValue, so unchanged values
		/// do not mark the record. The Name icon is then worked out by the same rules as
		/// UpdateFile: a cut file is dimmed; a locked file gets the checked variant and the
		/// tooltip; otherwise a deleted file is dimmed and the rest get the lockedIconBitFlag
		/// variant. Icon and tooltip are written only when the index differs, and RedrawChanges
		/// runs once at the end.
		/// </summary>
		private void UpdateRecord(ReportRecord record, VaultItem item)
		{
			UpdateItemValue(record[ColumnIndex.Name], item.Name);
			if (_columnState.Visible)
			{ UpdateItemValue(record[ColumnIndex.State], item.State); }
			if (_columnComment.Visible)
			{ UpdateItemValue(record[ColumnIndex.Comment], item.Comment); }
			if (_columnRevision.Visible)
			{ UpdateItemValue(record[ColumnIndex.Revision], item.Revision); }
			if (_columnModified.Visible)
			{ UpdateItemValue(record[ColumnIndex.Modified], item.ModifiedTime); }
			if (_columnModifiedBy.Visible)
			{ UpdateItemValue(record[ColumnIndex.ModifiedBy], VaultManagerForm.GetUserNameFormat(item)); }
			if (_columnComputer.Visible)
			{ UpdateItemValue(record[ColumnIndex.Computer], item.Computer); }
			if (_columnSize.Visible)
			{
				var sizeItem = record[ColumnIndex.Size];
				// SortPriority is reset only when the size text changed, keeping the sort value in
				// step with the shown text.
				if (UpdateItemValue(sizeItem, Utility.ToHumanReadableBytes(item.Size)))
				{ sizeItem.SortPriority = item.Size; }
			}

			var nameItem = record[ColumnIndex.Name];

			// See if item is cut item
			bool isCutFile = IsCutFile(item);

			// If item is locked, use checked icon. Otherwise, determine which icon to use - cut, locked, or dimmed.
			if (item.Locked)
			{
				int index;

				// Decide which icon based on whether file is cut
				if (isCutFile)
				{
					index = GetDimmedIconIndexForItem(item.Name);
				}
				else
				{
					index = GetCheckedIconIndexForItem(item.Name);
				}

				if (nameItem.Icon != index)
				{
					nameItem.Icon = index;
					nameItem.Tooltip = string.Format(Properties.Resources.filePaneItemToolTip, item.DomainUserName);
					_reportHelper.RecordChanged(record);
				}
			}
			else
			{
				// Decide which icon based on whether file is cut or deleted
				int index;
				if (isCutFile)
				{
					index = GetDimmedIconIndexForItem(item.Name);
				}
				else
				{
					index = item.IsDeleted ? GetDimmedIconIndexForItem(item.Name) : GetLockedIconIndexForItem(item.Name);
				}

				if (nameItem.Icon != index)
				{
					nameItem.Icon = index;
					// Clearing the tooltip removes text left over from an earlier locked state.
					nameItem.Tooltip = "";
					_reportHelper.RecordChanged(record);
				}
			}

			_reportHelper.RedrawChanges();
		}

		/// <summary>
		/// True only while a Cut is pending and the tracker holds a file list that contains this
		/// path. A folder cut puts a TreeNode in the tracker, so the cast gives null and no file is
		/// dimmed. Paths are compared with ==, which is exact and case-sensitive.
		/// </summary>
		private bool IsCutFile(VaultItem item)
		{
			bool result = false;
			if (CopyPasteTracker.Operation == CopyPasteTracker.OperationType.Cut)
			{
				var list = CopyPasteTracker.Object as List<VaultItem>;
				if (list != null)
				{
					foreach (VaultItem thisVaultItem in list)
					{
						if (item.Path == thisVaultItem.Path)
						{
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the value only when it differs from the stored one, compared with Equals on the
		/// stored value, so a boxed 3 equals a new boxed 3 and nothing is marked. Null to null is
		/// no change; null to a value, or a value to null, is a change. A missing cell returns
		/// false. UpdateRecord uses the result to refresh the size SortPriority only together with
		/// its text.
		/// </summary>
		private bool UpdateItemValue(ReportRecordItem recordItem, object value)
		{
			if (recordItem == null)
			{ return false; }

			bool result = false;
			if (recordItem.Value == null)
			{
				if (value != null)
				{ result = true; }
			}
			else if (!recordItem.Value.Equals(value))
			{
				result = true;
			}
			if (result)
			{ 
				recordItem.Value = value;
				_reportHelper.RecordChanged(recordItem.Record);
			}

			return result;
		}

		/// <summary>
		/// Empties the rows, the data manager's cached file items and the history pane; the flag is
		/// passed on to DeleteAllRecords.
		/// </summary>
		public void ClearFiles(bool showProgressMessage)
		{
			_reportHelper.DeleteAllRecords(showProgressMessage);
			DataManager.Clear(ItemType.File);
			VaultManagerForm.Instance.HistoryPane.ClearHistory(false);
		}

		/// <summary>
		/// Replaces the remembered selection with a single file, so the next ApplyChanges selects
		/// and focuses that file once its row exists.
		/// </summary>
		public void SetLastSelectedFile(string filename)
		{
			_lastSelectedFileNames.Clear();
			_lastSelectedFileNames.Add(filename);
			_lastFocusedFileName = filename;
		}

		private int GetCheckedIconIndexForItem(string itemName)
		{
			return GetIconIndexForItemState(itemName, checkedIconBitFlag);
		}

		private int GetDimmedIconIndexForItem(string itemName)
		{
			return GetIconIndexForItemState(itemName, dimmedIconBitFlag);
		}

		private int GetLockedIconIndexForItem(string itemName)
		{
			return GetIconIndexForItemState(itemName, lockedIconBitFlag);
		}

		/// <summary>
		/// Gets the base icon index for the file's extension from ImageManager. When that icon was
		/// not known yet, all four variants are registered with the helper in one call. Example: if
		/// the base index is 7, the dimmed variant is 7 | (1 &lt;&lt; 16) = 65543. A state that is
		/// not exactly one of the three flags returns 0.
		/// </summary>
		private int GetIconIndexForItemState(string itemName, int state)
		{
			int index = 0;

			// Does IconManager have this?
			bool existed;

			int iconNormal = (int)ImageManager.GetIconIndex(Path.GetExtension(itemName), 4, out existed);
			int dimmedIcon = iconNormal | dimmedIconBitFlag;
			int checkedIcon = iconNormal | checkedIconBitFlag;
			int lockedIcon = iconNormal | lockedIconBitFlag;

			if (!existed)
			{
				_reportHelper.AddSmallIcon(iconNormal, lockedIcon, dimmedIcon, checkedIcon);
			}

			switch (state)
			{
				case dimmedIconBitFlag:
					index = dimmedIcon;
					break;

				case checkedIconBitFlag:
					index = checkedIcon;
					break;

				case lockedIconBitFlag:
					index = lockedIcon;
					break;
			}
			return index;
		}

		/// <summary>
		/// Replays an empty selection for other code. Only when no row is selected does it run the
		/// handler with null arguments, which clears the history pane and the remembered selection,
		/// and it also resets the address bar to the directory.
		/// </summary>
		internal void fileReportControl_SelectionChangedSimulated()
		{
			if (fileReportControl.SelectedRows.Count == 0)
			{
				fileReportControl_SelectionChanged(null, null);
				VaultManagerForm.Instance.UpdateAddressBar(_currentDirectory);
			}
		}

		/// <summary>
		/// Ignored while RestoreLastSelection is selecting. With a selection, the first path is
		/// stored under the lock and a pool thread is queued to pass it to the history pane after a
		/// wait; with none, the history is cleared at once. In both cases the remembered selection
		/// is replaced by the current paths, and with exactly one selected row its Tag becomes the
		/// focused file.
		/// </summary>
		private void fileReportControl_SelectionChanged(object sender, EventArgs e)
		{
			if (!_suppressSelectionChangedHandling)
			{
				var paths = _reportHelper.Selection;
				if (paths != null && paths.Count > 0)
				{
					// Communicate the selected path
					bool lockTaken = false;
					try
					{
						Monitor.Enter(_selectionLock, ref lockTaken);
						_firstSelectedPath = paths[0];

					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(_selectionLock);
						}
					}

					// Passing the path as state lets DoRefreshDelay see whether a newer selection
					// replaced it during the wait, so quick moves through the list update the
					// history only once.
					ThreadPool.QueueUserWorkItem(new WaitCallback(DoRefreshDelay), _firstSelectedPath);
				}
				else
				{
					VaultManagerForm.Instance.HistoryPane.ClearHistory(false);
				}
				_lastSelectedFileNames.Clear();
				foreach (string s in paths)
				{
					_lastSelectedFileNames.Add(s);
				}

				// Keep track of the focused record, if there is one
				if (paths.Count == 1)
				{ 
					var record = fileReportControl.FocusedRow.Record;
					if (record != null)
					{ _lastFocusedFileName = record.Tag as string; }
				}
			}
		}

		/// <summary>
		/// Runs on a pool thread. It waits 200 ms, then under the lock compares the latest first
		/// path with the one it was queued for, and only on a match posts SetCurrentFile to the UI
		/// thread with BeginInvoke, because the history pane is a control. Example: selecting a
		/// then b within 200 ms queues two waits; a's wait finds b stored and does nothing, and b's
		/// wait updates the history.
		/// </summary>
		private void DoRefreshDelay(object state)
		{
			Thread.Sleep(200);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_selectionLock, ref lockTaken);
				if (StringUtility.EqualInvariantCultureIgnoreCase(_firstSelectedPath, state as string))
				{
					BeginInvoke(new DelegateString(VaultManagerForm.Instance.HistoryPane.SetCurrentFile), _firstSelectedPath);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(_selectionLock);
				}
			}
		}

		/// <summary>
		/// Cancels the opening when the main form reports the data is not populated, or when
		/// UpdateMenuItems finds no enabled command, so an empty menu is never shown.
		/// </summary>
		private void fileMenu_Opening(object sender, CancelEventArgs e)
		{
			if (!VaultManagerForm.Instance.EnforcePopulated())
			{
				e.Cancel = true;
				return;
			}
			if (!UpdateMenuItems(true))
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Fills a main-menu drop-down with the pane's commands. The state is computed with
		/// contextMenu false, so disabled items stay visible and shortcut keys show. Open is added
		/// as the separate menu-bar item mirroring fileMenu_Open; Cut, Copy, Paste, Select All and
		/// their separator stay in fileMenu; every other available item is moved out of fileMenu.
		/// The DropDownClosed handler moves them back.
		/// </summary>
		public void AddMenuItems(ToolStripMenuItem menuItem)
		{
			UpdateMenuItems(false);
			foreach (var i in this._menuItems)
			{
				// Compared by reference to find the context-menu Open item.
				if ((i as ToolStripMenuItem) == this.fileMenu_Open)
				{
					if (_mainMenuBarOpen == null)
					{ _mainMenuBarOpen = new ToolStripMenuItem(i.Text, i.Image, this.fileMenu_Open_Click, i.Name); }
					_mainMenuBarOpen.Available = i.Available;
					_mainMenuBarOpen.Enabled = i.Enabled;
					menuItem.DropDownItems.Add(_mainMenuBarOpen);
				}
				else if ((i != editMenu_Cut) && (i != editMenu_Copy) && (i != editMenu_Paste) && (i != editMenu_SelectAll_Seperator) && (i != editMenu_SelectAll))
				{
					if (i.Available)
					{ fileMenu.Items.Remove(i); menuItem.DropDownItems.Add(i); }
				}
			}

			menuItem.DropDownClosed += new EventHandler(toolStripMenuItem_DropDownClosed);
		}

		/// <summary>
		/// Takes every snapshot item from whichever strip owns it and re-adds it to fileMenu in
		/// snapshot order, which brings back the designer order. The handler then unhooks itself so
		/// repeated openings do not stack handlers.
		/// </summary>
		void toolStripMenuItem_DropDownClosed(object sender, EventArgs e)
		{
			foreach (var i in this._menuItems)
			{
				i.Owner.Items.Remove(i);
				this.fileMenu.Items.Add(i);
			}
			// Under Mono an item gets its place in fileMenu only when the menu is laid out; the File
			// menu item whose click closed the menu still needs it when that click ends.
			this.fileMenu.PerformLayout();

			var mi = sender as ToolStripMenuItem;
			mi.DropDownClosed -= new EventHandler(toolStripMenuItem_DropDownClosed);
		}


		/// <summary>
		/// Sets Enabled on every command for the current selection and returns whether any command
		/// is enabled. GUI error messages are suppressed because only permission checks run here.
		/// The tracker's object is passed as a TreeNode, which is null for a file list, to the
		/// paste-location test. With no selection only Add and Paste can be enabled, and only when
		/// the current directory passes the permission check and is not deleted.
		/// </summary>
		private bool UpdateMenuItems(bool contextMenu)
		{
			using (var scope = new ScopedSecurityContext(ScopedSecurityContext.UISuppression.GUIErrorsDisabled))
			{
				var selected = this.CurrentSelection;
				IVaultSecurityContext security = VaultSecurityContext.Instance;

				bool canPaste = false;
				if (CopyPasteTracker.CanPaste)
				{
					if (CopyPasteTracker.Object != null)
					{
						string currentDirectory = VaultManagerForm.Instance.DirectoryPane.SelectedDirectory;
						var tn = CopyPasteTracker.Object as TreeNode;
						canPaste = VaultManagerForm.CopyPasteIsValidFolderLocation(tn, currentDirectory);
					}
				}

				if (selected == null || selected.Count == 0)
				{
					foreach (var i in this._menuItems)
					{
						i.Enabled = false;
					}

					if (security.HasPermissions(_currentDirectory, FileSystemPermission.SynchronizeChangeAccessControlPermissions, SecurityPermission.None, null, null, null, true))
					{
						if (!Vault.Get(_currentDirectory, VaultItem.Property.Deleted).IsDeleted)
						{
							fileMenu_Add.Enabled = true;

							if (canPaste) { editMenu_Paste.Enabled = true; }
						}
					}

					UpdateAvailability(_menuItems, contextMenu);

					// When nothing is enabled, Add is still made visible, yet false is returned,
					// so the context menu is cancelled.
					bool actionAvailable = _menuItems.Any(i => { return i.Enabled; });
					if (!actionAvailable)
					{ fileMenu_Add.Visible = true; }

					return actionAvailable;
				}

				// The first query is for the current directory and the rest are one per selected
				// file, each asking for the Potential bits. After the call each query's allowed
				// bits are read, which is why queries[0] stands for the directory and Skip(1) for
				// the files.
				var queries = new List<SecurityManager.FileSecurityQuery>
				{
					new SecurityManager.FileSecurityQuery { path = this._currentDirectory, requested = FilePermissions.Potential }
				};
				foreach (var s in selected)
				{
					FileSecurityQuery query = new FileSecurityQuery();
					query.path = s.Path;
					query.requested = FilePermissions.Potential;
					queries.Add(query);
				}

				var potentialPermissions = new List<SecurityPermission> {
					SecurityPermission.List,
					SecurityPermission.ChangeOwner,
					SecurityPermission.ArbitraryMove,
					SecurityPermission.Purge
				};

				VaultSecurityExtraDetails extra = new VaultSecurityExtraDetails();
				// One batched call covers the directory, every file and the four global
				// permissions. potential then holds both the potential and the allowed global
				// permissions, so a Contains test accepts either.
				security.HasPermissions(null, 0, SecurityPermission.None, queries, potentialPermissions, extra, true);
				var allowed = extra.allowed;
				var potential = extra.potential;
				potential.AddRange(allowed);
				var selectedItemQueries = queries.Skip(1);
				bool canPurge = potential.Contains(SecurityPermission.Purge);
				// Each command needs the global permission and the matching bit on every selected
				// file. One file lacking Read disables Open, Get and Copy for the whole selection.
				bool canOpenFiles = potential.Contains(SecurityPermission.List) && !selectedItemQueries.Any(i => (i.allowed & FilePermissions.Read) == 0);
				bool canCheckOutFiles = potential.Contains(SecurityPermission.ChangeOwner) && !selectedItemQueries.Any(i => (i.allowed & FilePermissions.Write) == 0);
				bool canArbitraryMove = potential.Contains(SecurityPermission.ArbitraryMove) && !selectedItemQueries.Any(i => (i.allowed & FilePermissions.Rename) == 0);
				// Deleted is true if any item is deleted; locked and .btw are true only if every
				// item is.
				bool isDeletedSelection = selected.Exists(i => i.IsDeleted);
				bool isLockedSelection = !selected.Exists(i => !i.Locked);
				bool isBtwSelection = !selected.Exists(i => !StringUtility.EqualInvariantCultureIgnoreCase(Path.GetExtension(i.Path), ".btw"));
				// Add and Paste test the Rename bit on the directory's query, queries[0].
				bool canAddToCurrentDirectory = potential.Contains(SecurityPermission.ArbitraryMove) && ((queries[0].allowed & FilePermissions.Rename) != 0);
				bool deletedCurrentDirectory = Vault.Get(_currentDirectory, VaultItem.Property.Deleted).IsDeleted;
				bool canChangeState = Actions.ShowChangeFileStateMenuItem(selected);

				// Deleted files can only be undeleted or purged. Check In and Undo Check Out need
				// an all-locked selection, while Check Out needs at least one unlocked file. Each
				// separator is enabled when any item of its group is, so UpdateAvailability hides
				// a separator that has nothing to separate in the context menu.
				fileMenu_Open.Enabled = isDeletedSelection ? false : canOpenFiles;
				fileMenu_GetFile.Enabled = isDeletedSelection ? false : canOpenFiles;
				fileMenu_CheckOut.Enabled = isDeletedSelection || isLockedSelection ? false : canCheckOutFiles;
				fileMenu_CheckIn.Enabled = isLockedSelection && !isDeletedSelection ? canCheckOutFiles : false;
				fileMenu_Add.Enabled = canAddToCurrentDirectory && !deletedCurrentDirectory;
				toolStripSeparator1.Enabled = (fileMenu_Open.Enabled || fileMenu_GetFile.Enabled || fileMenu_Add.Enabled || fileMenu_CheckOut.Enabled || fileMenu_CheckIn.Enabled);
				fileMenu_UndoCheckOut.Enabled = isLockedSelection && !isDeletedSelection ? canCheckOutFiles : false;
				toolStripSeparator2.Enabled = fileMenu_UndoCheckOut.Enabled;
				fileMenu_ChangeState.Enabled = canChangeState && canCheckOutFiles && VaultManagerForm.WorkflowSchemaValid;
				toolStripSeparator3.Enabled = (fileMenu_ChangeState.Enabled);
				editMenu_Cut.Enabled = isDeletedSelection ? false : canArbitraryMove;
				editMenu_Copy.Enabled = isDeletedSelection ? false : canOpenFiles;
				editMenu_Paste.Enabled = canPaste && canAddToCurrentDirectory && !deletedCurrentDirectory;
				editMenu_SelectAll_Seperator.Enabled = (editMenu_Cut.Enabled || editMenu_Copy.Enabled || editMenu_Paste.Enabled);
				fileMenu_Delete.Enabled = isDeletedSelection ? false : canArbitraryMove;
				fileMenu_Rename.Enabled = (fileMenu_Delete.Enabled);
				fileMenu_Undelete.Enabled = isDeletedSelection && canArbitraryMove && !deletedCurrentDirectory;
				fileMenu_Purge.Enabled = isDeletedSelection && canArbitraryMove ? canPurge : false;
				fileMenu_AddComment.Enabled = isDeletedSelection ? false : canCheckOutFiles;
				toolStripSeparator4.Enabled = (fileMenu_Delete.Enabled || fileMenu_Rename.Enabled || fileMenu_Undelete.Enabled || fileMenu_Purge.Enabled || fileMenu_AddComment.Enabled);
				// Can't open - can't log
				fileMenu_EmbeddedRevisionLog.Enabled = isBtwSelection && canOpenFiles && !isDeletedSelection;
				fileMenu_Properties.Enabled = selected.Count == 1;

				// Get's state is kept because UpdateAvailability clears Enabled on every item in
				// an expired trial; Get is then set back, leaving it the only command that can be
				// enabled.
				bool getEnabled = fileMenu_GetFile.Enabled;
				UpdateAvailability(_menuItems, contextMenu);
				if (VaultManagerForm.Instance.IsExpiredTrial)
				{
					fileMenu_GetFile.Enabled = getEnabled;
					fileMenu_GetFile.Available = getEnabled;
				}

				// Set after UpdateAvailability, so the Fields item is hidden in both the context
				// menu and the menu bar.
				fileMenu_Fields.Available = false;
			}

			return _menuItems.Any(i => { return i.Enabled; });

		}

		/// <summary>
		/// For the context menu (hideItems true) disabled items are hidden and shortcuts are not
		/// shown; for the menu bar everything stays visible with shortcuts. Availability is set
		/// before the expired-trial mask clears Enabled, so in a trial the items stay shown but
		/// greyed.
		/// </summary>
		private void UpdateAvailability(ToolStripItem[] items, bool hideItems)
		{
			var ignoreErrors = VaultManagerForm.Instance.IsExpiredTrial;
			foreach (var i in items)
			{
				i.Available = hideItems ? i.Enabled : true;
				if (i is ToolStripMenuItem)
				{ (i as ToolStripMenuItem).ShowShortcutKeys = !hideItems; }
				i.Enabled &= !ignoreErrors;
			}
		}

		/// <summary>
		/// Runs after a successful get in check-out mode; the lock action reports back to
		/// FilePane_OperationCompleted.
		/// </summary>
		private void LockFiles(List<VaultItem> selected)
		{
			VaultActions.Lock(selected, new TaskCompletedEventHandler(FilePane_OperationCompleted));
		}

		private void fileMenu_UndoCheckOut_Click(object sender, EventArgs e)
		{
			using (var scope = new ScopedSecurityContext())
			{
				VaultActions.Unlock(this.CurrentSelection, new TaskCompletedEventHandler(FilePane_OperationCompleted));
			}
		}

		private bool CheckOutFiles(List<VaultItem> selected)
		{
			return GetFiles(true, selected);
		}

		private bool GetFiles()
		{
			return GetFiles(false, CurrentSelection);
		}

		/// <summary>
		/// Multi-file get. It needs List globally. Locked files are skipped, and an unpublished
		/// file is kept only with ChangeOwner. The dialog picks a target directory; each existing
		/// target file is confirmed, where Yes to All stops further prompts and Cancel aborts
		/// before any file is written. Returns true only when every kept file was fetched; an
		/// exception is reported and returns false, leaving the files fetched before it in place.
		/// </summary>
		private bool GetFiles(bool checkOutMode, List<VaultItem> currentSelection)
		{
			if (!VaultManagerForm.HasPermission(SecurityPermission.List))
			{ return false; }
			var files = new List<VaultItem>();
			RepositoryClientSupport rcs = new RepositoryClientSupport();
			foreach (var f in currentSelection)
			{
				if (!f.Locked)
				{
					var state = rcs.GetCurrentState(f.Path);
					if (Support.IsStatePublished(state) || VaultManagerForm.HasPermission(SecurityPermission.ChangeOwner))
					{
						files.Add(f);
					}
				}
			}

			// The dialog's FileNames gets the names in the same order as files.
			var fileNames = new string[files.Count];
			{
				int i = 0;
				foreach (var vi in files)
				{
					fileNames.SetValue(vi.Name, i++);
				}
			}
			_fileDialog.Multiselect = false;
			_fileDialog.OverwritePrompt = true;
			_fileDialog.CreatePrompt = false;
			_fileDialog.FileNames = fileNames;
			_fileDialog.SelectOnlyDirectories = true;
			_fileDialog.CheckFileExists = false;
			_fileDialog.ShowBasicView = true;
			_fileDialog.ShowPreview = false;
			_fileDialog.ShowDetails = false;
			_fileDialog.FileView = FileDialog.ViewType.Icon;
			_fileDialog.LoadViewSettings("Librarian Files");
			_fileDialog.LoadPathSettings("Librarian Files");
			if (checkOutMode)
			{
				_fileDialog.Title = Resources.checkOutFileDialogTitle;
				_fileDialog.AcceptButtonText = Resources.checkOutButtonText;
			}
			else
			{
				_fileDialog.Title = Resources.getFiles;
				_fileDialog.AcceptButtonText = Resources.getButtonText;
			}
			if (_fileDialog.Save(this) == DialogResult.OK)
			{
				_fileDialog.SaveViewSettings("Librarian Files");
				_fileDialog.SavePathSettings("Librarian Files");
				var selectedDirectory = _fileDialog.SelectedDirectory;
				bool okOverwriteAll = false;
				foreach (var vi in files)
				{
					var localFile = Path.Combine(selectedDirectory, vi.Name);
					if (File.Exists(localFile) && (!okOverwriteAll))
					{
						string title = Resources.fileAlreadyExistsTitle;
						string content = string.Format(Resources.overwritePromptMessage, vi.Name);
						var msgForm = new MultiplyFileConfirmationForm(content, title);
						if (msgForm.ShowDialog() == DialogResult.Cancel)
						{ return false; }
						okOverwriteAll = msgForm.YesToAll;
					}
				}
				try
				{
					foreach (var vi in files)
					{
						Vault.Get(vi.Path, Path.Combine(selectedDirectory, vi.Name));
					}
					return true;
				}
				catch (Exception ex)
				{
					Support.HandleException(ex);
				}
			}
			return false;
		}

		private bool GetFile(VaultItem vaultItem)
		{
			return GetFile(vaultItem, false);
		}

		private bool CheckOutFile(VaultItem vaultItem)
		{
			return GetFile(vaultItem, true);
		}

		/// <summary>
		/// Single-file get. An unpublished state adds ChangeOwner to the List requirement, and a
		/// failed check returns ShowPermissionsError's result. The dialog is a save dialog on the
		/// file's own name, so the local copy may be renamed, and Vault.Get writes to the chosen
		/// path. Overwriting is left to the dialog's OverwritePrompt.
		/// </summary>
		private bool GetFile(VaultItem vaultItem, bool checkOutMode)
		{
			var state = new RepositoryClientSupport().GetCurrentState(vaultItem.Path);
			var perms = new List<SecurityPermission> { SecurityPermission.List };
			if (!Support.IsStatePublished(state))
				perms.Add(SecurityPermission.ChangeOwner);
			var security = VaultSecurityContext.Instance;
			if (!security.HasPermissions(null, 0, SecurityPermission.None, null, perms))
			{ return VaultManagerForm.ShowPermissionsError(); }
			var extension = Path.GetExtension(vaultItem.Name);
			// DefaultExt is stored without its leading dot: "label.btw" gives "btw". A name with
			// no extension clears the one an earlier file left.
			_fileDialog.DefaultExt = string.Empty;
			if (!string.IsNullOrEmpty(extension))
			{
				if (extension.StartsWith("."))
				{ extension = extension.Remove(0, 1); }
				_fileDialog.DefaultExt = extension;
			}
			_fileDialog.Filter = string.Empty;
			_fileDialog.Multiselect = false;
			_fileDialog.OverwritePrompt = true;
			_fileDialog.CreatePrompt = false;
			_fileDialog.FileName = vaultItem.Name;
			// FileNames is reset because GetFiles may have left a list in the shared dialog.
			_fileDialog.FileNames = null;
			_fileDialog.SelectOnlyDirectories = false;
			_fileDialog.CheckFileExists = false;
			_fileDialog.ShowBasicView = true;
			_fileDialog.ShowPreview = false;
			_fileDialog.ShowDetails = false;
			_fileDialog.FileView = FileDialog.ViewType.Icon;
			_fileDialog.LoadViewSettings("Librarian Files");
			_fileDialog.LoadPathSettings("Librarian Files");
			if (checkOutMode)
			{
				_fileDialog.Title = Resources.checkOutFileDialogTitle;
				_fileDialog.AcceptButtonText = Resources.checkOutButtonText;
			}
			else
			{
				_fileDialog.Title = Resources.getFiles;
				_fileDialog.AcceptButtonText = Resources.getButtonText;
			}
			try
			{
				if (_fileDialog.Save(this) == DialogResult.OK)
				{
					_fileDialog.SaveViewSettings("Librarian Files");
					_fileDialog.SavePathSettings("Librarian Files");
					Vault.Get(vaultItem.Path, _fileDialog.FileName);
					return true;
				}
			}
			catch (Exception ex)
			{
				Support.HandleException(ex);
			}
			return false;
		}

		/// <summary>
		/// More than one selected item takes the multi-file path with its directory picker;
		/// otherwise the first item is fetched through a save dialog.
		/// </summary>
		private void fileMenu_GetFile_Click(object sender, EventArgs e)
		{
			using (var scope = new ScopedSecurityContext())
			{
				if (CurrentSelection.Count > 1)
				{ GetFiles(); }
				else
				{
					GetFile(CurrentSelection[0]);
				}
			}
		}

		/// <summary>
		/// Applies a path-to-item map: a null value removes that path's row, any other value adds
		/// or refreshes it.
		/// </summary>
		private void UpdateFiles(Dictionary<string, VaultItem> items)
		{
			if (items == null)
			{ return; }
			foreach (string path in items.Keys)
			{
				VaultItem item;
				items.TryGetValue(path, out item);
				if (item == null)
				{
					_reportHelper.DeleteRecord(path);
				}
				else
				{
					UpdateFile(item);
				}
			}
		}

		/// <summary>
		/// Checks Write on each file, plus ChangeOwner and List, before any dialog appears. The
		/// files are fetched first and locked only if the get returned true, so cancelling the
		/// dialog leaves them unlocked. For a single file the history pane is refreshed as well.
		/// </summary>
		private void fileMenu_CheckOut_Click(object sender, EventArgs e)
		{
			bool filesToUpdate = false;
			bool expandHistory = false;

			using (var scope = new ScopedSecurityContext())
			{
				var selected = CurrentSelection;
				List<FileSecurityQuery> queries = new List<FileSecurityQuery>();
				foreach (var v in selected)
				{
					FileSecurityQuery query = new FileSecurityQuery();
					query.path = v.Path;
					query.requested = FilePermissions.Write;
					queries.Add(query);
				}

				var potentialPermissions = new List<SecurityPermission> { SecurityPermission.ChangeOwner, SecurityPermission.List };
				if (!VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.None, queries, potentialPermissions))
				{
					VaultManagerForm.ShowPermissionsError();
					return;
				}
				if (selected.Count > 1)
				{ filesToUpdate = CheckOutFiles(selected); }
				else
				{
					filesToUpdate = CheckOutFile(selected[0]);
					expandHistory = filesToUpdate;
				}
				if (filesToUpdate)
				{ LockFiles(selected); }
				if (expandHistory)
				{ VaultManagerForm.Instance.HistoryPane.RefreshView(); }
			}
		}

		private void fileMenu_Delete_Click(object sender, EventArgs e)
		{
			DeleteFile();
		}

		/// <summary>
		/// Ignored in an expired trial. Any pending cut or copy is abandoned before the delete
		/// starts; completion goes to FilePane_OperationCompleted.
		/// </summary>
		internal void DeleteFile()
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }

			VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
			VaultActions.Delete(this.CurrentSelection, new TaskCompletedEventHandler(FilePane_OperationCompleted));
		}

		private void fileMenu_Rename_Click(object sender, EventArgs e)
		{
			RenameFile();
		}

		/// <summary>
		/// Starts an in-place edit of the first selected row's Name cell. It needs the checked
		/// permission on the file and potential ArbitraryMove, and a file SupportApp reports as
		/// locked is refused with a message. The cell is made editable just for this edit, and
		/// main-form updates are suppressed until ValueChanged or EditCanceled undoes both.
		/// </summary>
		internal void RenameFile()
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }
			if (fileReportControl.SelectedRows.Count == 0)
			{ return; }

			using (var scope = new ScopedSecurityContext(ScopedSecurityContext.UISuppression.GUIErrorsDisabled))
			{
				var nameItem = fileReportControl.SelectedRows.Row[0].Record[ColumnIndex.Name];
				bool potential = VaultSecurityContext.Instance.HasPermissions(nameItem.Record.Tag as string, FileSystemPermission.SynchronizeChangeAccessControlPermissions, SecurityPermission.None, null, null, null, false);
				potential = potential && SecurityManager.Instance.HasPotentialPermission(SecurityPermission.ArbitraryMove);
				if (!potential)
				{
					VaultManagerForm.ShowPermissionsError();
					return;
				}

				var item = DataManager.GetVaultItem(nameItem.Record.Tag as string);

				if (SupportApp.IsFileLocked(item))
				{
					var lockMessage = string.Format(Resources.fileLockedMessage, item.Name);
					Support.ShowMessage(lockMessage, MessageBoxIcon.Stop);
					return;
				}
				nameItem.Editable = true;
				nameItem.Focusable = true;
				nameItem.CreateEditOptions();
				nameItem.EditOptions.SelectTextOnEdit = true;
				_renamedItem = item;
				fileReportControl.EditItem(fileReportControl.SelectedRows.Row[0], _columnName);
				VaultManagerForm.Instance.SuppressUpdate(true);
			}
		}

		/// <summary>
		/// Delete, F2 and the Apps key map to delete, rename and the context menu at the cursor;
		/// showing the menu raises Opening, so its enable checks still run.
		/// </summary>
		private void fileReportControl_KeyDownEvent(object sender, _DReportControlEvents_KeyDownEvent e)
		{
			switch ((Keys)e.keyCode)
			{
				case Keys.Delete:
					fileMenu_Delete_Click(null, null);
					break;
				case Keys.F2:
					fileMenu_Rename_Click(null, null);
					break;
				case Keys.Apps:
					fileMenu.Show(Cursor.Position);
					break;
			}
		}

		/// <summary>
		/// Selects only the name before the extension: for "label.btw" LastIndexOf gives 5, so
		/// characters 0 to 5 are selected and typing replaces just "label". A leading dot (index 0)
		/// or no dot (-1) keeps the default select-all. The edit box's window handle comes from the
		/// report control.
		/// </summary>
		private void fileReportControl_BeginEdit(object sender, _DReportControlEvents_BeginEditEvent e)
		{
			var extensionIndex = e.item.Value.ToString().LastIndexOf('.');

			if (extensionIndex > 0)
			{
				IntPtr textBoxPtr = new IntPtr(fileReportControl.InplaceEditHwnd);
				Librarian.Controls.ControlUtility.SetSel(textBoxPtr, 0, extensionIndex);

				// EDIT_EMPTY - needed to fix when a user hits escape then F2 to re-edit
				e.item.EditOptions.SelectTextOnEdit = false;
			}
		}

		/// <summary>
		/// Undoes what RenameFile set: the cell is no longer editable or focusable, and main-form
		/// updates resume.
		/// </summary>
		private void fileReportControl_EditCanceled(object sender, _DReportControlEvents_EditCanceledEvent e)
		{
			e.item.Editable = false;
			e.item.Focusable = false;
			_reportHelper.RedrawChanges();
			VaultManagerForm.Instance.SuppressUpdate(false);
		}

		/// <summary>
		/// Commits a name edit. An unchanged name, compared case-sensitively, skips the vault, so a
		/// case-only rename is still sent. Otherwise both paths are built under the directory
		/// pane's selection, the clipboard operation is dropped, and the rename needs Rename and
		/// Read on the file, Rename and List on the target's parent, and ArbitraryMove. A denial
		/// puts the old name back, resumes updates and returns early. After renaming, the record is
		/// re-keyed to the new path and the views reload; an exception also restores the old name.
		/// </summary>
		private void fileReportControl_ValueChanged(object sender, _DReportControlEvents_ValueChangedEvent e)
		{
			if (e.column == _columnName)
			{

				try
				{
					string toName = e.item.Value as string;
					string fromName = _renamedItem.Name;
					if (!toName.Equals(fromName, StringComparison.InvariantCulture))
					{
						string comment = String.Format(Librarian.Properties.Resources.defaultCommentRenameFile, fromName, toName);
						string selectedDirectory = VaultManagerForm.Instance.DirectoryPane.SelectedDirectory;
						string toPath = VaultDirectory.Combine(selectedDirectory, toName);
						string fromPath = VaultDirectory.Combine(selectedDirectory, fromName);
						VaultManagerForm.Instance.AbandonCurrentClipboardOperation();

						using (var scope = new ScopedSecurityContext())
						{
							List<FileSecurityQuery> queries = new List<FileSecurityQuery>
							{
								new FileSecurityQuery(fromPath, FilePermissions.Rename | FilePermissions.Read),
							};
							queries.Add(new FileSecurityQuery(Vault.GetParentPath(toPath), FilePermissions.Rename | FilePermissions.List));
							var potentialPermissions = new List<SecurityPermission> { SecurityPermission.ArbitraryMove };
							if (!VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.None, queries, potentialPermissions))
							{
								e.item.Value = fromName;
								VaultManagerForm.Instance.SuppressUpdate(false);
								return;
							}
							Vault.Rename(fromPath, toPath, comment);
						}
						_reportHelper.ReassignRecord(fromPath, toPath);
						VaultManagerForm.Instance.HistoryPane.RefreshView(toPath);
						VaultManagerForm.Instance.RefreshView(false);
					}
				}
				catch (Exception ex)
				{
					Support.HandleException(ex);
					e.item.Value = _renamedItem.Name;
					VaultManagerForm.Instance.RefreshView(false);
				}
				e.item.Editable = false;
				e.item.Focusable = false;
				_reportHelper.RedrawChanges();
				VaultManagerForm.Instance.SuppressUpdate(false);
			}
		}

		/// <summary>
		/// Checks files in from local copies. For one item the dialog opens on its name and must
		/// pick an existing file. For several it picks a directory and offers the locked items'
		/// names. Only files that exist locally are mapped to vault paths, and the map goes to
		/// PutFiles, which reports to FilePane_OperationCompleted.
		/// </summary>
		private void fileMenu_CheckIn_Click(object sender, EventArgs e)
		{
			var selected = CurrentSelection;
			if (!Actions.CanPotentiallyCheckInFiles())
			{
				return;
			}
			_fileDialog.Title = Resources.checkInFiles;
			_fileDialog.Multiselect = false;
			_fileDialog.Filter = string.Empty;
			_fileDialog.AcceptButtonText = Resources.checkInButtonText;
			_fileDialog.DefaultExt = string.Empty;
			_fileDialog.ShowBasicView = true;
			_fileDialog.ShowPreview = false;
			_fileDialog.ShowDetails = false;
			_fileDialog.FileView = FileDialog.ViewType.Icon;
			_fileDialog.LoadViewSettings("Librarian Files");
			_fileDialog.LoadPathSettings("Librarian Files");
			if (selected.Count > 1)
			{
				_fileDialog.SelectOnlyDirectories = true;
				var acceptable = new List<string>();
				foreach (var f in selected)
				{
					if (f.Locked)
					{ acceptable.Add(f.Name); }
				}
				_fileDialog.FileNames = acceptable.ToArray();
			}
			else
			{
				_fileDialog.SelectOnlyDirectories = false;
				_fileDialog.FileName = selected[0].Name;
				_fileDialog.FileNames = null;
				_fileDialog.CheckFileExists = true;
			}
			if (_fileDialog.Open(this) == DialogResult.OK)
			{
				_fileDialog.SaveViewSettings("Librarian Files");
				_fileDialog.SavePathSettings("Librarian Files");
				try
				{
					var currentDirectory = VaultManagerForm.Instance.DirectoryPane.SelectedDirectory;
					string[] selectedFiles = null;
					// FileNames is preferred because the multi-file path sets it; the single-file
					// path nulls it, so FileName is used there.
					if (_fileDialog.FileNames != null)
					{ selectedFiles = _fileDialog.FileNames; }
					else if (_fileDialog.FileName != null)
					{ selectedFiles = new string[] { _fileDialog.FileName }; }
					else
					{ return; }
					var validFiles = new Dictionary<string, string>();
					if (selected.Count == 1)
					{
						// The picked file is checked in against the selected item's path, whatever
						// its local name.
						if (!File.Exists(selectedFiles[0]))
						{
							Support.ShowMessage(Properties.Resources.selectedFilesDoNotExist, MessageBoxIcon.Information);
							return;
						}
						validFiles[selected[0].Path] = selectedFiles[0];
					}
					else if (selected.Count == 0)
					{
						// Lower-cased paths of listed files that are not checked out. A local file
						// is accepted only when its vault path is not among them, so checked-out
						// files and files not yet in the list pass.
						var notLocked = new Dictionary<string, object>();
						foreach (ReportRecord r in this.fileReportControl.Records)
						{
							var vaultItem = DataManager.GetVaultItem(r.Tag as string);
							if (!SupportApp.IsFileCheckedOut(vaultItem))
							{ notLocked[vaultItem.Path.ToLowerInvariant()] = null; }
						}
						foreach (var s in selectedFiles)
						{
							if (File.Exists(s))
							{
								// Built as directory + "/" + local file name; for example "folder"
								// and "C:\tmp\a.btw" give "folder/a.btw".
								var vaultPath = currentDirectory + "/" + Path.GetFileName(s);
								if (!notLocked.ContainsKey(vaultPath.ToLowerInvariant()))
								{ validFiles[vaultPath] = s; }
							}
						}
					}
					else
					{
						foreach (var f in selected)
						{
							if (f.Locked)
							{
								var vaultPath = f.Path;
								var selectedName = Path.GetFileName(vaultPath).ToLowerInvariant();
								// Names are matched ignoring case, and the first existing local
								// file with that name wins.
								foreach (var localFile in selectedFiles)
								{
									if (StringUtility.EqualInvariantCultureIgnoreCase(Path.GetFileName(localFile), selectedName))
									{
										if (File.Exists(localFile))
										{
											validFiles[vaultPath] = localFile;
											break;
										}
									}
								}
							}
						}
					}
					if (validFiles.Count == 0)
					{ Support.ShowMessage(Properties.Resources.selectedFilesDoNotExist, MessageBoxIcon.Information); }
					VaultActions.PutFiles(validFiles, new List<string>(), new TaskCompletedEventHandler(FilePane_OperationCompleted));
				}
				catch (Exception ex)
				{
					Support.HandleException(ex);
				}
			}
		}

		private void fileMenu_Undelete_Click(object sender, EventArgs e)
		{
			UndeleteFiles(CurrentSelection);
		}

		private void fileMenu_AddComment_Click(object sender, EventArgs e)
		{
			VaultActions.AddComment(CurrentSelection);
			VaultManagerForm.Instance.HistoryPane.RefreshView();
		}

		/// <summary>
		/// Asks the main form to reload files and directories; does nothing before the form exists.
		/// </summary>
		public void RefreshView()
		{
			VaultManagerForm internalInstance = VaultManagerForm.Instance;
			if (internalInstance != null)
			{ internalInstance.RefreshView(ItemType.File, ItemType.Directory); }
		}

		private void UndeleteFiles(List<VaultItem> selection)
		{
			VaultActions.Undelete(selection, new TaskCompletedEventHandler(FilePane_OperationCompleted));
		}

		/// <summary>
		/// Opens the selected files, skipping deleted ones. For each unpublished file it may peek
		/// for the published revision, and when that revision is older than the item's it becomes
		/// the one to open. A user with ChangeOwner and List is asked which to open when such files
		/// exist, and Cancel aborts; a user with only List gets the published revision. The
		/// accumulated PublishedStates then decides whether the needed permission is held.
		/// </summary>
		private void OpenSelectedFiles()
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }

			var items = CurrentSelection;
			if (items.Count == 0)
			{ return; }

			// Each item's published flag is read from the item if present, otherwise fetched from
			// the vault. Which revision is opened depends on ChangeOwner (canOpenUnpublished) and
			// List (canOpenPublished).
			bool canOpenUnpublished = VaultManagerForm.HasPotentialPermission(SecurityPermission.ChangeOwner);
			bool canOpenPublished = VaultManagerForm.HasPotentialPermission(SecurityPermission.List);
			var toOpenLatest = new List<VaultItem>();
			var toOpen = new List<VaultItem>();
			var pendLatest = new List<string>();
			PublishedStates publishedState = PublishedStates.None;

			using (var scope = new ScopedSecurityContext())
			{
				// Get all the published status and then look for better revisions
				foreach (var item in items)
				{
					if (!item.IsDeleted)
					{
						bool isPublished;
						if (item.ContainsKey(VaultItem.Property.IsPublished))
						{ isPublished = item.IsPublished; }
						else
						{
							isPublished = Vault.Get(item.Path, VaultItem.Property.IsPublished).IsPublished;
						}

						PublishedStates itemState = isPublished ? PublishedStates.Published : PublishedStates.Unpublished;
						var itemToOpen = item;
						if (!isPublished)
						{
							// Peek to see if we can open a better revision
							if (canOpenPublished || !canOpenUnpublished)
							{
								try
								{
									var peekProps = new VaultItem();
									// For performance, we don't want to get the history (load the revision list) so we specify IsPublished instead.
									peekProps.IsPublished = true;
									var peekItem = Vault.Get(item.Path, item.Keys, peekProps);
									if (peekItem != null)
									{
										if (!peekItem.IsDeleted)
										{
											// A lower revision means an older published revision
											// exists; for example, an item at revision 5 whose
											// peek returns revision 3 gets revision 3 as
											// itemToOpen.
											if (peekItem.Revision < item.Revision)
											{
												itemToOpen = peekItem;
												if (canOpenUnpublished)
												{
													// If there is better
													pendLatest.Add(item.Path);
													// None leaves this file's state to the dialog below,
													// which ORs in the state of the choice made.
													itemState = PublishedStates.None;
												}
												else
												{
													// We're peeking at the latest revision
													itemState = PublishedStates.Published;
												}
											}
										}
									}
								}
								catch
								{
									// ignored
								}
							}
						}

						// Accumulate
						publishedState |= itemState;
						toOpenLatest.Add(item);
						toOpen.Add(itemToOpen);
					}
				}

				// toOpenLatest holds the items as listed and toOpen the peeked revisions; a user
				// with ChangeOwner defaults to the items as listed.
				var choices = canOpenUnpublished ? toOpenLatest : toOpen;
				if (canOpenPublished)
				{
					if (canOpenUnpublished)
					{
						if (pendLatest.Count > 0)
						{
							OpenRevisionForm orf = new OpenRevisionForm();
							// Paths are listed until five are written, then "..." is added and the
							// loop stops; seven pending paths show five and "...".
							if (pendLatest.Count == 1)
							{ orf.Message = string.Format(Resources.openRevisionMessage, pendLatest[0]); }
							else
							{
								StringBuilder sb = new StringBuilder();
								int count = 0;
								foreach (var file in pendLatest)
								{
									sb.AppendLine(file);
									count++;
									if (count == 5)
									{
										sb.AppendLine("...");
										break;
									}
								}

								orf.Message = string.Format(Resources.openRevisionsMessage, sb.ToString());
							}
							if (orf.ShowDialog() == DialogResult.OK)
							{
								switch (orf.Result)
								{
									case OpenRevisionForm.OpenRevisionResult.OpenPublished:
										publishedState |= PublishedStates.Published;
										choices = toOpen;
										break;

									case OpenRevisionForm.OpenRevisionResult.OpenLatestRevision:
										publishedState |= PublishedStates.Unpublished;
										break;
								}
							}
							else
							{ return; }
						}
					}
				}

				// Show the user a sensible error message
				bool ready = false;
				// Example: one published and one unpublished file give Both, which needs List and
				// ChangeOwner. None, for instance when every item is deleted, opens nothing.
				switch (publishedState)
				{
					case PublishedStates.Published:
						ready = canOpenPublished;
						break;

					case PublishedStates.Unpublished:
						ready = canOpenUnpublished;
						break;

					case PublishedStates.Both:
						ready = canOpenPublished && canOpenUnpublished;
						break;
				}
				if (ready)
				{
					List<string> launchBartenderFiles = new List<string>();
					List<VaultItem> nonBartenderFiles = new List<VaultItem>();
					foreach (VaultItem item in choices)
					{
						if (!item.IsDeleted)
						{
							// A .btw item becomes /AF="path?revision", such as
							// /AF="folder/a.btw?4", and all such arguments go to one launch; other
							// types are opened one by one.
							if (string.Compare(Path.GetExtension(item.Path), ".btw", StringComparison.InvariantCultureIgnoreCase) == 0)
							{
								string arg = string.Format("/AF=\"{0}\"", string.Format("{0}?{1}", item.Path, item.Revision));
								launchBartenderFiles.Add(arg);
							}
							else
							{
								nonBartenderFiles.Add(item);
							}
						}
					}

					if (launchBartenderFiles.Count > 0)
					{
						SeagullAppManager.LaunchBarTender(launchBartenderFiles.ToArray());
					}

					if (nonBartenderFiles.Count > 0)
					{
						OpenNonBartenderFiles(nonBartenderFiles);
					}
				}
				else
				{
					switch (publishedState)
					{
						case PublishedStates.Published:
							VaultManagerForm.HasPermission(SecurityPermission.List);
							break;

						case PublishedStates.Unpublished:
							VaultManagerForm.HasPermission(SecurityPermission.ChangeOwner);
							break;

						case PublishedStates.Both:
							var security = VaultSecurityContext.Instance;
							List<SecurityPermission> permissions = new List<SecurityPermission>();
							permissions.Add(SecurityPermission.List);
							permissions.Add(SecurityPermission.ChangeOwner);
							security.HasPermissions(null, 0, SecurityPermission.None, null, permissions);
							break;
					}
				}
			}
		}

		/// <summary>
		/// A .btbat item goes to one launcher with a quoted path?revision argument, and .btin and
		/// .tl items to another with the IntegrationFile argument. Any other file is written to a
		/// temporary path and passed to Utility.OpenFile, its bytes taken from the item when
		/// loaded, otherwise fetched from the vault at the item's revision. A failure for one file
		/// is swallowed and the loop goes on.
		/// </summary>
		internal void OpenNonBartenderFiles(List<VaultItem> itemsToOpen)
		{
			foreach (VaultItem item in itemsToOpen)
			{
				string numberedVaultPathTemplate = "\"{0}?{1}\"";
				if (string.Compare(Path.GetExtension(item.Path), ".btbat", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					SeagullAppManager.LaunchBatchMaker(new string[] { string.Format(numberedVaultPathTemplate, item.Path, item.Revision) });
				}
				else if (string.Compare(Path.GetExtension(item.Path), ".btin", StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(Path.GetExtension(item.Path), ".tl", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					SeagullAppManager.LaunchBarTenderIntegrationBuilder(new string[] { string.Format("{0}=\"{1}?{2}\"", CommandLine_IntegrationFile, item.Path, item.Revision) });
				}
				else
				{
					string recoveredFile = Utility.CreateTempOpenFileName(item.Path);
					try
					{
						if (!System.IO.Directory.Exists(Path.GetDirectoryName(recoveredFile)))
						{ System.IO.Directory.CreateDirectory(Path.GetDirectoryName(recoveredFile)); }
						byte[] bytes = null;
						if (item.ContainsKey(VaultItem.Property.FileData))
						{ bytes = item.FileData; }
						else
						{
							bytes = Vault.Get(item.Path + "?" + item.Revision, VaultItem.Property.FileData).FileData;
						}
						File.WriteAllBytes(recoveredFile, bytes);
						Utility.OpenFile(recoveredFile, string.Empty);
					}
					catch (Exception)
					{
						// Error opening file
					}
				}
			}
		}

		/// <summary>
		/// Needs a valid workflow schema. With no states defined, the user is offered the workflow
		/// setup instead. Otherwise CanPotentiallyChangeState must accept the selection before the
		/// change starts.
		/// </summary>
		private void fileMenu_ChangeState_Click(object sender, EventArgs e)
		{
			if (!VaultManagerForm.WorkflowSchemaValid)
			{ return; }
			using (var scope = new ScopedSecurityContext())
			{
				var states = VaultManagerForm.Instance.WorkflowInterface.GetStates();
				if (states.Count == 0)
				{
					var msgForm = new CustomMessageForm();
					msgForm.Message = Resources.noStatesDefined;
					msgForm.MessageIcon = MessageBoxIcon.Warning;
					msgForm.AcceptButtonText = Resources.openWorkflowSetup;
					if (msgForm.ShowDialog() == DialogResult.OK)
					{ VaultManagerForm.Instance.ShowWorkflowSetup(); }
					return;
				}

				var selected = CurrentSelection;
				if (!Actions.CanPotentiallyChangeState(selected))
				{ return; }

				VaultActions.ChangeState(selected, new TaskCompletedEventHandler(FilePane_OperationCompleted));
			}
		}

		/// <summary>
		/// Only a single selection opens the property dialog, matching the rule that enables the
		/// menu item.
		/// </summary>
		private void fileMenu_Properties_Click(object sender, EventArgs e)
		{
			var selection = CurrentSelection;
			if (selection.Count == 1)
			{
				using (var frm = new Seagull.Librarian.PropertyForm(selection[0]))
				{
					frm.ShowDialog(VaultManagerForm.Instance);
				}
			}
		}

		/// <summary>
		/// Other panes read the dragged files from DragTracker as a List of VaultItem with the
		/// source FilesPane.
		/// </summary>
		private void fileReportControl_BeginDrag(object sender, _DReportControlEvents_BeginDragEvent e)
		{
			DragTracker.Object = null;
			var selection = CurrentSelection;
			DragTracker.Source = DragTracker.SourceType.FilesPane;
			DragTracker.Object = selection;
		}

		private void fileMenu_Add_Click(object sender, EventArgs e)
		{
			VaultManagerForm.Instance.DirectoryPane.AddFiles();
		}

		/// <summary>
		/// An effect of 0 refuses every OLE drop onto the file list.
		/// </summary>
		private void fileReportControl_OLEDragOver(object sender, _DReportControlEvents_OLEDragOverEvent e)
		{
			e.effect = 0;
		}

		/// <summary>
		/// Occurs when a row in the data grid is double clicked to launch the current selection of files.
		/// </summary>
		private void fileReportControl_RowDblClick(object sender, AxXtremeReportControl._DReportControlEvents_RowDblClickEvent e)
		{
			OpenSelectedFiles();
		}

		private void fileMenu_Open_Click(object sender, EventArgs e)
		{
			OpenSelectedFiles();
		}

		private void fileMenu_Purge_Click(object sender, EventArgs e)
		{
			VaultActions.Purge(this.CurrentSelection, new TaskCompletedEventHandler(FilePane_OperationCompleted));
		}

		/// <summary>
		/// Completion callback for the vault actions. On error the whole view reloads. Otherwise
		/// args[0] should be the changed files: without that list the view reloads; with it each
		/// path is re-read by the data manager, the rows are updated or removed, and the history
		/// pane refreshes. Paths must be unique, since Dictionary.Add throws on a repeat.
		/// </summary>
		private void FilePane_OperationCompleted(object sender, object[] args, System.Exception ex)
		{
			// Update History and Files
			if (ex != null)
			{
				VaultManagerForm.Instance.RefreshView(false);
			}
			else
			{
				var changedFiles = args[0] as List<VaultItem>;
				if (changedFiles == null)
				{
					RefreshView();
				}
				else
				{
					Dictionary<string, VaultItem> items = new Dictionary<string, VaultItem>();
					foreach (var f in changedFiles)
					{
						string path = f.Path;
						using (var scope = new ScopedSecurityContext())
						{
							items.Add(path, DataManager.UpdateVaultItem(path));
						}
					}

					UpdateFiles(items);

					VaultManagerForm.Instance.HistoryPane.RefreshView();
				}
			}
		}

		/// <summary>
		/// Marks the selection for a move. Earlier clipboard state is abandoned, each row's icon is
		/// dimmed at once, and the tracker gets the list. A later paste moves the files, and
		/// IsCutFile keeps them dimmed across refreshes until then.
		/// </summary>
		internal void editMenu_Cut_Click(object sender, EventArgs e)
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }

			VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
			List<VaultItem> selection = CurrentSelection;
			foreach (VaultItem thisVaultItem in selection)
			{
				ReportRecord rec = _reportHelper.FindRecord(thisVaultItem.Path);
				if (rec != null)
				{
					rec[ColumnIndex.Name].Icon = GetDimmedIconIndexForItem(thisVaultItem.Name);
					fileReportControl.UpdateRecord(rec, false);
				}
			}

			CopyPasteTracker.Operation = CopyPasteTracker.OperationType.Cut;
			CopyPasteTracker.Object = selection;
		}

		/// <summary>
		/// Works like Cut, but the tracker records a copy and the icons stay as they are.
		/// </summary>
		internal void editMenu_Copy_Click(object sender, EventArgs e)
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }

			VaultManagerForm.Instance.AbandonCurrentClipboardOperation();
			List<VaultItem> selection = CurrentSelection;
			CopyPasteTracker.Operation = CopyPasteTracker.OperationType.Copy;
			CopyPasteTracker.Object = selection;
		}

		internal void editMenu_SelectAll_Click(object sender, EventArgs e)
		{
			foreach (ReportRow thisRow in fileReportControl.Rows)
			{
				thisRow.Selected = true;
			}
		}

		/// <summary>
		/// A file list in the tracker is pasted by this pane; anything else is passed as a TreeNode
		/// to the directory pane's paste. The target is the directory pane's selected folder.
		/// </summary>
		internal void editMenu_Paste_Click(object sender, EventArgs e)
		{
			if (VaultManagerForm.Instance.IsExpiredTrial) { return; }

			string selectedDirectory = VaultManagerForm.Instance.DirectoryPane.SelectedDirectory;

			// Paste Files
			List<VaultItem> selection = CopyPasteTracker.Object as List<VaultItem>;

			if (selection != null)
			{
				PasteVaultItems(selection, selectedDirectory);
			}
			else
			{
				VaultManagerForm.Instance.DirectoryPane.Paste((CopyPasteTracker.Object as TreeNode), selectedDirectory);
			}
		}

		/// <summary>
		/// Needs ArbitraryMove, and a null or empty list does nothing. A cut moves and a copy
		/// copies into selectedDirectory, both reporting to paste_OperationCompleted; any other
		/// tracker operation does nothing.
		/// </summary>
		internal void PasteVaultItems(List<VaultItem> selection, string selectedDirectory)
		{
			using (var scope = new ScopedSecurityContext())
			{
				if (selection != null)
				{
					if (selection.Count > 0)
					{
						if (VaultManagerForm.HasPermission(SecurityPermission.ArbitraryMove))
						{
							switch (CopyPasteTracker.Operation)
							{
								case CopyPasteTracker.OperationType.Cut:
									VaultActions.Move(selection, selectedDirectory, new TaskCompletedEventHandler(this.paste_OperationCompleted));
									break;

								case CopyPasteTracker.OperationType.Copy:
									VaultActions.Copy(selection, selectedDirectory, new TaskCompletedEventHandler(this.paste_OperationCompleted));
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes as for other actions, then clears the tracker so no file still counts as cut,
		/// and only then redraws the rows still present. Updating before the reset would let
		/// IsCutFile dim them again.
		/// </summary>
		private void paste_OperationCompleted(object sender, object[] args, System.Exception ex)
		{
			FilePane_OperationCompleted(sender, args, ex);
			CopyPasteTracker.Object = null;
			CopyPasteTracker.Operation = CopyPasteTracker.OperationType.None;

			// Paint dimmed icons in
			if (ex == null && args[0] != null)
			{
				List<VaultItem> changedFiles = args[0] as List<VaultItem>;
				foreach (VaultItem thisVaultItem in changedFiles)
				{
					if (_reportHelper.FindRecord(thisVaultItem.Path) != null)
						UpdateFile(thisVaultItem);
				}
			}
		}

		/// <summary>
		/// Checks a name edit before it is stored. A blank name, a blank stem such as ".btw", or
		/// any of the listed characters shows a warning and cancels. A changed extension, compared
		/// ignoring case, needs a Yes; "a.BTW" from "a.btw" passes without a prompt.
		/// </summary>
		private void fileReportControl_ValueChanging(object sender, _DReportControlEvents_ValueChangingEvent e)
		{
			// check illegal characters
			string[] invalidCharacters = new string[] { @"\", "/", "*", ":", "\"", "?" };

			var newName = e.newValue.ToString().Trim();
			if (string.IsNullOrEmpty(newName))
			{
				MessageBox.Show(this, Librarian.Properties.Resources.blankFileNameWarning, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.cancel = true;
				return;
			}

			if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(newName).Trim()))
			{
				MessageBox.Show(this, Librarian.Properties.Resources.blankFileNameWarning, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.cancel = true;
				return;
			}

			foreach (string s in invalidCharacters)
			{
				if (newName.Contains(s))
				{
					MessageBox.Show(this, Librarian.Properties.Resources.invalidCharacterWarning, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.cancel = true;
					return;
				}
			}

			// Check extension
			var oldExtension = Path.GetExtension(e.item.Value as string);
			var newExtension = Path.GetExtension(newName);

			// Confirm rename
			if (!newExtension.Equals(oldExtension, StringComparison.InvariantCultureIgnoreCase))
			{
				if (System.Windows.Forms.MessageBox.Show(Librarian.Properties.Resources.renameWarning, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					e.cancel = true;
				}
			}
		}

		/// <summary>
		/// Shows the revision log of each selected .btw file, one at a time, waiting for each
		/// launch to exit. The message filter is on for the wait; in finally, pending messages are
		/// pumped before it is turned off again, even if the launch throws.
		/// </summary>
		private void fileMenu_EmbeddedRevisionLog_Click(object sender, EventArgs e)
		{
			if (VaultManagerForm.Instance.IsExpiredTrial)
			{ return; }

			var selection = CurrentSelection;
			if (selection.Count == 0)
			{ return; }

			foreach (var item in selection)
			{
				if (string.Compare(Path.GetExtension(item.Path), ".btw", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					try
					{
						AppMessageFilter.Enabled = true;
						// Open the selected files and wait for them to exit.
						SeagullAppManager.LaunchBarTenderAndWait(new string[] { "/ShowRevisionLog", "/F=\"" + item.Path + "\"" });
					}
					finally
					{
						Application.DoEvents();
						AppMessageFilter.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Builds the set of properties the data manager should fetch for files: a fixed set for
		/// the name, icon, tooltip and state, plus entries for each visible optional column. Each
		/// key is added with a null value.
		/// </summary>
		private void UpdateRequestedProperties()
		{
			if (VaultManagerForm.Instance == null)
			{ return; }

			VaultItem templateExtra = new VaultItem();
			templateExtra[VaultItem.Property.Path] = null;
			templateExtra[VaultItem.Property.Name] = null;
			templateExtra[VaultItem.Property.Folder] = null;
			templateExtra[VaultItem.Property.Type] = null;
			templateExtra[VaultItem.Property.Deleted] = null;
			templateExtra[VaultItem.Property.DomainUserName] = null;
			templateExtra[VaultItem.Property.LockedTime] = null;
			templateExtra[VaultItem.Property.State] = null;
			if (_columnSize.Visible)
				templateExtra[VaultItem.Property.Size] = null;
			if (_columnModified.Visible)
				templateExtra[VaultItem.Property.ModifiedTime] = null;
			if (_columnModifiedBy.Visible)
			{
				templateExtra[VaultItem.Property.ModifiedUsername] = null;
				templateExtra[VaultItem.Property.ModifiedUserDomain] = null;
				templateExtra[VaultItem.Property.ModifiedUserFullName] = null;
				templateExtra[VaultItem.Property.DomainUserName] = null;
			}
			if (_columnComputer.Visible)
				templateExtra[VaultItem.Property.Computer] = null;
			if (_columnComment.Visible)
				templateExtra[VaultItem.Property.Comment] = null;

			DataManager.SetRequestedProperties(ItemType.File, templateExtra);
		}

		/// <summary>
		/// Reorder, remove, show and sort changes update the requested properties. Adding,
		/// reordering and showing also reload, so a newly shown column gets data; removing a column
		/// only narrows the request, and sorting alone does not reload.
		/// </summary>
		private void fileReportControl_ColumnOrderChangedEx(object sender, _DReportControlEvents_ColumnOrderChangedExEvent e)
		{
			const XTPReportColumnOrderChangedReason refreshReason =
				XTPReportColumnOrderChangedReason.xtpColumnReorder |
				XTPReportColumnOrderChangedReason.xtpColumnRemoved |
				XTPReportColumnOrderChangedReason.xtpColumnShown |
				XTPReportColumnOrderChangedReason.xtpColumnSort;

			if ((e.reason & refreshReason) != 0)
			{ UpdateRequestedProperties(); }

			const XTPReportColumnOrderChangedReason refetchReason =
				XTPReportColumnOrderChangedReason.xtpColumnAdded |
				XTPReportColumnOrderChangedReason.xtpColumnReorder |
				XTPReportColumnOrderChangedReason.xtpColumnShown;

			if ((e.reason & refetchReason) != 0)
			{ RefreshView(); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The item order set below for fileMenu is the order captured into _menuItems and restored
		/// after the items are borrowed by the menu bar.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePane));
			this.fileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.fileMenu_Open = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_GetFile = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_Add = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_CheckOut = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_CheckIn = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.fileMenu_UndoCheckOut = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.fileMenu_EmbeddedRevisionLog = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_ChangeState = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.fileMenu_Fields = new System.Windows.Forms.ToolStripMenuItem();
			this.editMenu_Cut = new System.Windows.Forms.ToolStripMenuItem();
			this.editMenu_Copy = new System.Windows.Forms.ToolStripMenuItem();
			this.editMenu_Paste = new System.Windows.Forms.ToolStripMenuItem();
			this.editMenu_SelectAll_Seperator = new System.Windows.Forms.ToolStripSeparator();
			this.editMenu_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_Delete = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_Rename = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_Undelete = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_Purge = new System.Windows.Forms.ToolStripMenuItem();
			this.fileMenu_AddComment = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.fileMenu_Properties = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.fileReportControl = new AxXtremeReportControl.AxReportControl();
			this.fileMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileReportControl)).BeginInit();
			this.SuspendLayout();
			// 
			// fileMenu
			// 
			this.fileMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileMenu_Open,
			this.fileMenu_GetFile,
			this.fileMenu_CheckOut,
			this.fileMenu_CheckIn,
			this.fileMenu_Add,
			this.toolStripSeparator1,
			this.fileMenu_UndoCheckOut,
			this.toolStripSeparator2,
			this.fileMenu_ChangeState,
			this.toolStripSeparator3,
			this.fileMenu_Fields,
			this.editMenu_Cut,
			this.editMenu_Copy,
			this.editMenu_Paste,
			this.editMenu_SelectAll_Seperator,
			this.editMenu_SelectAll,
			this.fileMenu_Delete,
			this.fileMenu_Rename,
			this.fileMenu_Undelete,
			this.fileMenu_Purge,
			this.fileMenu_AddComment,
			this.toolStripSeparator4,
			this.fileMenu_EmbeddedRevisionLog,
			this.fileMenu_Properties});
			this.fileMenu.Name = "fileMenu";
			resources.ApplyResources(this.fileMenu, "fileMenu");
			this.fileMenu.Opening += new System.ComponentModel.CancelEventHandler(this.fileMenu_Opening);
			// 
			// fileMenu_Open
			// 
			resources.ApplyResources(this.fileMenu_Open, "fileMenu_Open");
			this.fileMenu_Open.Name = "fileMenu_Open";
			this.fileMenu_Open.Click += new System.EventHandler(this.fileMenu_Open_Click);
			// 
			// fileMenu_GetFile
			// 
			this.fileMenu_GetFile.Name = "fileMenu_GetFile";
			resources.ApplyResources(this.fileMenu_GetFile, "fileMenu_GetFile");
			this.fileMenu_GetFile.Click += new System.EventHandler(this.fileMenu_GetFile_Click);
			// 
			// fileMenu_Add
			// 
			this.fileMenu_Add.Image = global::Librarian.Properties.Resources.Plus;
			this.fileMenu_Add.Name = "fileMenu_Add";
			resources.ApplyResources(this.fileMenu_Add, "fileMenu_Add");
			this.fileMenu_Add.Click += new System.EventHandler(this.fileMenu_Add_Click);
			// 
			// fileMenu_CheckOut
			// 
			this.fileMenu_CheckOut.Image = global::Librarian.Properties.Resources.CheckOut;
			this.fileMenu_CheckOut.Name = "fileMenu_CheckOut";
			resources.ApplyResources(this.fileMenu_CheckOut, "fileMenu_CheckOut");
			this.fileMenu_CheckOut.Click += new System.EventHandler(this.fileMenu_CheckOut_Click);
			// 
			// fileMenu_CheckIn
			// 
			this.fileMenu_CheckIn.Image = global::Librarian.Properties.Resources.CheckIn;
			this.fileMenu_CheckIn.Name = "fileMenu_CheckIn";
			resources.ApplyResources(this.fileMenu_CheckIn, "fileMenu_CheckIn");
			this.fileMenu_CheckIn.Click += new System.EventHandler(this.fileMenu_CheckIn_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// fileMenu_UndoCheckOut
			// 
			this.fileMenu_UndoCheckOut.Image = global::Librarian.Properties.Resources.Cancel;
			resources.ApplyResources(this.fileMenu_UndoCheckOut, "fileMenu_UndoCheckOut");
			this.fileMenu_UndoCheckOut.Name = "fileMenu_UndoCheckOut";
			this.fileMenu_UndoCheckOut.Click += new System.EventHandler(this.fileMenu_UndoCheckOut_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// fileMenu_EmbeddedRevisionLog
			// 
			this.fileMenu_EmbeddedRevisionLog.Name = "fileMenu_EmbeddedRevisionLog";
			resources.ApplyResources(this.fileMenu_EmbeddedRevisionLog, "fileMenu_EmbeddedRevisionLog");
			this.fileMenu_EmbeddedRevisionLog.Click += new System.EventHandler(this.fileMenu_EmbeddedRevisionLog_Click);
			// 
			// fileMenu_ChangeState
			// 
			this.fileMenu_ChangeState.Image = global::Librarian.Properties.Resources.ChangeState;
			this.fileMenu_ChangeState.Name = "fileMenu_ChangeState";
			resources.ApplyResources(this.fileMenu_ChangeState, "fileMenu_ChangeState");
			this.fileMenu_ChangeState.Click += new System.EventHandler(this.fileMenu_ChangeState_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// fileMenu_Fields
			// 
			this.fileMenu_Fields.Name = "fileMenu_Fields";
			resources.ApplyResources(this.fileMenu_Fields, "fileMenu_Fields");
			// 
			// editMenu_Cut
			// 
			this.editMenu_Cut.Image = global::Librarian.Properties.Resources.Cut;
			this.editMenu_Cut.Name = "editMenu_Cut";
			resources.ApplyResources(this.editMenu_Cut, "editMenu_Cut");
			this.editMenu_Cut.Click += new System.EventHandler(this.editMenu_Cut_Click);
			// 
			// editMenu_Copy
			// 
			this.editMenu_Copy.Image = global::Librarian.Properties.Resources.Copy;
			this.editMenu_Copy.Name = "editMenu_Copy";
			resources.ApplyResources(this.editMenu_Copy, "editMenu_Copy");
			this.editMenu_Copy.Click += new System.EventHandler(this.editMenu_Copy_Click);
			// 
			// editMenu_Paste
			// 
			this.editMenu_Paste.Image = global::Librarian.Properties.Resources.Paste;
			this.editMenu_Paste.Name = "editMenu_Paste";
			resources.ApplyResources(this.editMenu_Paste, "editMenu_Paste");
			this.editMenu_Paste.Click += new System.EventHandler(this.editMenu_Paste_Click);
			// 
			// editMenu_SelectAll_Seperator
			// 
			this.editMenu_SelectAll_Seperator.Name = "editMenu_SelectAll_Seperator";
			resources.ApplyResources(this.editMenu_SelectAll_Seperator, "editMenu_SelectAll_Seperator");
			// 
			// editMenu_SelectAll
			// 
			this.editMenu_SelectAll.Name = "editMenu_SelectAll";
			resources.ApplyResources(this.editMenu_SelectAll, "editMenu_SelectAll");
			this.editMenu_SelectAll.Click += new System.EventHandler(this.editMenu_SelectAll_Click);
			// 
			// fileMenu_Delete
			// 
			this.fileMenu_Delete.Image = global::Librarian.Properties.Resources.Delete;
			this.fileMenu_Delete.Name = "fileMenu_Delete";
			resources.ApplyResources(this.fileMenu_Delete, "fileMenu_Delete");
			this.fileMenu_Delete.Click += new System.EventHandler(this.fileMenu_Delete_Click);
			// 
			// fileMenu_Rename
			// 
			this.fileMenu_Rename.Image = global::Librarian.Properties.Resources.Rename;
			this.fileMenu_Rename.Name = "fileMenu_Rename";
			resources.ApplyResources(this.fileMenu_Rename, "fileMenu_Rename");
			this.fileMenu_Rename.Click += new System.EventHandler(this.fileMenu_Rename_Click);
			// 
			// fileMenu_Undelete
			// 
			this.fileMenu_Undelete.Name = "fileMenu_Undelete";
			resources.ApplyResources(this.fileMenu_Undelete, "fileMenu_Undelete");
			this.fileMenu_Undelete.Click += new System.EventHandler(this.fileMenu_Undelete_Click);
			// 
			// fileMenu_Purge
			// 
			this.fileMenu_Purge.Name = "fileMenu_Purge";
			resources.ApplyResources(this.fileMenu_Purge, "fileMenu_Purge");
			this.fileMenu_Purge.Click += new System.EventHandler(this.fileMenu_Purge_Click);
			// 
			// fileMenu_AddComment
			// 
			this.fileMenu_AddComment.Name = "fileMenu_AddComment";
			resources.ApplyResources(this.fileMenu_AddComment, "fileMenu_AddComment");
			this.fileMenu_AddComment.Click += new System.EventHandler(this.fileMenu_AddComment_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// fileMenu_Properties
			// 
			this.fileMenu_Properties.Image = global::Librarian.Properties.Resources.PropertiesImage;
			this.fileMenu_Properties.Name = "fileMenu_Properties";
			resources.ApplyResources(this.fileMenu_Properties, "fileMenu_Properties");
			this.fileMenu_Properties.Click += new System.EventHandler(this.fileMenu_Properties_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// fileReportControl
			// 
			resources.ApplyResources(this.fileReportControl, "fileReportControl");
			this.fileReportControl.Name = "fileReportControl";
			this.fileReportControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("fileReportControl.OcxState")));
			this.fileReportControl.BeginEdit += new AxXtremeReportControl._DReportControlEvents_BeginEditEventHandler(this.fileReportControl_BeginEdit);
			this.fileReportControl.EditCanceled += new AxXtremeReportControl._DReportControlEvents_EditCanceledEventHandler(this.fileReportControl_EditCanceled);
			this.fileReportControl.RowDblClick += new AxXtremeReportControl._DReportControlEvents_RowDblClickEventHandler(this.fileReportControl_RowDblClick);
			this.fileReportControl.SelectionChanged += new System.EventHandler(this.fileReportControl_SelectionChanged);
			this.fileReportControl.BeginDrag += new AxXtremeReportControl._DReportControlEvents_BeginDragEventHandler(this.fileReportControl_BeginDrag);
			this.fileReportControl.KeyDownEvent += new AxXtremeReportControl._DReportControlEvents_KeyDownEventHandler(this.fileReportControl_KeyDownEvent);
			this.fileReportControl.OLEDragOver += new AxXtremeReportControl._DReportControlEvents_OLEDragOverEventHandler(this.fileReportControl_OLEDragOver);
			this.fileReportControl.ValueChanged += new AxXtremeReportControl._DReportControlEvents_ValueChangedEventHandler(this.fileReportControl_ValueChanged);
			this.fileReportControl.ValueChanging += new AxXtremeReportControl._DReportControlEvents_ValueChangingEventHandler(this.fileReportControl_ValueChanging);
			// 
			// FilePane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.fileReportControl);
			this.Name = "FilePane";
			this.fileMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fileReportControl)).EndInit();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Signature used with BeginInvoke in DoRefreshDelay to call HistoryPane.SetCurrentFile with
	/// one path.
	/// </summary>
	public delegate void DelegateString(string s);
}
