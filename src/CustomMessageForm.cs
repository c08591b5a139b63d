/*
 * Builds a fixed confirmation dialog that callers fill through set-only properties for the
 * message, the accept button's text and the icon, and then show; the title is always the product
 * name.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Librarian
{
    /// <summary>
    /// A confirmation whose accept button says what will happen (Purge, Open Workflow Setup).
    /// OK means the user accepted.
    /// </summary>
    public partial class CustomMessageForm : Seagull.Framework.Controls.FrameworkForm
    {
        public CustomMessageForm()
            : base()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so it replaces any title the designer resources give
            // the form.
            this.Text = Seagull.Librarian.Core.Identity.Product.Name;
        }

        public string Message
        {
            set { this.messageLabel.Text = value; }
        }

        public string AcceptButtonText
        {
            set { this.okButton.Text = value; }
        }

        /// <summary>
        /// None, the default, shows no icon.
        /// </summary>
        public MessageBoxIcon MessageIcon
        {
            set
            {
                Icon icon = null;
                // The enum's aliases share values, so Hand and Stop show the error icon,
                // Exclamation the warning icon and Asterisk the information icon; every other
                // value leaves icon null.
                switch (value)
                {
                    case MessageBoxIcon.Error:
                        icon = SystemIcons.Error;
                        break;
                    case MessageBoxIcon.Question:
                        icon = SystemIcons.Question;
                        break;
                    case MessageBoxIcon.Warning:
                        icon = SystemIcons.Warning;
                        break;
                    case MessageBoxIcon.Information:
                        icon = SystemIcons.Information;
                        break;
                }
                // A null icon clears the picture box, so setting None after another icon removes
                // that icon.
                this.iconBox.Image = icon == null ? null : icon.ToBitmap();
            }
        }
    }
}
