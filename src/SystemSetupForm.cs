namespace Librarian
{
    /// <summary>
    /// Administer > System Setup: the vault-wide check-out and check-in options. The caller fills
    /// the flags before showing the form and stores them when it returns OK.
    /// </summary>
    public partial class SystemSetupForm : Seagull.Framework.Controls.FrameworkForm
    {
        public SystemSetupForm()
        {
            InitializeComponent();
        }

        public bool ConfirmOnCheckOut
        {
            get { return confirmOnCheckOutCheckBox.Checked; }
            set { confirmOnCheckOutCheckBox.Checked = value; }
        }

        public bool RequireCommentOnCheckIn
        {
            get { return requireCommentOnCheckInCheckBox.Checked; }
            set { requireCommentOnCheckInCheckBox.Checked = value; }
        }

        public bool PromptForCheckIn
        {
            get { return promptForCheckInCheckBox.Checked; }
            set { promptForCheckInCheckBox.Checked = value; }
        }
    }
}
