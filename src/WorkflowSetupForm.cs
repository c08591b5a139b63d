/*
 * Edits the vault's file-state workflow in a dialog: a list of named states, per-state flags for
 * add/check-in, default and publishing, and the allowed transitions between states, stored on each
 * state as a list of allowed previous state ids. The constructor loads the server's states into an
 * editable working list (_masterStateList) plus untouched snapshots by name, by id and by order.
 * Every edit works on _masterStateList, whose order is kept equal to the row order of
 * fileStatesListView, and each row's Tag is the same uFileState object as in that list. Import
 * replaces the working list from an XML file and export writes it out. On OK the working list is
 * compared with the snapshots and with _removedStates to build one WorkflowChange, which is sent
 * through a background task while the dialog pumps messages until a completion event is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Seagull.Framework.Utility;
using Seagull.Librarian.Core;
using XtremeReportControl;
using FileState = Seagull.Librarian.Core.FileState;
using Support = Seagull.Librarian.Support;

namespace Librarian
{
    public partial class WorkflowSetupForm : Seagull.Framework.Controls.FrameworkForm
    {
        /// <summary>
        /// Upper bound on the number of states: Add is disabled once the working list holds 32, and
        /// the new-name loop in fileStatesToolStrip_Add_Click stops trying suffixes past 32.
        /// </summary>
        private const int MaximumStates = 32;

        private WorkflowSettings _workflowSettings = new WorkflowSettings();

        /// <summary>
        /// Section name under which the dialog's width and height are loaded and saved through
        /// ViewSettings.
        /// </summary>
        private const string ViewSectionName = "WorkFlowSetup";

        // List of all states in use by the server (does not include deleted states)
        private ReadOnlyCollection<FileState> _fileStates;

        // List of states which the user has created, renamed, or deleted from the control's state list view
        private List<uFileState> _masterStateList = new List<uFileState>();

        /// <summary>
        /// States of the original workflow that have been deleted here, keyed by name without
        /// regard to case. The OK handler turns them into FileStatesToDelete and asks for a mapping
        /// for those in use. Deleting a server state adds it, a new state renamed to one of these
        /// names takes it back out, and ProcessImportedWorkflow rebuilds it from scratch after an
        /// import.
        /// </summary>
        private Dictionary<string, uFileState> _removedStates = new Dictionary<string, uFileState>(new FileStateNameComparer());

        /// <summary>
        /// Snapshot copies of the server states taken in the constructor, separate objects from
        /// those in _masterStateList, so later edits do not reach them; used to match imported
        /// states by name.
        /// </summary>
        private Dictionary<string, uFileState> _originalMasterListByName = new Dictionary<string, uFileState>(new FileStateNameComparer());
        /// <summary>
        /// Same snapshot keyed by id; AfterImportWorkflowAdjust tests imported ids against it and
        /// the delete handler reads a renamed state's original name from it.
        /// </summary>
        private Dictionary<int, uFileState> _originalMasterListById = new Dictionary<int, uFileState>();
        /// <summary>
        /// Ids in the order the server returned them; the OK handler compares the working order
        /// against this to decide whether to send FileStatesOrder.
        /// </summary>
        private List<int> _originalFileStatesOrder = new List<int>();

        private VaultSettings _settings;
        /// <summary>
        /// Set while code, not the user, changes checkboxes or repopulates the allowable-state
        /// lists; the CheckedChanged and ItemChecked handlers do nothing while it is true.
        /// </summary>
        private bool _inWorkflowUpdate;
        /// <summary>
        /// Set by a successful import and never cleared while the dialog is open; it makes OK run
        /// ProcessImportedWorkflow and makes delete and rename skip their own _removedStates
        /// bookkeeping.
        /// </summary>
        private bool _importedWorkflow;
        /// <summary>
        /// Source of ids for new states and of the start value when clashing imported ids are
        /// rewritten.
        /// </summary>
        Random random = new Random();
        /// <summary>
        /// Equality for state names in the name-keyed dictionaries: names that differ only in case
        /// count as the same key.
        /// </summary>
        internal class FileStateNameComparer : EqualityComparer<string>
        {
            public override bool Equals(string x, string y)
            {
                return StringUtility.EqualInvariantCultureIgnoreCase(x, y);
            }

            /// <summary>
            /// Hashes with the invariant-culture, case-insensitive comparer so that names differing
            /// only in case fall into the same bucket, where Equals then compares them.
            /// </summary>
            public override int GetHashCode(string s)
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(s);
            }
        }

        /// <summary>
        /// Loads the server states before any controls are filled, then builds the list view from
        /// the working list.
        /// </summary>
        public WorkflowSetupForm()
        {
            InitializeComponent();

            try
            {
                _settings = VaultManagerSettings.VaultSettings;

                // The read-only server list; each state is copied twice below, once into the
                // editable working list and once into the snapshots.
                _fileStates = VaultManagerForm.Instance.WorkflowInterface.GetStates();

                foreach (FileState state in _fileStates)
                {
                    _masterStateList.Add(new uFileState(state));
                    uFileState originalState = new uFileState(state);
                    // Dictionary.Add throws on a repeated key, so two server states whose names
                    // differ only in case, or that share an id, land in the catch below with the
                    // lists only partly filled.
                    _originalMasterListByName.Add(state.Name, originalState);
                    _originalMasterListById.Add(state.Id, originalState);
                    _originalFileStatesOrder.Add(state.Id);
                }
                // The single-element wait-handle array that okButton_Click passes to
                // WaitHandle.WaitAny; the event itself comes from its field initializer, which
                // runs before this constructor body.
                _updateWorkflowCompletedWaitHandle[0] = _updateWorkflowCompletedEvent;
            }
            catch (Exception ex)
            {
                // Load failures are reported and construction goes on, so the dialog opens with
                // whatever states were loaded.
                Support.HandleException(ex);
            }

            // Runs after the try even when loading failed.
            InitializeStateControls();
        }

        /// <summary>
        /// Fills the controls from _masterStateList; also used after an import, once the list view
        /// has been cleared, so rows are not added twice.
        /// </summary>
        private void InitializeStateControls()
        {
            //// Load the form size from the view settings

            LoadFormSize();

            //// Initialize the list view

            foreach (uFileState uiState in _masterStateList)
            {
                ListViewItem item =
                    new ListViewItem(uiState.Name);
                // The row's Tag is the very object in _masterStateList, so edits made through the
                // selected row change the working list directly.
                item.Tag = uiState;
                fileStatesListView.Items.Add(item);
            }

            //// Initialize the state properties

            UpdateFileStatePropertyControls();

            // With no row selected, as after construction or after the list was cleared, the call
            // above disabled the flag checkboxes and this turns off rename, delete and the moves.
            UpdateFileStatesToolStripButtons();

            UpdateListViewColumnWidth(fileStatesListView);
        }

        /// <summary>
        /// Loads the width and height of the form from the view settings
        /// </summary>
        private void LoadFormSize()
        {
            // Reads the stored window size through the report control's property-exchange object,
            // opened for loading (CreateAsXML true) under ViewSectionName.
            ReportControlGlobalSettings settings = new ReportControlGlobalSettings();
            PropExchange propExchange = settings.CreatePropExchange();
            propExchange.CreateAsXML(true, ViewSectionName);

            // When no saved settings are found the designer size is kept.
            if (ViewSettings.LoadViewProperties("{current}", ViewSectionName, propExchange))
            {
                int width = Width;
                int height = Height;

                // The current size is the default, so a missing value leaves the size as it is; a
                // stored zero is ignored below.
                propExchange.ExchangeInt("WindowWidth", ref width, width);
                propExchange.ExchangeInt("WindowHeight", ref height, height);

                if (width != 0)
                {
                    Width = width;
                }
                if (height != 0)
                {
                    Height = height;
                }
            }
        }

        /// <summary>
        /// Stores the width and height of the form to the view settings
        /// </summary>
        private void SaveFormSize()
        {
            // Counterpart of LoadFormSize, run from FormClosing; the exchange is opened for saving
            // (CreateAsXML false).
            ReportControlGlobalSettings settings = new ReportControlGlobalSettings();

            PropExchange propExchange = settings.CreatePropExchange();
            propExchange.CreateAsXML(false, ViewSectionName);

            int width = Width;
            int height = Height;

            // When the form is maximized or minimized, RestoreBounds holds its normal size, so the
            // stored size is the normal window size rather than the maximized or minimized one.
            if (WindowState != FormWindowState.Normal)
            {
                width = RestoreBounds.Width;
                height = RestoreBounds.Height;
            }

            propExchange.ExchangeInt("WindowWidth", ref width, -1);
            propExchange.ExchangeInt("WindowHeight", ref height, -1);

            ViewSettings.SaveViewProperties("{current}", ViewSectionName, propExchange);
        }

        /// <summary>
        /// Updates the width of the single column in the given list view
        /// </summary>
        private void UpdateListViewColumnWidth(ListView listView)
        {
            // _inUpdateWidth is static, so the guard is shared by every instance of the form; a
            // call that arrives while a width is being set returns at once without resizing.
            if (_inUpdateWidth)
                return;

            _inUpdateWidth = true;

            int width = listView.DisplayRectangle.Width;

            // Sizes the column to its widest item first, then widens it to fill the view: with a
            // 200-pixel display area and 150-pixel content the column becomes 200, with 260-pixel
            // content it stays 260 and the view scrolls sideways.
            listView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);

            int contentWidth = listView.Columns[0].Width;
            listView.Columns[0].Width = Math.Max(contentWidth, width);

            _inUpdateWidth = false;
        }

        /// <summary>
        /// Sets every toolbar button and the export button from the working list size and the
        /// selected row. Example with three rows: row 0 selected gives Move Up off and Move Down
        /// on, row 2 gives the reverse, row 1 both on; with one row both are off.
        /// </summary>
        private void UpdateFileStatesToolStripButtons()
        {
            // Export is offered only when there is at least one state.
            if (_masterStateList.Count > 0)
                exportButton.Enabled = true;
            else
                exportButton.Enabled = false;

            // Add stays available below MaximumStates, so at most 32 states can be created through
            // the toolbar.
            if (_masterStateList.Count < MaximumStates)
                fileStatesToolStrip_Add.Enabled = true;
            else
                fileStatesToolStrip_Add.Enabled = false;

            // Rename, delete and both moves need a selected row; the move handlers rely on this
            // and on the edge checks below, since they read SelectedItems[0] and step one row
            // without their own bounds checks.
            if (fileStatesListView.SelectedItems.Count > 0)
            {
                fileStatesToolStrip_Rename.Enabled = true;
                fileStatesToolStrip_Delete.Enabled = true;

                if ((fileStatesListView.Items.Count > 1))
                {
                    if (fileStatesListView.SelectedItems[0].Index == 0)
                    {
                        fileStatesToolStrip_MoveUp.Enabled = false;
                        fileStatesToolStrip_MoveDown.Enabled = true;
                    }
                    else if (fileStatesListView.SelectedItems[0].Index == fileStatesListView.Items.Count - 1)
                    {
                        fileStatesToolStrip_MoveUp.Enabled = true;
                        fileStatesToolStrip_MoveDown.Enabled = false;
                    }
                    else
                    {
                        fileStatesToolStrip_MoveUp.Enabled = true;
                        fileStatesToolStrip_MoveDown.Enabled = true;                        
                    }
                }
                else
                {
                    fileStatesToolStrip_MoveUp.Enabled = false;
                    fileStatesToolStrip_MoveDown.Enabled = false;
                }
            }
            else
            {
                fileStatesToolStrip_Rename.Enabled = false;
                fileStatesToolStrip_Delete.Enabled = false;
                fileStatesToolStrip_MoveUp.Enabled = false;
                fileStatesToolStrip_MoveDown.Enabled = false;
            }
        }

        /// <summary>
        /// Update the property-specific controls to reflect 
        /// the values of the currently selected state
        /// </summary>
        private void UpdateFileStatePropertyControls()
        {
            // Copies the selected state's flags into the checkboxes. Outside _inWorkflowUpdate,
            // setting Checked raises the CheckedChanged handlers, which write the same values back
            // into the selected state.
            if (fileStatesListView.SelectedItems.Count > 0)
            {
                uFileState uiState =
                    fileStatesListView.SelectedItems[0].Tag as uFileState;

                //// Update the state tasks

                publishedCheckBox.Checked = uiState.Published;

                //// Updated the controlling checkboxes

                allowOnAddOrCheckInCheckBox.Checked = uiState.AllowOnAddOrCheckIn;
                defaultOnAddAndCheckInCheckBox.Checked = uiState.DefaultOnAddAndCheckIn;

                //// Enable the checkboxes

                publishedCheckBox.Enabled = true;
                allowOnAddOrCheckInCheckBox.Enabled = true;
                // The default checkbox is editable only when the state is allowed on add or
                // check-in, the same rule allowOnAddOrCheckInCheckBox_CheckedChanged enforces.
                defaultOnAddAndCheckInCheckBox.Enabled = 
                    allowOnAddOrCheckInCheckBox.Checked;
            }
            else
            {
                //// Disable the checkboxes

                publishedCheckBox.Enabled = false;
                // With no selection the checkboxes keep their last Checked values but cannot be
                // changed by the user, which keeps the CheckedChanged handlers from reading
                // SelectedItems[0] on an empty selection.
                allowOnAddOrCheckInCheckBox.Enabled = false;
                defaultOnAddAndCheckInCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// Lists every other state in the allowable-previous list view, checked when the selected
        /// state accepts it as a previous state. Transitions are stored only as each state's
        /// AllowedPreviousStates ids, so a move from X to Y exists when Y lists X.
        /// </summary>
        private void UpdateAllowablePreviousStates()
        {
            //// Clear the current list view items

            allowablePreviousStatesListView.Items.Clear();

            if (fileStatesListView.SelectedItems.Count > 0)
            {
                //// Get the state associated with the currently selected list view item

                uFileState selectedUIState =
                    fileStatesListView.SelectedItems[0].Tag as uFileState;

                //// Populate the list view with all of the other states

                foreach (uFileState otherUIState in _masterStateList)
                {
                    // A state is never offered as its own previous state.
                    if (otherUIState.ID != selectedUIState.ID)
                    {
                        ListViewItem item =
                            new ListViewItem(otherUIState.Name);
                        item.Tag = otherUIState;
                        // Example: if the selected state B holds previous ids {A}, row A is
                        // checked and row C is not.
                        item.Checked = selectedUIState.IsAnAllowedPreviousState(otherUIState.ID);

                        allowablePreviousStatesListView.Items.Add(item);
                    }
                }
            }

            UpdateListViewColumnWidth(allowablePreviousStatesListView);
        }

        /// <summary>
        /// Reverse view of the same data as UpdateAllowablePreviousStates: a row is checked when
        /// that other state lists the selected state as a previous state, so checking a row here
        /// edits the other state, not the selected one.
        /// </summary>
        private void UpdateAllowableSubsequentStates()
        {
            //// Clear the current list view items

            allowableSubsequentStatesListView.Items.Clear();

            if (fileStatesListView.SelectedItems.Count > 0)
            {
                //// Get the state associated with the currently selected list view item

                uFileState selectedUIState =
                    fileStatesListView.SelectedItems[0].Tag as uFileState;

                //// Populate the list view with all of the other states

                foreach (uFileState otherUIState in _masterStateList)
                {
                    if (otherUIState.ID != selectedUIState.ID)
                    {
                        ListViewItem item =
                            new ListViewItem(otherUIState.Name);
                        item.Tag = otherUIState;
                        // Example: selected B; if C holds previous ids {B}, row C is checked,
                        // meaning B may move on to C.
                        item.Checked = otherUIState.IsAnAllowedPreviousState(selectedUIState.ID);

                        allowableSubsequentStatesListView.Items.Add(item);
                    }
                }
            }

            UpdateListViewColumnWidth(allowableSubsequentStatesListView);
        }

        /// <summary>
        /// True when the list is empty or any state is allowed on add or check-in; the OK handler
        /// refuses to save when this is false.
        /// </summary>
        private bool CheckAllowOnAddOrCheckIn()
        {
            //// There must be at least one file state which is marked allow on add or check in
            //// However, it's OK for the master state list to be empty

            if (_masterStateList.Count == 0)
                return true;

            foreach (uFileState state in _masterStateList)
            {
                if (state.AllowOnAddOrCheckIn)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the states that cannot be reached: starting from the states allowed on add or
        /// check-in, it keeps adding any state that lists an already reached state as previous
        /// until a pass adds nothing. Unreached states are appended to statesNotUsed, which is not
        /// cleared first, and the result is false when any remain.
        /// </summary>
        private bool VerifyAllStatesAccessible(ref List<uFileState> statesNotUsed)
        {
            // All states must be accessible from a state where AllowOnAddOrCheckIn is true

            if (_masterStateList.Count == 0)
                return true;

            // Reached states by id; remainingStates holds those not yet reached.
            Dictionary<int, uFileState> accessSet = new Dictionary<int, uFileState>();
            Dictionary<int, uFileState> remainingStates = new Dictionary<int, uFileState>();

            foreach (uFileState state in _masterStateList)
            {
                if (state.AllowOnAddOrCheckIn)
                    accessSet[state.ID] = state;
                else
                    remainingStates[state.ID] = state;
            }

            // When every state is allowed on add or check-in there is nothing to search.
            if(remainingStates.Count > 0)
            {
                // Ids reached in the current pass; they are removed from remainingStates only
                // after the pass because a dictionary cannot be changed while it is being
                // enumerated.
                List<int> addedToAccessSet = new List<int>();

                do
                {
                    foreach (KeyValuePair<int, uFileState> pair in remainingStates)
                    {
                        int[] previousStates = pair.Value.AllowedPreviousStates;
                        foreach (int previousStateId in previousStates)
                        {
                            // accessSet grows during the pass, so a state reached early in a pass
                            // can already let a later one in. Example: A allowed on add, B with
                            // previous {A}, C with previous {B}, D with previous {D}: B and C are
                            // reached within one or two passes depending on enumeration order, the
                            // next pass adds nothing and D is reported.
                            if (accessSet.ContainsKey(previousStateId))
                            {
                                accessSet[pair.Key] = pair.Value;
                                addedToAccessSet.Add(pair.Key);
                                break;
                            }
                        }
                    }

                    if(addedToAccessSet.Count <= 0)
                    {
                        // Neither remainingStates nor addedToAccessSet changed for this iteration
                        // break out to prevent an endless loop

                        break;
                    }

                    foreach(int stateId in addedToAccessSet)
                    {
                        remainingStates.Remove(stateId);
                    }
                    addedToAccessSet.Clear();

                } while (remainingStates.Count > 0);
            }

            if(remainingStates.Count > 0)
            {
                statesNotUsed.AddRange(remainingStates.Values);
            }

            // Returns whether remainingStates ended up empty.
            return remainingStates.Count > 0 ? false : true;
        }

        /// <summary>
        /// Returns the state with the provided ID
        /// </summary>
        private uFileState FindStateByID(int id)
        {
            // Linear search of the working list; null when no state has the id.
            foreach (uFileState state in _masterStateList)
            {
                if (state.ID == id)
                    return state;
            }

            return null;
        }

        /// <summary>
        /// Returns the state with the provided name
        /// </summary>
        private uFileState FindStateByName(string name)
        {
            // Case-insensitive, invariant-culture match, the same rule FileStateNameComparer uses;
            // null when no name matches. Add and rename rely on it for name uniqueness.
            foreach (uFileState state in _masterStateList)
            {
                if (StringUtility.EqualInvariantCultureIgnoreCase(state.Name, name))
                    return state;
            }

            return null;
        }

        private int GetStateID(string stateName)
        {
            foreach (uFileState state in _masterStateList)
            {
                // Unlike FindStateByName this compares with ==, so the match is exact and
                // case-sensitive; -1 when no state has the name.
                if (state.Name == stateName)
                    return state.ID;
            }

            return -1;
        }

        /// <summary>
        /// Adjusts the imported workflow so that the ids do not conflict with the existing states
        /// This is desirable in the event that the DB returns before the server has updated the
        /// configuration file
        /// </summary>
        private void AfterImportWorkflowAdjust()
        {
            // Ids are rewritten only when at least one imported id equals an id of the server's
            // original states.
            bool randomize = false;
            
            foreach (uFileState state in _masterStateList)
            {
                if (_originalMasterListById.ContainsKey(state.ID))
                {
                    randomize = true;
                    break;
                }
            }

            if (randomize)
            {
                // Maps every imported id to its final id, including ids that stay the same, so
                // UpdateAllowedPreviousStates can rewrite every reference in one pass.
                Dictionary<int, int> modifiedIds = new Dictionary<int, int>();

                // imported state ids conflict with the existing configuration
                // so state ids need to be re-written

                int randomizedId = random.Next(int.MinValue, Int32.MaxValue);

                // Clashing ids are replaced by consecutive values counting up from one random
                // start, skipping any value that is an original id; ids that do not clash are
                // kept. Example: originals {5, 9}, imported {5, 7}, start 100: state 5 becomes
                // 100, state 7 stays 7, and the map is {5→100, 7→7}.
                foreach (uFileState state in _masterStateList)
                {
	                int oldId = state.ID;

                    int newId = oldId;

                    if (_originalMasterListById.ContainsKey(newId))
                    {
                        do
                        {
                            // The increment is unchecked by default, so counting past int.MaxValue
                            // wraps to int.MinValue.
                            newId = randomizedId++;
                        } while (_originalMasterListById.ContainsKey(newId));
                    }

                    state.ID = newId;
                    // Add throws if two imported states share an id; importButton_Click shows such
                    // exceptions as an import error.
                    modifiedIds.Add(oldId, state.ID);
                }
                foreach (uFileState state in _masterStateList)
                {
                    // Second pass, after every id is final, so references to states later in the
                    // list are rewritten too.
                    state.UpdateAllowedPreviousStates(modifiedIds);
                }
            }
        }

        /// <summary>
        /// Given that the user has imported a new configuration, this method restores the the state ids
        /// that have the same name as state ids in the original configuration
        /// </summary>
        private void ProcessImportedWorkflow()
        {
            // Runs from the OK handler after an import. Imported states whose names match an
            // original state without regard to case take back that state's id and in-use flag,
            // references to their old ids are rewritten, and _removedStates is rebuilt as the
            // original states whose names no longer appear.
            Dictionary<int, int> modifiedIds = new Dictionary<int, int>();
            uFileState originalState;
            foreach (uFileState state in _masterStateList)
            {
                if(_originalMasterListByName.TryGetValue(state.Name, out originalState))
                {
                    // state already exists in the original configuration, so set its id to match

                    modifiedIds.Add(state.ID, originalState.ID);

                    state.ID = originalState.ID;
                    state.IsInUse = originalState.IsInUse;

                    // The OK handler sends a state as added when IsCreated is set and as updated
                    // when PropertiesChanged or IsRenamed is set; this call and the next decide
                    // which of those lists a matched state falls into.
                    state.ResetChangeFlags();
 
                    // updated all the state because a change for one, means a change for all
                    state.SetPropertiesChanged(); 
                }
            }

            // Example: an imported state named like original state 12 had id 40; the map {40→12}
            // turns every 40 in the allowed-previous lists into 12.
            if (modifiedIds.Count > 0)
            {
                foreach (uFileState state in _masterStateList)
                {
                    state.UpdateAllowedPreviousStates(modifiedIds);
                }
            }

            // deleted states are those in _originalMasterListByName not in _masterStateList

            _removedStates.Clear();

            // The removed records are the snapshot objects themselves, so their ids and IsInUse
            // values are the server's.
            foreach (KeyValuePair<string, uFileState> keyValuePair in _originalMasterListByName)
            {
                if(FindStateByName(keyValuePair.Key) == null)
                {
                    _removedStates.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }

        private FileState CreateLibraryFileState(uFileState uiFileState)
        {
            // Copies the editable state into the core FileState type sent to the server in
            // FileStatesToAdd and FileStatesToUpdate.
            return new FileState(uiFileState.Name,
                uiFileState.ID,
                uiFileState.Published,
                uiFileState.AllowOnAddOrCheckIn,
                uiFileState.DefaultOnAddAndCheckIn,
                uiFileState.IsInUse,
                uiFileState.AllowedPreviousStates);
        }

        /// <summary>
        /// Starting folder for the import and export dialogs: a fixed subfolder of the user's
        /// Personal (Documents) folder.
        /// </summary>
        private string WorkflowsFolder
        {
            get
            {
                const string specialFolder = "BarTender\\Workflows";

                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return System.IO.Path.Combine(path, specialFolder);
            }
        }

        #region Event Handlers

        #region Dialog buttons click event handlers

        /// <summary>
        /// Writes the working list to an XML file chosen by the user; cancelling the dialog does
        /// nothing.
        /// </summary>
        private void exportButton_Click(object sender, EventArgs e) 
        {
            Seagull.Librarian.FileDialog _saveFileDlg = new global::Seagull.Librarian.FileDialog();
            _saveFileDlg.Filter = Properties.Resources.fileFilterWorkflowSettings;
            _saveFileDlg.DefaultExt = "xml";
            _saveFileDlg.InitialDirectory = WorkflowsFolder;
            _saveFileDlg.OverwritePrompt = true;

            // Dialog view settings are kept under one key and the last-used path under another;
            // they are saved again only after the user confirms.
            _saveFileDlg.LoadViewSettings("XML Files");
            _saveFileDlg.LoadPathSettings("Librarian Workflows");

            if (_saveFileDlg.Save() == DialogResult.OK)
            {
                _saveFileDlg.SaveViewSettings("XML Files");
                _saveFileDlg.SavePathSettings("Librarian Workflows");

                string fileName = _saveFileDlg.FileName;
                // A name typed without an extension gets .xml added.
                if (!System.IO.Path.HasExtension(fileName))
                {
                    fileName = System.IO.Path.ChangeExtension(fileName, "xml");
                }
                
                // The export is stamped with the product's current workflow settings version.
                WorkflowSettings exportWorkflowSettings = new WorkflowSettings(Seagull.Librarian.Core.Identity.Product.WorkflowSettingsVersion);
                if (_masterStateList.Count > 0)
                {
                    exportWorkflowSettings.FileStatesSpecified = true;
                    // The live working list is handed over; no copy is made here.
                    exportWorkflowSettings.FileStates = _masterStateList;
                }
                else
                {
                    // An empty workflow is written with FileStates marked as not specified.
                    exportWorkflowSettings.FileStatesSpecified = false;
                }
                exportWorkflowSettings.Export(fileName);
            }
        }

        /// <summary>
        /// Replaces the working list with the states from an XML file. Nothing changes unless the
        /// file loads; after a load the ids are adjusted, the controls rebuilt and the dialog is
        /// marked as holding an imported workflow.
        /// </summary>
        private void importButton_Click(object sender, EventArgs e) 
        {
            Seagull.Librarian.FileDialog _openFileDlg = new global::Seagull.Librarian.FileDialog();
            
            _openFileDlg.Filter = Properties.Resources.fileFilterWorkflowSettings;
            _openFileDlg.DefaultExt = "xml";
            _openFileDlg.InitialDirectory = WorkflowsFolder;

            _openFileDlg.Multiselect = false;

            _openFileDlg.LoadViewSettings("Librarian Workflows");
            _openFileDlg.LoadPathSettings("Librarian Workflows");

            // Any result other than Cancel is treated as a chosen file.
            if (_openFileDlg.Open() != DialogResult.Cancel)
            {
                _openFileDlg.SaveViewSettings("Librarian Workflows");
                _openFileDlg.SavePathSettings("Librarian Workflows");

                string fileName = _openFileDlg.FileName;
                try
                {
                    WorkflowSettings importedSettings = null;
                    try
                    {
                        importedSettings = WorkflowSettings.Import(fileName);
                    }
                    catch(FileNotFoundException ex)
                    {
                        // A name given without an extension is retried once with .xml; any other
                        // missing file is rethrown and shown as an import error below.
                        if (!System.IO.Path.HasExtension(fileName))
                        {
                            fileName = System.IO.Path.ChangeExtension(fileName, "xml");
                            importedSettings = WorkflowSettings.Import(fileName);                            
                        }
                        else
                        {
                            throw ex;
                        }
                    }

                    //// Update the state lists

                    _masterStateList = importedSettings.FileStates;
                    // Deletions recorded before the import no longer apply;
                    // ProcessImportedWorkflow works out the deleted states again on OK by
                    // comparing names with the snapshots.
                    _removedStates.Clear();

                    // Stays set for the rest of the dialog, even if the user later edits by hand.
                    _importedWorkflow = true;
                    // Moves imported ids that clash with the server's ids out of the way;
                    // ProcessImportedWorkflow later gives same-named states their original ids
                    // back.
                    AfterImportWorkflowAdjust();

                    //// Reinitialize the control

                    fileStatesListView.Items.Clear();

                    // The list view was cleared first because InitializeStateControls appends a
                    // row for every state.
                    InitializeStateControls();
                    // No row is selected after the clear, so these two calls empty the
                    // allowable-state lists.
                    UpdateAllowablePreviousStates();
                    UpdateAllowableSubsequentStates();
                }
                catch (Exception ex)
                {
                    // Errors from reading the file or adjusting ids are shown, and the dialog
                    // stays open.
                    MessageBox.Show(
                        ex.Message,
                        Properties.Resources.workflowImportError,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Set by updateWorkflowTask_TaskCompleted; as an AutoResetEvent it returns to unsignaled
        /// once WaitAny has seen it, ready for the next OK.
        /// </summary>
        private AutoResetEvent _updateWorkflowCompletedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Holds only _updateWorkflowCompletedEvent, placed there by the constructor.
        /// </summary>
        WaitHandle[] _updateWorkflowCompletedWaitHandle = new System.Threading.WaitHandle[1];
        /// <summary>
        /// Outcome of the last update: null on success, otherwise the exception passed to
        /// TaskCompleted. It is written before the event is set, so the OK handler reads it only
        /// after the wait ends.
        /// </summary>
        private Exception _updatedWorkflowException;

        /// <summary>
        /// Body of the update task: args is the array given to Start, whose first element is the
        /// WorkflowChange built by the OK handler.
        /// </summary>
        void updateWorkflowTask_RunTask(object sender, object[] args)
        {
            WorkflowChange changes = args[0] as WorkflowChange;
            VaultManagerForm.Instance.WorkflowInterface.UpdateWorkflow(changes);
        }

        /// <summary>
        /// Records the result and then releases the wait loop in okButton_Click; the order matters,
        /// since the loop reads _updatedWorkflowException as soon as the event is set.
        /// </summary>
        void updateWorkflowTask_TaskCompleted(object sender, object[] args, Exception ex)
        {
            _updatedWorkflowException = ex;
            _updateWorkflowCompletedEvent.Set();
        }

        /// <summary>
        /// Validates the edits, builds one WorkflowChange from the differences against the original
        /// workflow, sends it, and closes with OK only when every step succeeds. Each failed or
        /// declined check returns early and leaves the dialog open; any exception is reported
        /// through Support.HandleException, also leaving it open.
        /// </summary>
        private void okButton_Click(
            object sender, 
            EventArgs e)
        {
            try
            {
                bool workflowDeleted = false;
                // An empty list where the server had states, or had states deleted here, means the
                // whole workflow goes away, so the user must confirm.
                if (_masterStateList.Count <= 0)
                {
                    if (_originalMasterListById.Count > 0 || _removedStates.Count > 0)
                    {
                        DialogResult result = MessageBox.Show(Librarian.Properties.Resources.workflowDeletedPrompt,
                        Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                            return;
                        // Carried into WorkflowChange.WorkflowDeleted below.
                        workflowDeleted = true;
                    }
                }

                //// Do a sanity check on the value of the 
                //// AllowOnAddOrCheckIn flag
                //// Because files are copied to Vault blindly (i.e., 
                //// they are just copied into one of the file state
                //// directories without regard for the DefaultOnAdd
                //// field in the vault.xml file), this ensures that 
                //// files will not be copied into a state which
                //// does not exist

                if (!CheckAllowOnAddOrCheckIn())
                {
                    MessageBox.Show(Librarian.Properties.Resources.allowOnAddOrCheckingError, 
                        Librarian.Properties.Resources.workflowTitle, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Done before the mapping prompt because it recomputes _removedStates and restores
                // original ids for same-named imported states.
                if (_importedWorkflow)
                {
                    ProcessImportedWorkflow();
                }

                Dictionary<int, int> deletedStatesMap = null;
                // Only deleted states still in use need a target state; unused ones are just
                // deleted.
                if (_removedStates.Count > 0)
                {
                    // want to prompt the user for a mapping from deleted states to

                    // only worry about removed file states which are in use
                    List<uFileState> removedFileStates = new List<uFileState>();
                    foreach (uFileState uiState in _removedStates.Values)
                    {
                        if (uiState.IsInUse)
                            removedFileStates.Add(uiState);
                    }

                    if (removedFileStates.Count > 0)
                    {
                        // With states left, the user chooses a replacement for each in-use deleted
                        // state; cancelling that dialog abandons OK.
                        if (_masterStateList.Count > 0)
                        {
                            FileStateMappingForm mappingForm = new FileStateMappingForm(removedFileStates, _masterStateList);

                            DialogResult result = mappingForm.ShowDialog();

                            if (result == DialogResult.OK)
                            {
                                mappingForm.GetDeletedStatesMap(out deletedStatesMap);
                            }
                            else
                            {
                                //// The user has cancelled
                                return;
                            }
                        }
                        else
                        {
                            //// The complete workflow is being deleted

                            deletedStatesMap = new Dictionary<int, int>();
                            // With no states left there is nothing to map to, so each in-use
                            // deleted id is mapped to -1. Example: deleted in-use ids 4 and 9 give
                            // {4→-1, 9→-1}.
                            foreach (uFileState uiState in removedFileStates)
                            {
                                deletedStatesMap.Add(uiState.ID, -1);
                            }
                        }
                    }                    
                }

                //// Now verify that every state is accessible

                List<uFileState> statesNotUsed = new List<uFileState>();
                // Unreachable states are listed for the user; an OK from that form returns here so
                // the workflow can be edited, and any other result goes on to save it anyway.
                if (!VerifyAllStatesAccessible(ref statesNotUsed))
                {
                    UnusedStatesForm unusedStatesForm = new UnusedStatesForm();
                    unusedStatesForm.States = statesNotUsed;
                    if (unusedStatesForm.ShowDialog(this) == DialogResult.OK)
                        return;
                }

                WorkflowChange change = new WorkflowChange();
                change.WorkflowDeleted = workflowDeleted;

                // Every removed state is deleted by id, in use or not.
                if (_removedStates.Count > 0)
                {
                    //// Update the work flow with all 
                    //// states which must be deleted 

                    List<int> removedStates = new List<int>();

                    foreach (uFileState state in _removedStates.Values)
                    {
                        removedStates.Add(state.ID);
                    }

                    change.FileStatesToDelete = removedStates;
                }

                // The map is attached only when it has entries.
                if (deletedStatesMap != null && deletedStatesMap.Count > 0)
                {
                    //// If mapping is specified then only the mapping must be sent 
                    //// down to the server
                    
                    change.FileStatesToMap = deletedStatesMap;
                }

                List<FileState> addedStates = new List<FileState>();
                List<FileState> updatedStates = new List<FileState>();
                List<int> orderedStates = new List<int>();

                // One pass sorts states into added (IsCreated) and updated (PropertiesChanged or
                // IsRenamed) and records the current order; a state can fall into both lists.
                foreach (uFileState state in _masterStateList)
                {
                    if (state.IsCreated)
                    {
                        addedStates.Add(CreateLibraryFileState(state));
                    }

                    if (state.PropertiesChanged || state.IsRenamed)
                    {
                        updatedStates.Add(CreateLibraryFileState(state));
                    }

                    orderedStates.Add(state.ID);
                }

                if (addedStates.Count > 0)
                {
                    change.FileStatesToAdd = addedStates;
                }

                if (updatedStates.Count > 0)
                {
                    change.FileStatesToUpdate = updatedStates;
                }

                // Order counts as changed when the count differs or any position holds a different
                // id. Example: original [3, 8, 1] and current [3, 1, 8] differ at index 1, so the
                // new order is sent; [3, 8, 1] again sends nothing.
                bool stateOrderChanged = true;

                if (_originalFileStatesOrder.Count == orderedStates.Count)
                {
                    stateOrderChanged = false;

                    for (int stateIndex = 0; stateIndex < orderedStates.Count; ++stateIndex)
                    {
                        if (_originalFileStatesOrder[stateIndex] != orderedStates[stateIndex])
                        {
                            stateOrderChanged = true;
                            break;
                        }
                    }
                }

                if (stateOrderChanged)
                {
                    change.FileStatesOrder = orderedStates;
                }

                //// Go ahead and post the workflow change if there are any changes

                if (change.HasChanges)
                {
                    // The update runs as a background task with a marquee progress display and no
                    // cancel; the task's own exception message is turned off because the failure
                    // is shown below.
                    LibrarianBackgroundTask updateWorkflowTask = new LibrarianBackgroundTask(VaultManagerForm.Instance);
                    updateWorkflowTask.ProgressCaption = Seagull.Librarian.Core.Identity.Product.Name;
                    updateWorkflowTask.ProgressMessage = Librarian.Properties.Resources.updatingWorkflowMessage;
                    updateWorkflowTask.ProgressBarStyle = ProgressBarStyle.Marquee;
                    updateWorkflowTask.AllowCancel = false;
                    updateWorkflowTask.ShowExceptionMessage = false;
                    updateWorkflowTask.RunTask += updateWorkflowTask_RunTask;
                    updateWorkflowTask.TaskCompleted += updateWorkflowTask_TaskCompleted;

                    // Cleared before starting so a failure from an earlier OK is not taken for
                    // this one.
                    _updatedWorkflowException = null;

                    updateWorkflowTask.Start(new object[] { change });

                    // Waits in 200 ms slices and calls Application.DoEvents between them so the
                    // window keeps processing messages until TaskCompleted sets the event; WaitAny
                    // then returns 0, ending the loop.
                    int result = WaitHandle.WaitTimeout;
                    while (result == WaitHandle.WaitTimeout)
                    {
                        result = WaitHandle.WaitAny(_updateWorkflowCompletedWaitHandle, 200, false);
                        if(result == WaitHandle.WaitTimeout )
                        {
                            Application.DoEvents();
                        }
                    }

                    // A failed update shows a resource message followed by the error text and
                    // keeps the dialog open so the user can try again or cancel.
                    if(_updatedWorkflowException != null)
                    {
                        string msg = Librarian.Properties.Resources.updateWorkflowError;
                        msg += "\n\n";
                        msg += _updatedWorkflowException.Message;

                        MessageBox.Show(msg, Seagull.Librarian.Core.Identity.Product.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Support.HandleException(ex);
                return;
            }

            // Reached only when every check passed and the update succeeded, or when there was
            // nothing to send.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The designer gives this button DialogResult.Cancel and makes it the form's CancelButton,
        /// so Escape does the same; FormClosing saves the size either way.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Raises HelpRequested as F1 would, so button and key share
        /// WorkflowSetupForm_HelpRequested.
        /// </summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            this.OnHelpRequested(new HelpEventArgs(MousePosition));
        }

        #endregion

        private void WorkflowSetupForm_HelpRequested(
            object sender, 
            System.Windows.Forms.HelpEventArgs hlpevent)
        {
            Seagull.Librarian.Core.HelpUtility.ShowTopic(VaultManagerForm.Instance, "WorkflowSetupDialog.html");
            // Marked handled so the event goes no further once the topic has been shown.
            hlpevent.Handled = true;
        }

        #region File state property control event handlers

        /// <summary>
        /// Writes the checkbox into the selected state, which exists because the checkbox is
        /// enabled only with a selection. Unchecking also clears the default flag, keeping the rule
        /// that only a state allowed on add or check-in can be the default.
        /// </summary>
        private void allowOnAddOrCheckInCheckBox_CheckedChanged(
            object sender, 
            EventArgs e)
        {
            if (!_inWorkflowUpdate)
            {
                ListViewItem item =
                    fileStatesListView.SelectedItems[0];
                uFileState uiState = item.Tag as uFileState;

                uiState.AllowOnAddOrCheckIn =
                    allowOnAddOrCheckInCheckBox.Checked;

                if (allowOnAddOrCheckInCheckBox.Checked)
                {
                    //// Enable the DefaultOnAddAndCheckIn checkbox

                    defaultOnAddAndCheckInCheckBox.Enabled = true;
                }
                else
                {
                    //// Disable and clear the DefaultOnAddAndCheckIn checkbox

                    defaultOnAddAndCheckInCheckBox.Enabled = false;
                    // This raises defaultOnAddAndCheckInCheckBox_CheckedChanged, which sets the
                    // selected state's default flag to false as well; the next line sets it
                    // directly.
                    defaultOnAddAndCheckInCheckBox.Checked = false;
                    uiState.DefaultOnAddAndCheckIn = false;
                }
            }
        }

        /// <summary>
        /// Checking makes the selected state the only default: every state's flag is cleared first,
        /// then the selected one is set. Example: A is default and B is checked, so A becomes false
        /// and B true. Unchecking only clears the selected state's flag.
        /// </summary>
        private void defaultOnAddAndCheckInCheckBox_CheckedChanged(
            object sender, 
            EventArgs e)
        {
            if (!_inWorkflowUpdate)
            {
                if (defaultOnAddAndCheckInCheckBox.Checked)
                {
                    //// Clear the DefaultOnAddAndCheckIn flag on all 
                    //// other states in the current workflow

                    foreach (uFileState state in _masterStateList)
                    {
                        state.DefaultOnAddAndCheckIn = false;
                    }
                }

                ListViewItem item =
                    fileStatesListView.SelectedItems[0];
                uFileState uiState = item.Tag as uFileState;

                uiState.DefaultOnAddAndCheckIn =
                    defaultOnAddAndCheckInCheckBox.Checked;
            }
        }

        private void publishedCheckBox_CheckedChanged(
            object sender, 
            EventArgs e)
        {
            // Stores the published flag on the selected state for user changes only.
            if (!_inWorkflowUpdate)
            {
                ListViewItem item =
                    fileStatesListView.SelectedItems[0];
                uFileState uiState = item.Tag as uFileState;

                uiState.Published =
                    publishedCheckBox.Checked;
            }
        }

        #endregion

        #region Allowable state event handlers

        /// <summary>
        /// A check here means the selected state accepts the row's state as a previous state, so
        /// the change goes into the selected state's list.
        /// </summary>
        private void allowablePreviousStatesListView_ItemChecked(
            object sender, 
            ItemCheckedEventArgs e)
        {
            //// Only make the change if the user is responsible 
            //// for the check event

            if (!_inWorkflowUpdate)
            {
                //// Get the state associated with the previous state item

                uFileState previousState =
                    e.Item.Tag as uFileState;

                if (fileStatesListView.SelectedItems.Count > 0)
                {
                    //// Get the state associated with the currently selected state item

                    uFileState selectedState =
                        fileStatesListView.SelectedItems[0].Tag as uFileState;

                    if (e.Item.Checked)
                    {
                        //// If checked then the previous state is valid

                        selectedState.AddAllowedPreviousState(previousState.ID);
                    }
                    else
                    {
                        //// If unchecked then the previous state is invalid

                        selectedState.RemoveAllowedPreviousState(previousState.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the single column filling the view after a resize.
        /// </summary>
        private void allowablePreviousStatesListView_SizeChanged(object sender, EventArgs e)
        {
            UpdateListViewColumnWidth(allowablePreviousStatesListView);
        }

        /// <summary>
        /// A check here means the row's state accepts the selected state as a previous state, so
        /// the change goes into the row's state, the inverse of the previous-states handler.
        /// </summary>
        private void allowableSubsequentStatesListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            //// Only make the change if the user is responsible 
            //// for the check event

            if (!_inWorkflowUpdate)
            {
                //// Get the state associated with the subsequent state item

                uFileState subsequentState =
                    e.Item.Tag as uFileState;

                if (fileStatesListView.SelectedItems.Count > 0)
                {
                    //// Get the state associated with the currently selected state item

                    uFileState selectedState =
                        fileStatesListView.SelectedItems[0].Tag as uFileState;

                    if (e.Item.Checked)
                    {
                        //// If checked then the previous state is valid

                        subsequentState.AddAllowedPreviousState(selectedState.ID);
                    }
                    else
                    {
                        //// If unchecked then the previous state is invalid

                        subsequentState.RemoveAllowedPreviousState(selectedState.ID);
                    }
                }
            }
        }

        private void allowableSubsequentStatesListView_SizeChanged(object sender, EventArgs e)
        {
            UpdateListViewColumnWidth(allowableSubsequentStatesListView);
        }
        #endregion

        #region File states toolstrip event handlers

        /// <summary>
        /// Adds a state with a free name and a random unused id, links it both ways with every
        /// existing state, selects a row and starts editing the new name.
        /// </summary>
        private void fileStatesToolStrip_Add_Click(object sender, EventArgs e)
        {
            //// Modify the name of the state for a new one

            string name = Properties.Resources.newFileStateName;
            // Tries the base name, then the base name with " 2", " 3" and so on, matched without
            // regard to case. Add is enabled only below MaximumStates states, so at most 31 names
            // are taken and one of the 32 candidates is free before the loop would give up.
            int i = 1;

            while (FindStateByName(name) != null)
            {
                i++;

                if (i > MaximumStates)
                {
                    break;
                }

                name = Properties.Resources.newFileStateName + " " + i.ToString();
            }

            int id;

            // Ids are drawn from the whole int range except int.MaxValue and redrawn until no
            // state in the working list has the same id.
            do
            {
                id = random.Next(int.MinValue, Int32.MaxValue);
            } while (_masterStateList.Any(state => state.ID == id));


            uFileState uiState =
                new uFileState(name, id);

            //// Set default values for the state

            uiState.AllowOnAddOrCheckIn = true;
            // A new state is allowed on add or check-in and published by default.
            uiState.Published = true;

            //// Update the allowable states for the entire workflow
            foreach (uFileState state in _masterStateList)
            {
                // Full linking: the new state accepts every existing state as previous, and every
                // existing state accepts the new one, so it is reachable and can move to any
                // state.
                uiState.AddAllowedPreviousState(state.ID);
                state.AddAllowedPreviousState(uiState.ID);
            }

            //// Add the uiState to the master list
            _masterStateList.Add(uiState);

            //// Add an item to the list view for the new state

            ListViewItem item = fileStatesListView.Items.Add(uiState.Name);
            item.Tag = uiState;

            //// Select the item

            fileStatesListView.Focus();

            // Selecting the first row raises SelectedIndexChanged, which refreshes all controls;
            // when a row is already selected the selection does not change, so the buttons and
            // allowable lists are refreshed here to show the new state.
            if (fileStatesListView.SelectedItems.Count == 0)
            {
                //// If nothing is selected then select the 
                //// first item in the list

                fileStatesListView.Items[0].Selected = true;
            }
            else
            {
                //// Update the state list view buttons (move, delete)

                UpdateFileStatesToolStripButtons();

                //// Update the allowable states list views

                UpdateAllowablePreviousStates();
                UpdateAllowableSubsequentStates();
            }

            //// Initiate a name edit on the new item

            item.BeginEdit();
        }

        /// <summary>
        /// Also wired to the list view's DoubleClick; starts an in-place edit that
        /// fileStatesListView_AfterLabelEdit validates.
        /// </summary>
        private void fileStatesToolStrip_Rename_Click(object sender, EventArgs e)
        {
            if (fileStatesListView.SelectedItems.Count > 0)
            {
                fileStatesListView.SelectedItems[0].BeginEdit();
            }
        }

        /// <summary>
        /// Removes the selected state, strips its id from every other state's allowed previous
        /// list, selects the row now at the same position or the last row, and records a state that
        /// came from the server for deletion.
        /// </summary>
        private void fileStatesToolStrip_Delete_Click(object sender, EventArgs e)
        {
            if (fileStatesListView.SelectedItems.Count <= 0)
                return;

            ListViewItem item =
                fileStatesListView.SelectedItems[0];
            int selectedIndex = 
                fileStatesListView.SelectedIndices[0];

            uFileState uiState =
                item.Tag as uFileState;

            //// Remove the state from the master list

            _masterStateList.Remove(uiState);

            //// Remove the state from all the previous state lists

            foreach (uFileState state in _masterStateList)
            {
                // Without this, other states would keep allowing a transition from an id that no
                // longer exists.
                state.RemoveAllowedPreviousState(uiState.ID);
            }

            //// Remove the item from the list view

            fileStatesListView.Items.Remove(item);

            //// Select an item from the list view based on where the selected

            if (fileStatesListView.Items.Count > 0)
            {
                // Example: with rows [A, B, C] and C at index 2 deleted, index 2 is past the end,
                // so B at index 1 becomes selected.
                if (selectedIndex >= fileStatesListView.Items.Count)
                    selectedIndex = fileStatesListView.Items.Count - 1;

                fileStatesListView.Items[selectedIndex].Selected = true;
            }

            UpdateFileStatesToolStripButtons();

            // States created in this dialog are simply dropped. After an import, deletions are
            // worked out by name in ProcessImportedWorkflow instead.
            if (!_importedWorkflow && !uiState.IsCreated)
            {
                //// Record deleted state by Id and Name

                uFileState originalState;

                // Rename deleted state's name back to it's original name!!!
                if(uiState.IsRenamed && _originalMasterListById.TryGetValue(uiState.ID, out originalState))
                {
                    // A renamed server state is recorded under its server name, taken from the
                    // snapshot, so a new state given that name can take it back in AfterLabelEdit.
                    uiState.Name = originalState.Name;
                    uiState.ResetChangeFlags();
                    // updated all the state because a change for one, means a change for all
                    uiState.SetPropertiesChanged(); 
                }

                // Add throws if a state with this name, in any case, is already recorded.
                _removedStates.Add(uiState.Name, uiState);
            }
        }

        /// <summary>
        /// Moves the selected row and its state up one place, keeping the list view and
        /// _masterStateList in the same order. Needs a selected row that is not the first, which
        /// the toolbar state ensures; example: index 2 is removed and reinserted at 1 in both
        /// lists.
        /// </summary>
        private void fileStatesToolStrip_MoveUp_Click(object sender, EventArgs e)
        {
            ListViewItem item =
                fileStatesListView.SelectedItems[0];
            int selectedIndex =
                fileStatesListView.SelectedIndices[0];

            //// Remove the item and insert it one row up in the list view

            fileStatesListView.Items.RemoveAt(selectedIndex);
            fileStatesListView.Items.Insert(selectedIndex - 1, item);

            //// Update the order of the master state list

            _masterStateList.RemoveAt(selectedIndex);
            _masterStateList.Insert(selectedIndex - 1, item.Tag as uFileState);

            //// Update the state list view buttons (move, delete)

            UpdateFileStatesToolStripButtons();
        }

        /// <summary>
        /// Mirror of move up: needs a selected row that is not the last; index 1 goes to 2 in both
        /// lists.
        /// </summary>
        private void fileStatesToolStrip_MoveDown_Click(object sender, EventArgs e)
        {
            ListViewItem item =
                fileStatesListView.SelectedItems[0];
            int selectedIndex =
                fileStatesListView.SelectedIndices[0];

            //// Remove the item and insert it one row down in the list view

            fileStatesListView.Items.RemoveAt(selectedIndex);
            fileStatesListView.Items.Insert(selectedIndex + 1, item);

            //// Update the order of the master state list

            _masterStateList.RemoveAt(selectedIndex);
            _masterStateList.Insert(selectedIndex + 1, item.Tag as uFileState);

            //// Update the state list view buttons (move, delete)

            UpdateFileStatesToolStripButtons();
        }

        #endregion

        #region File states list view event handlers

        /// <summary>
        /// F2 starts a name edit on the selected row, like the Rename button.
        /// </summary>
        private void fileStatesToolStrip_KeyEventHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F2)
            {
                if (fileStatesListView.SelectedItems.Count > 0)
                {
                    fileStatesListView.SelectedItems[0].BeginEdit();
                }
            }
        }

        /// <summary>
        /// Validates a name edit before the list view applies it: empty names and names already
        /// used by another state, compared without regard to case, are rejected, and a case-only
        /// change to the state's own name is allowed.
        /// </summary>
        private void fileStatesListView_AfterLabelEdit(
            object sender,
            LabelEditEventArgs e)
        {
            //// Check for an empty label
            //// The label must have at least one character

            if (string.IsNullOrEmpty(e.Label))
            {
                // The list view passes a null label when the edit is cancelled, so this covers
                // that case too.
                e.CancelEdit = true;
                return;
            }

            //// Check for an existing label

            uFileState existingState = FindStateByName(e.Label);
            if (existingState != null)
            {
                uFileState editedState =
                    fileStatesListView.Items[e.Item].Tag as uFileState;

                // Same state: an exact-case match means nothing changed, so the edit ends without
                // touching the state; a case-only difference falls through and renames.
                if (editedState.Equals(existingState))
                {
                    //// The name of the edited state is unchanged

                    if (Seagull.BtSystem.Support.Utils.EqualInvariantCulture(existingState.Name, e.Label, false))
                    {
                        return;
                    }
                }
                else
                {
                    //// There is an existing state and the user does
                    //// not intend to modify the state

                    Support.ShowMessage(Properties.Resources.stateExistsError,
                        MessageBoxIcon.Error);

                    e.CancelEdit = true;
                    return;
                }
            }

            ListViewItem item =
                fileStatesListView.Items[e.Item];
            uFileState uiState =
                item.Tag as uFileState;

            //// Set the state's name to the new label

            uiState.Name = e.Label;

            uFileState deletedState;

            // A new state given the name of a deleted state takes over the deleted state's identity.

            if (!_importedWorkflow 
                && uiState.IsCreated
                && _removedStates.Count > 0)
            {
                // Only for a state created in this dialog and not after an import: if its new name
                // matches a deleted server state, it takes that state's id and in-use flag,
                // references to its temporary id are rewritten, and the deleted record is dropped
                // so the state is no longer sent for deletion.
                if(_removedStates.TryGetValue(uiState.Name, out deletedState))
                {
                    int oldId = uiState.ID;
                    uiState.ID = deletedState.ID;
                    uiState.IsInUse = deletedState.IsInUse;

                    Dictionary<int, int> modifiedIds = new Dictionary<int, int>();
                    // Example: a new state with random id 123 renamed to a deleted state's name
                    // with id 7; the map {123→7} rewrites every allowed-previous reference to 123.
                    modifiedIds.Add(oldId, uiState.ID);
                    foreach (uFileState state in _masterStateList)
                    {
                        state.UpdateAllowedPreviousStates(modifiedIds);
                    }

                    uiState.ResetChangeFlags();
                    // updated all the state because a change for one, means a change for all
                    uiState.SetPropertiesChanged();

                    _removedStates.Remove(uiState.Name);

                    // The allowable lists are rebuilt with the flag set so that filling them does
                    // not write check states back into the states.
                    _inWorkflowUpdate = true;

                    UpdateAllowablePreviousStates();
                    UpdateAllowableSubsequentStates();

                    _inWorkflowUpdate = false;
                }
            }
        }

        /// <summary>
        /// The flag is set around the refresh so that setting checkboxes and checked rows for the
        /// new selection is not treated as user edits of that state.
        /// </summary>
        private void fileStatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            _inWorkflowUpdate = true;

            //// Update all of the controls in the dialog since
            //// the selected state has changed

            UpdateFileStatesToolStripButtons();
            UpdateFileStatePropertyControls();
            UpdateAllowablePreviousStates();
            UpdateAllowableSubsequentStates();

            _inWorkflowUpdate = false;
        }

        private void fileStatesListView_SizeChanged(object sender, EventArgs e)
        {
            UpdateListViewColumnWidth(fileStatesListView);
        }

        /// <summary>
        /// The row being dragged; non-null only while DoDragDrop is running, which is how DragEnter
        /// tells this list's own rows from outside data.
        /// </summary>
        private ListViewItem _draggedItem;

        private void fileStatesListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            _insertLine = Rectangle.Empty;
            _draggedItem = e.Item as ListViewItem;
            // DoDragDrop returns only after the drop completes or is cancelled, and the item is
            // forgotten then.
            fileStatesListView.DoDragDrop(e.Item, DragDropEffects.Move);
            _draggedItem = null;
        }

        private void fileStatesListView_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts only the list's own items, with the effect ItemDrag offers: Move. Anything
            // dragged in from outside is refused.
            e.Effect = _draggedItem != null ? e.AllowedEffect : DragDropEffects.None;
        }

        /// <summary>
        /// Insertion marker last drawn in red, as a zero-height rectangle; Empty when none is
        /// showing.
        /// </summary>
        private Rectangle _insertLine = Rectangle.Empty;

        /// <summary>
        /// Draws a red line at the top edge of the row under the pointer when the pointer is in its
        /// upper half, at the bottom edge otherwise, and redraws only when the target line changes:
        /// the old line is painted over in white first, then the new one drawn. Example: a 20-pixel
        /// row from Y 40 to 60 puts the line at 40 for Y up to 50 and at 60 for Y above 50.
        /// </summary>
        private void fileStatesListView_DragOver(object sender, DragEventArgs e)
        {
            Point pt =
                fileStatesListView.PointToClient(
                    new Point(e.X, e.Y));

            ListViewHitTestInfo lvhit =
                fileStatesListView.HitTest(pt);

            if (lvhit != null && lvhit.Item != null)
            {
                Rectangle lineRect = Rectangle.Empty;

                Rectangle bounds =
                    lvhit.Item.Bounds;

                if (pt.Y > bounds.Top + (bounds.Height / 2))
                {
                    lineRect = new Rectangle(
                            bounds.Left,
                            bounds.Bottom,
                            bounds.Width,
                            0);
                }
                else
                {
                    lineRect = new Rectangle(
                            bounds.Left,
                            bounds.Top,
                            bounds.Width,
                            0);
                }

                if (_insertLine != lineRect)
                {
                    Graphics g =
                        Graphics.FromHwnd(
                            fileStatesListView.Handle);

                    g.DrawLine(Pens.White, 
                                _insertLine.Left,
                                _insertLine.Top,
                                _insertLine.Right,
                                _insertLine.Bottom);

                    _insertLine = lineRect;

                    g.DrawLine(Pens.Red, 
                                _insertLine.Left,
                                _insertLine.Top,
                                _insertLine.Right,
                                _insertLine.Bottom);
                    // The Graphics object is created per redraw and disposed here.
                    g.Dispose();
                }
            }
        }

        /// <summary>
        /// Moves the dragged row to the drop position using the same upper-half/lower-half rule as
        /// DragOver, applies the same move to _masterStateList, then erases the marker.
        /// </summary>
        private void fileStatesListView_DragDrop(object sender, DragEventArgs e)
        {
            Point pt =
                fileStatesListView.PointToClient(
                    new Point(e.X, e.Y));

            ListViewHitTestInfo lvhit =
                fileStatesListView.HitTest(pt);

            if (lvhit != null && lvhit.Item != null)
            {
                bool move = false;
                bool above = true;

                //// Determine whether the dragged item should be 
                //// moved or not

                Rectangle bounds =
                    lvhit.Item.Bounds;

                if (pt.Y > bounds.Top + (bounds.Height / 2))
                {
                    above = false;
                }
                else
                {
                    above = true;
                }

                int draggedItemIndex =
                    _draggedItem.Index;

                int currentItemIndex =
                    lvhit.Item.Index;

                // No move when the drop position is where the row already is: on itself, on the
                // lower half of the row just above it, or on the upper half of the row just below
                // it.
                if (draggedItemIndex == currentItemIndex)
                {
                    move = false;
                }
                else if (draggedItemIndex == currentItemIndex + 1
                    && above == false)
                {
                    move = false;
                }
                else if (draggedItemIndex == currentItemIndex - 1
                    && above == true)
                {
                    move = false;
                }
                else
                {
                    move = true;
                }

                if (move)
                {
                    ListViewItem draggedCopy =
                        _draggedItem.Clone() as ListViewItem;

                    int newDraggedItemIndex;

                    if (above)
                    {
                        newDraggedItemIndex = currentItemIndex;
                    }
                    else
                    {
                        newDraggedItemIndex = currentItemIndex + 1;
                    }

                    // The copy is inserted first, which shifts the original one place down when it
                    // sat at or after the insertion point; removeAtIndex accounts for that.
                    // Example: rows [A, B, C, D], A dropped on the lower half of C inserts at 3
                    // ([A, B, C, A', D]) and removes at 0 ([B, C, A', D]); D dropped on the upper
                    // half of B inserts at 1 and removes at 4 ([A, D', B, C]).
                    int removeAtIndex;
                    if (currentItemIndex > draggedItemIndex)
                        removeAtIndex = draggedItemIndex;
                    else
                        removeAtIndex = draggedItemIndex + 1;

                    //// The order doesn't matter. just be sure to remove the dragged item
                    //// at the correct index.

                    fileStatesListView.Items.Insert(newDraggedItemIndex, draggedCopy);
                    fileStatesListView.Items.RemoveAt(removeAtIndex);

                    // The same insert and remove on the working list keeps it in row order, which
                    // is the order the OK handler sends.
                    _masterStateList.Insert(newDraggedItemIndex, draggedCopy.Tag as uFileState);
                    _masterStateList.RemoveAt(removeAtIndex);
                }

                Graphics g =
                    Graphics.FromHwnd(
                        fileStatesListView.Handle);

                // Paints over the marker in white; _insertLine keeps its value until the next
                // ItemDrag resets it.
                g.DrawLine(Pens.White,
                            _insertLine.Left,
                            _insertLine.Top,
                            _insertLine.Right,
                            _insertLine.Bottom);
                g.Dispose();
            }
        }

        /// <summary>
        /// Erases the marker when the pointer leaves the list and forgets it, so the next DragOver
        /// draws a fresh one.
        /// </summary>
        private void fileStatesListView_DragLeave(object sender, EventArgs e)
        {
            if (_insertLine != Rectangle.Empty)
            {
                Graphics g =
                    Graphics.FromHwnd(
                        fileStatesListView.Handle);

                g.DrawLine(Pens.White,
                            _insertLine.Left,
                            _insertLine.Top,
                            _insertLine.Right,
                            _insertLine.Bottom);
                g.Dispose();

                _insertLine = Rectangle.Empty;
            }
        }

        #endregion

        #region Form control event handlers

        /// <summary>
        /// Re-entry guard for UpdateListViewColumnWidth, shared by every instance because it is
        /// static.
        /// </summary>
        static bool _inUpdateWidth;

        /// <summary>
        /// Runs on every close, OK or cancel, so the size is saved either way.
        /// </summary>
        private void WorkflowSetupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveFormSize();
        }

        #endregion

        #endregion
    }
}
