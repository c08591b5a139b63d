using System;

namespace Librarian
{
    /// <summary>
    /// Asks whether to replace a file, while several files are written: Yes, Yes to All (no more
    /// questions) or Cancel (none is written).
    /// </summary>
    public partial class MultiplyFileConfirmationForm : Seagull.Framework.Controls.FrameworkForm
    {
        public MultiplyFileConfirmationForm(string message, string title)
            : base()
        {
            this.InitializeComponent();
            this.messageLabel.Text = message;
            this.Text = title;
        }

        public bool YesToAll { get; private set; }

        private void yesToAllButton_Click(object sender, EventArgs e)
        {
            YesToAll = true;
        }
    }
}
