// Replaces Seagull.Librarian.SubmitForm (working replacement): asks for the comment, the workflow
// state and whether to keep the files checked out before files are added, checked in, commented,
// rolled back or moved to another state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Seagull.Librarian.Core;

namespace Seagull.Librarian
{
    public class SubmitForm : Form
    {
        public enum SubmitMode
        {
            /// <summary>
            /// Adding files or checking them in: comment, state, keep checked out.
            /// </summary>
            Add,
            /// <summary>
            /// The paths carry their revision ("path?r3"): state and comment.
            /// </summary>
            ChangeState,
            Comment,
            AddComment = Comment,
            EditComment,
            /// <summary>
            /// A new revision from an old one: comment and state.
            /// </summary>
            Rollback
        }

        private readonly SubmitMode _mode;
        private readonly bool _requireComment;

        private readonly ListBox _pathList = new ListBox { Name = "pathList" };
        private readonly TextBox _commentBox = new TextBox { Name = "commentBox", Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
        private readonly ComboBox _stateBox = new ComboBox { Name = "stateBox", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
        private readonly CheckBox _keepCheckedOutBox = new CheckBox { Name = "keepCheckedOutBox", Text = "Keep checked out", AutoSize = true };
        private readonly Button _okButton = new Button { Name = "okButton", Text = "OK" };
        private readonly Button _cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };

        public SubmitForm(string[] paths, SubmitMode mode)
        {
            _mode = mode;
            Text = mode == SubmitMode.Add ? "Add or Check In" : mode == SubmitMode.ChangeState ? "Change State"
                : mode == SubmitMode.Rollback ? "Rollback" : mode == SubmitMode.EditComment ? "Edit Comment" : "Add Comment";
            _pathList.Items.AddRange(paths);

            if (mode == SubmitMode.Add || mode == SubmitMode.ChangeState || mode == SubmitMode.Rollback)
            {
                FileState[] states = OfferedStates(paths, mode).ToArray();
                _stateBox.Items.AddRange(states);
                _stateBox.SelectedItem = states.FirstOrDefault(s => s.DefaultOnAddAndCheckIn && mode != SubmitMode.ChangeState);
            }
            if (mode == SubmitMode.Add)
            {
                VaultSettings settings = new VaultSettings();
                settings.Load();
                _requireComment = settings.RequireCommentOnCheckIn;
            }
            InitializeLayout(_stateBox.Items.Count > 0, mode == SubmitMode.Add);

            _commentBox.TextChanged += (sender, e) => UpdateOkButton();
            _stateBox.SelectedIndexChanged += (sender, e) => UpdateOkButton();
            _okButton.Click += okButton_Click;
            UpdateOkButton();
        }

        /// <summary>
        /// The comment typed. Kept in a field, since background tasks read it after the form closed.
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                _commentBox.Text = value;
            }
        }
        private string _comments = String.Empty;

        /// <summary>
        /// The state chosen, or null when none was (or there is no workflow).
        /// </summary>
        public FileState SelectedFileState { get; private set; }
        public bool LeaveCheckedOut { get; private set; }

        /// <summary>
        /// On add, check-in and rollback the states that allow add or check-in. On a change of state
        /// those that may follow the current state of every file; a file without a state may enter
        /// the workflow at a state that allows add or check-in.
        /// </summary>
        private static IEnumerable<FileState> OfferedStates(string[] paths, SubmitMode mode)
        {
            IEnumerable<FileState> states = new Workflow().GetStates();
            if (mode != SubmitMode.ChangeState)
                return states.Where(s => s.AllowOnAddOrCheckIn);

            RepositoryClientSupport repository = new RepositoryClientSupport();
            foreach (string path in paths)
            {
                FileState current = repository.GetCurrentState(path);
                states = states.Where(s => current == null ? s.AllowOnAddOrCheckIn
                    : s.Id != current.Id && s.AllowedPreviousStates != null && s.AllowedPreviousStates.Contains(current.Id)).ToList();
            }
            return states;
        }

        private void InitializeLayout(bool showStates, bool showKeepCheckedOut)
        {
            ClientSize = new Size(440, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            Label filesLabel = new Label { Text = "Files:", AutoSize = true, Location = new Point(10, 10) };
            _pathList.SetBounds(10, 28, 420, 80);
            Label commentLabel = new Label { Text = "Comment:", AutoSize = true, Location = new Point(10, 116) };
            _commentBox.SetBounds(10, 134, 420, 100);
            Label stateLabel = new Label { Text = "State:", AutoSize = true, Location = new Point(10, 248), Visible = showStates };
            _stateBox.SetBounds(80, 244, 200, 23);
            _stateBox.Visible = showStates;
            _keepCheckedOutBox.Location = new Point(10, 296);
            _keepCheckedOutBox.Visible = showKeepCheckedOut;
            _okButton.SetBounds(274, 294, 75, 25);
            _cancelButton.SetBounds(355, 294, 75, 25);
            Controls.AddRange(new Control[] { filesLabel, _pathList, commentLabel, _commentBox, stateLabel, _stateBox, _keepCheckedOutBox, _okButton, _cancelButton });
            CancelButton = _cancelButton;
        }

        /// <summary>
        /// A change of state needs a state; with RequireCommentOnCheckIn, adding needs a comment.
        /// </summary>
        private void UpdateOkButton()
        {
            _okButton.Enabled = (_mode != SubmitMode.ChangeState || _stateBox.SelectedItem != null)
                && !(_requireComment && _commentBox.Text.Trim().Length == 0);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            _comments = _commentBox.Text;
            SelectedFileState = _stateBox.SelectedItem as FileState;
            LeaveCheckedOut = _keepCheckedOutBox.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
