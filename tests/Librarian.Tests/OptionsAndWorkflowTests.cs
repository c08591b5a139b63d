/*
 * Answers each dialog of an opened main window as it appears, then checks the result in stored
 * settings, in the vault or in the workflow the window reads back. Answers are arranged with
 * Answer or Respond before the handler that raises the dialog is invoked. Dialogs raised from
 * inside another dialog get their answers inside the outer answer, just before the click that
 * leads to them. Workflows are compared as text from Describe, which sorts each state's previous
 * states so stored order does not matter. AddReviewWorkflow seeds three states for the tests that
 * need files placed in a state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AxXtremeReportControl;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using XtremeReportControl;
using Xunit;

namespace Librarian.Tests
{
    /// <summary>
    /// General Options, System Setup, Workflow Setup, Change State and Rollback, each on a vault of
    /// its own with the main window open behind the licence check and the dialogs answered.
    /// </summary>
    public class OptionsAndWorkflowTests : CommandTestBase
    {
        /// <summary>
        /// The one file the state tests put. A single revision is addressed as this path followed
        /// by ?n.
        /// </summary>
        private const string LabelPath = Root + "label.btw";

        [Fact]
        public void GeneralOptions_AreFollowedAtOnce_AndLoadedAtTheNextStart()
        {
            // The shared settings object is changed in place, so its values are kept here and
            // written back in finally. Polling is switched on so that unticking it below is a real
            // change.
            GeneralSettings settings = VaultManagerSettings.GeneralSettings;
            bool enabled = settings.DataPollingEnabled;
            int interval = settings.DataPollingInterval;
            GeneralSettings.DisplayStyle style = settings.UserNameStyle;
            settings.DataPollingEnabled = true;
            try
            {
                Open();
                ProgramFixture.Answer<ViewSettingsForm>(dialog =>
                {
                    Find<CheckBox>(dialog, "dataPollingCheckBox").Checked = false;
                    Find<NumericUpDown>(dialog, "intervalNumericUpDown").Value = 120;
                    // Index 3 is expected to be UserPrincipalName, as the asserts below check.
                    Find<ComboBox>(dialog, "userNameComboBox").SelectedIndex = 3;
                    Find<Button>(dialog, "okButton").PerformClick();
                });
                Ui.Invoke(Form, "generalOptionsToolStripMenuItem_Click");

                // The 120 from the dialog reaches the data manager multiplied by 1000.
                Assert.Equal(120000, Form.DataManager.RefreshInterval);
                // What the refresh OK starts, and the user-name columns, read.
                Assert.False(settings.DataPollingEnabled);
                Assert.Equal(GeneralSettings.DisplayStyle.UserPrincipalName, settings.UserNameStyle);

                // A fresh instance loaded from storage reads what the next start would.
                GeneralSettings next = new GeneralSettings();
                next.Load();
                Assert.False(next.DataPollingEnabled);
                Assert.Equal(120, next.DataPollingInterval);
                Assert.Equal(GeneralSettings.DisplayStyle.UserPrincipalName, next.UserNameStyle);
            }
            finally
            {
                settings.DataPollingEnabled = enabled;
                settings.DataPollingInterval = interval;
                settings.UserNameStyle = style;
                settings.Save();
            }
        }

        [Fact]
        public void SystemSetup_StoresItsFlagsInTheVault_AndShowsThemAtTheNextOpening()
        {
            Open();
            // Two passes with opposite values check that each box saves both true and false. The
            // comment box always takes the opposite of the other two.
            foreach (bool flag in new[] { true, false })
            {
                ProgramFixture.Answer<SystemSetupForm>(dialog =>
                {
                    Find<CheckBox>(dialog, "confirmOnCheckOutCheckBox").Checked = flag;
                    Find<CheckBox>(dialog, "requireCommentOnCheckInCheckBox").Checked = !flag;
                    Find<CheckBox>(dialog, "promptForCheckInCheckBox").Checked = flag;
                    Find<Button>(dialog, "okButton").PerformClick();
                });
                Ui.Invoke(Form, "vaultMenu_Administer_SystemSetup_Click");

                // Read back through a new VaultSettings, so the values come from the vault and not
                // from the dialog.
                VaultSettings stored = new VaultSettings();
                stored.Load();
                Assert.Equal(new[] { flag, !flag, flag },
                    new[] { stored.ConfirmOnCheckOut, stored.RequireCommentOnCheckIn, stored.PromptForCheckIn });
            }

            bool[] shown = null;
            // After the second pass, with flag false, the reopened dialog must show false, true,
            // false. Cancel leaves the stored values as they were.
            ProgramFixture.Answer<SystemSetupForm>(dialog =>
            {
                shown = new[] { dialog.ConfirmOnCheckOut, dialog.RequireCommentOnCheckIn, dialog.PromptForCheckIn };
                Find<Button>(dialog, "cancelButton").PerformClick();
            });
            Ui.Invoke(Form, "vaultMenu_Administer_SystemSetup_Click");
            Assert.Equal(new[] { false, true, false }, shown);
        }

        /// <summary>
        /// With no states, Change State offers Workflow Setup; the workflow built there reaches the
        /// vault, is exported, and imported into an empty vault comes back equal.
        /// </summary>
        [Fact]
        public void WorkflowBuiltInWorkflowSetup_ReachesTheVault_AndExportsAndImportsBackEqual()
        {
            Open();
            // Drag data that is not a list item, with None as its current effect. The list's
            // OnDragEnter must leave Effect at None.
            DragEventArgs outside = new DragEventArgs(new DataObject("from outside"), 1, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // The message Change State shows when there are no states is answered with OK, so
            // Workflow Setup opens.
            ProgramFixture.Answer<CustomMessageForm>(message => Find<Button>(message, "okButton").PerformClick());
            ProgramFixture.Answer<WorkflowSetupForm>(dialog =>
            {
                // AddState selects the state it adds, so the checkbox lines after each call set
                // the flags of that new state.
                AddState(dialog, "Draft");
                Find<CheckBox>(dialog, "defaultOnAddAndCheckInCheckBox").Checked = true;
                Find<CheckBox>(dialog, "publishedCheckBox").Checked = false;
                AddState(dialog, "Released");
                Find<CheckBox>(dialog, "allowOnAddOrCheckInCheckBox").Checked = false;
                AddState(dialog, "Review");
                Find<CheckBox>(dialog, "allowOnAddOrCheckInCheckBox").Checked = false;
                Find<CheckBox>(dialog, "publishedCheckBox").Checked = false;
                // Moves Review, the state just added and selected, above Released, giving Draft,
                // Review, Released.
                Ui.Field<ToolStripButton>(dialog, "fileStatesToolStrip_MoveUp").PerformClick();
                // Released follows Review only, and Draft no longer follows Review.
                SelectState(dialog, "Released");
                CheckItem(dialog, "allowablePreviousStatesListView", "Draft", false);
                SelectState(dialog, "Review");
                // Unticking Draft among Review's following states also removes Review from Draft's
                // previous states, as the expected lines show.
                CheckItem(dialog, "allowableSubsequentStatesListView", "Draft", false);
                Ui.Call(Find<ListView>(dialog, "fileStatesListView"), "OnDragEnter", outside);

                // Answers the save dialog with the name workflow. The file is imported below as
                // workflow.xml.
                ChooseFile(Local, "workflow");
                Find<Button>(dialog, "exportButton").PerformClick();
                Find<Button>(dialog, "okButton").PerformClick();
            });
            Ui.Invoke(Form.FilesPane, "fileMenu_ChangeState_Click");
            // Something dragged in from outside the list of states is refused.
            Assert.Equal(DragDropEffects.None, outside.Effect);

            // Read from the vault after the dialog has closed, so it reflects what OK posted.
            string[] built = Describe(Form.WorkflowInterface.GetStates());
            Assert.Equal(new[]
            {
                "Draft unpublished add default after Released",
                "Review unpublished after Draft,Released",
                "Released published after Review",
            }, built);

            // The inner vault starts with no states, so the import is their only source.
            using (new TestVault())
            {
                ProgramFixture.Answer<WorkflowSetupForm>(dialog =>
                {
                    ChooseFile(Local, "workflow.xml");
                    Find<Button>(dialog, "importButton").PerformClick();
                    Find<Button>(dialog, "okButton").PerformClick();
                });
                // Called directly this time, not through Change State.
                Form.ShowWorkflowSetup();
                Assert.Equal(built, Describe(Form.WorkflowInterface.GetStates()));
            }
        }

        /// <summary>
        /// OK refuses a workflow no file can enter, and offers to go back when a state can't be
        /// reached; Save Anyway posts it as it is.
        /// </summary>
        [Fact]
        public void WorkflowSetupOk_RefusesWhatNoFileCanEnter_AndOffersToGoBackForAnUnreachableState()
        {
            Open();
            List<string> unreachable = new List<string>();
            string refusal = null;
            bool openAfterRefusals = false;
            ProgramFixture.Answer<WorkflowSetupForm>(dialog =>
            {
                // Review is closed to add and loses Draft as a previous state, so nothing can
                // reach it.
                AddState(dialog, "Draft");
                AddState(dialog, "Review");
                Find<CheckBox>(dialog, "allowOnAddOrCheckInCheckBox").Checked = false;
                CheckItem(dialog, "allowablePreviousStatesListView", "Draft", false);

                // Going back from the unused-states form with OK leaves Workflow Setup open for
                // editing.
                ProgramFixture.Answer<UnusedStatesForm>(unused =>
                {
                    unreachable.AddRange(Find<ListBox>(unused, "statesListBox").Items.Cast<string>());
                    Find<Button>(unused, "okButton").PerformClick();
                });
                Find<Button>(dialog, "okButton").PerformClick();

                SelectState(dialog, "Draft");
                // With Draft closed to add as well, no file can enter any state, so OK refuses
                // with a message titled workflowTitle.
                Find<CheckBox>(dialog, "allowOnAddOrCheckInCheckBox").Checked = false;
                Respond(message =>
                {
                    refusal = message.Text;
                    message.DialogResult = DialogResult.OK;
                });
                Find<Button>(dialog, "okButton").PerformClick();
                // Checked inside the answer: after both refusals the dialog is still visible and
                // the vault still has no states.
                openAfterRefusals = dialog.Visible && Form.WorkflowInterface.GetStates().Count == 0;

                // Draft is opened to add again. Review is still unreachable, and Save Anyway posts
                // the workflow as it is.
                Find<CheckBox>(dialog, "allowOnAddOrCheckInCheckBox").Checked = true;
                ProgramFixture.Answer<UnusedStatesForm>(unused => Find<Button>(unused, "saveButton").PerformClick());
                Find<Button>(dialog, "okButton").PerformClick();
            });
            Form.ShowWorkflowSetup();

            Assert.Equal(new[] { "Review" }, unreachable);
            Assert.Equal(Properties.Resources.workflowTitle, refusal);
            Assert.True(openAfterRefusals);
            Assert.Equal(new[] { "Draft published add after Review", "Review published" },
                Describe(Form.WorkflowInterface.GetStates()));
        }

        [Fact]
        public void DeletingAStateFilesAreIn_MovesThemToTheStateChosen_AndEditsReachTheVault()
        {
            AddReviewWorkflow();
            // The file sits in Draft, the state about to be deleted.
            Vault.Put(LabelPath, new VaultItem { FileData = new byte[] { 1 }, State = "Draft" });
            Open();
            List<string> offered = null;
            ProgramFixture.Answer<WorkflowSetupForm>(dialog =>
            {
                SelectState(dialog, "Draft");
                // Deleting Draft while a file is in it makes OK ask where that file goes.
                Ui.Field<ToolStripButton>(dialog, "fileStatesToolStrip_Delete").PerformClick();
                // Edits of states the vault keeps go with the change.
                SelectState(dialog, "Released");
                Find<CheckBox>(dialog, "publishedCheckBox").Checked = false;
                CheckItem(dialog, "allowableSubsequentStatesListView", "Review", true);
                ProgramFixture.Answer<FileStateMappingForm>(mapping =>
                {
                    // The mapping panel holds a single combo, offering the remaining states Review
                    // and Released.
                    ComboBox choice = mapping.Controls.Find("mappingPanel", true)[0].Controls.OfType<ComboBox>().Single();
                    offered = choice.Items.Cast<string>().ToList();
                    choice.SelectedItem = "Released";
                    Find<Button>(mapping, "okButton").PerformClick();
                });
                Find<Button>(dialog, "okButton").PerformClick();
            });
            Form.ShowWorkflowSetup();

            Assert.Equal(new[] { "Review", "Released" }, offered);
            Assert.Equal(new[] { "Review published add after Released", "Released unpublished after Review" },
                Describe(Form.WorkflowInterface.GetStates()));
            // The file's state now reads Released, so the mapping chosen reached the vault.
            Assert.Equal("Released", new RepositoryClientSupport().GetCurrentState(LabelPath).Name);
        }

        [Fact]
        public void AStateDeletedAndAddedAgainInAnotherCase_KeepsItsFilesWithoutAsking()
        {
            AddReviewWorkflow();
            Vault.Put(LabelPath, new VaultItem { FileData = new byte[] { 1 }, State = "Review" });
            Open();
            bool asked = false;
            ProgramFixture.Answer<WorkflowSetupForm>(dialog =>
            {
                SelectState(dialog, "Review");
                Ui.Field<ToolStripButton>(dialog, "fileStatesToolStrip_Delete").PerformClick();
                // The same name in another case keeps the file's state under the new spelling, and
                // no mapping is asked for.
                AddState(dialog, "review");
                // The mapping answer is held in a using around the OK click only. asked records
                // whether it ran.
                using (ProgramFixture.Answer<FileStateMappingForm>(mapping =>
                {
                    asked = true;
                    Find<Button>(mapping, "okButton").PerformClick();
                }))
                    Find<Button>(dialog, "okButton").PerformClick();
            });
            Form.ShowWorkflowSetup();

            Assert.False(asked);
            Assert.Equal("review", new RepositoryClientSupport().GetCurrentState(LabelPath).Name);
        }

        [Fact]
        public void ChangeStateFromBothPanes_AndRollback_LeaveTheRevisionInTheStateChosen()
        {
            AddReviewWorkflow();
            // Two revisions, both Draft. Revision 2 is the current one.
            Vault.Put(LabelPath, new VaultItem { FileData = new byte[] { 1 }, State = "Draft" });
            Vault.Put(LabelPath, new VaultItem { FileData = new byte[] { 2 }, State = "Draft" });
            Open();
            RepositoryClientSupport repository = new RepositoryClientSupport();
            AxReportControl files = Ui.Field<AxReportControl>(Form.FilesPane, "fileReportControl");
            AxReportControl history = Ui.Field<AxReportControl>(Form.HistoryPane, "historyReportControl");
            // Waits for the file's row, matched by the path in Record.Tag, and focuses it so the
            // command acts on that file.
            ProgramFixture.WaitFor(() => files.Rows.Any(r => (string)r.Record.Tag == LabelPath));
            files.FocusedRow = files.Rows.First(r => (string)r.Record.Tag == LabelPath);

            ChooseState("Review");
            Ui.Invoke(Form.FilesPane, "fileMenu_ChangeState_Click");
            // Revision 2, the latest, is the one Files-pane Change State moves.
            ProgramFixture.WaitFor(() => repository.GetCurrentState(LabelPath + "?2").Name == "Review");
            // The history's last entry must record the state change.
            VaultItem change = Ui.HistoryOf(LabelPath).Last();
            Assert.Equal(new[] { "State Changed", "Review" }, new[] { change.Action, change.State });

            // The row for revision 1 is looked up again before each use rather than kept.
            Func<ReportRow> firstRevision = () =>
                history.Rows.FirstOrDefault(r => Form.DataManager.GetVaultItem((string)r.Record.Tag).Revision == 1);
            ProgramFixture.WaitFor(() => firstRevision() != null);
            history.FocusedRow = firstRevision();
            ChooseState("Review");
            Ui.Invoke(Form.HistoryPane, "historyMenu_ChangeState_Click");
            ProgramFixture.WaitFor(() => repository.GetCurrentState(LabelPath + "?1").Name == "Review");

            ProgramFixture.WaitFor(() => firstRevision() != null);
            history.FocusedRow = firstRevision();
            ChooseState("Review");
            // Rollback also asks for a state through the submit form, so ChooseState is arranged
            // before it.
            Ui.Invoke(Form.HistoryPane, "historyMenu_Rollback_Click");

            // Rolling back to revision 1 makes revision 3, with revision 1's bytes, the chosen
            // state and the rollback comment naming revision 1.
            VaultItem latest = Vault.Get(LabelPath, VaultItem.Property.FileData);
            Assert.Equal(new byte[] { 1 }, latest.FileData);
            Assert.Equal(3, latest.Revision);
            Assert.Equal("Review", latest.State);
            Assert.Equal(string.Format(Properties.Resources.commentRollback, 1), latest.Comment);
        }

        /// <summary>
        /// Draft (the default on add) leads to Review and Review to Released; files may be added
        /// or checked in in Draft or Review.
        /// </summary>
        private static void AddReviewWorkflow()
        {
            // Ids are 1, 2 and 3. The last argument lists previous states by id, so Review follows
            // 1, Released follows 2 and Draft follows none.
            new Workflow().UpdateWorkflow(new WorkflowChange
            {
                FileStatesToAdd = new List<FileState>
                {
                    new FileState("Draft", 1, true, true, true, false, new int[0]),
                    new FileState("Review", 2, true, true, false, false, new[] { 1 }),
                    new FileState("Released", 3, true, false, false, false, new[] { 2 }),
                },
            });
        }

        /// <summary>
        /// Answers the next submit form: picks the state and presses OK.
        /// </summary>
        private static void ChooseState(string state)
        {
            ProgramFixture.Answer<SubmitForm>(submit =>
            {
                ComboBox states = Find<ComboBox>(submit, "stateBox");
                // Items are FileState objects, so the match is made by Name. Single throws unless
                // exactly one offered state has that name.
                states.SelectedItem = states.Items.Cast<FileState>().Single(s => s.Name == state);
                Find<Button>(submit, "okButton").PerformClick();
            });
        }

        /// <summary>
        /// One line per state, in order: name, flags and the names of its allowed previous states.
        /// </summary>
        private static string[] Describe(IEnumerable<FileState> states)
        {
            // Maps ids to names so previous-state ids print as names. ToDictionary throws on a
            // duplicate id.
            Dictionary<int, string> names = states.ToDictionary(s => s.Id, s => s.Name);
            // For example, a published state allowed on add, with previous ids naming Released and
            // Draft, prints as "Review published add after Draft,Released", because the previous
            // names are sorted.
            return states.Select(s => s.Name + (s.Published ? " published" : " unpublished")
                + (s.AllowOnAddOrCheckIn ? " add" : "") + (s.DefaultOnAddAndCheckIn ? " default" : "")
                + (s.AllowedPreviousStates.Length > 0
                    ? " after " + string.Join(",", s.AllowedPreviousStates.Select(id => names[id]).OrderBy(n => n)) : ""))
                .ToArray();
        }

        /// <summary>
        /// Clicks Add and types the name into the label edit it opens; Enter ends the edit.
        /// </summary>
        private static void AddState(WorkflowSetupForm dialog, string name)
        {
            // Add opens a label edit on the new item.
            Ui.Field<ToolStripButton>(dialog, "fileStatesToolStrip_Add").PerformClick();
            // Mono's list view edits a label in a text box of its own.
            Control items = Ui.Field<Control>(Find<ListView>(dialog, "fileStatesListView"), "item_control");
            TextBox edit = Ui.Field<TextBox>(items, "edit_text_box");
            edit.Text = name;
            // Enter ends the edit and commits the name before the state is selected by it.
            Ui.Call(edit, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            SelectState(dialog, name);
        }

        private static void SelectState(WorkflowSetupForm dialog, string name)
        {
            // Selects the matching item and clears every other item, so at most one state is
            // selected. No match leaves none selected.
            foreach (ListViewItem item in Find<ListView>(dialog, "fileStatesListView").Items)
                item.Selected = item.Text == name;
        }

        private static void CheckItem(Form dialog, string listName, string name, bool check)
        {
            // Single throws unless exactly one item has the name.
            Find<ListView>(dialog, listName).Items.Cast<ListViewItem>().Single(i => i.Text == name).Checked = check;
        }
    }
}
