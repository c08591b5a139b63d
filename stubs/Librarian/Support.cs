// Replaces Seagull.Librarian.Support. Messages, error reports and IsStatePublished are a working
// replacement; GetEditionInformation is a plain stand-in for the licence check and always refuses.
using System;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Librarian.Core;

namespace Seagull.Librarian
{
    public static class Support
    {
        /// <summary>
        /// The licence stand-in: no edition, no valid trial, no trial features, whatever the machine holds.
        /// </summary>
        public static BtEdition GetEditionInformation(out bool validTrial, out bool trialFeaturesEnabled)
        {
            validTrial = false;
            trialFeaturesEnabled = false;
            return BtEdition.None;
        }

        /// <summary>
        /// Shows a modal message box captioned with the product name.
        /// </summary>
        public static void ShowMessage(string text, MessageBoxIcon icon)
        {
            ShowMessage(text, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult ShowMessage(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, Core.Identity.Product.Name, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Tells the user what went wrong: the message of the error and of each error inside it.
        /// </summary>
        public static void HandleException(Exception ex)
        {
            string text = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                text += Environment.NewLine + inner.Message;
            ShowMessage(text, MessageBoxIcon.Error);
        }

        /// <summary>
        /// A file without a workflow state (null) counts as published.
        /// </summary>
        public static bool IsStatePublished(FileState state)
        {
            return state == null || state.Published;
        }
    }
}
