/*
 * Shows a fixed dialog with a message, a progress bar and a Cancel button that callers drive
 * through write-only properties. Clicking Cancel first raises the Cancel event, then closes the
 * form.
 */
using System;
using System.Windows.Forms;

namespace Librarian
{
    public partial class ProgressForm : Seagull.Framework.Controls.FrameworkForm
    {
        public event EventHandler Cancel = null;

        public string ProgressMessage
        {
            set { this.labelMessage.Text = value; }
        }

        public ProgressBarStyle ProgressBarStyle
        {
            set { this.progressBar1.Style = value; }
        }

        public int ProgressValue
        {
            set { this.progressBar1.Value = value; }
        }

        public ProgressForm()
            : base()
        {
            this.InitializeComponent();
        }

        public bool EnableCancel
        {
            set { this.buttonCancel.Visible = value; }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call.
            EventHandler handler = this.Cancel;
            if (handler != null)
            {
                handler(this, e);
            }
            // The form closes even when no handler is attached.
            this.Close();
        }
    }
}
