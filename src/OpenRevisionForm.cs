namespace Librarian
{
    /// <summary>
    /// Asks whether to open the latest published revision or the latest revision of files whose
    /// latest revision is not published.
    /// </summary>
    public partial class OpenRevisionForm : Seagull.Framework.Controls.FrameworkForm
    {
        public enum OpenRevisionResult
        {
            OpenPublished,
            OpenLatestRevision
        }

        public OpenRevisionForm()
            : base()
        {
            this.InitializeComponent();
        }

        public string Message
        {
            set { this.messageLabel.Text = value; }
        }

        /// <summary>
        /// The choice made; the published revision unless the user picks the latest.
        /// </summary>
        public OpenRevisionResult Result
        {
            get { return this.latestRadio.Checked ? OpenRevisionResult.OpenLatestRevision : OpenRevisionResult.OpenPublished; }
        }
    }
}
