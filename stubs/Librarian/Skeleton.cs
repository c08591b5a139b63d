// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Librarian.Core;

namespace Seagull.Librarian
{
    public static class Support
    {
        public static BtEdition GetEditionInformation(out bool validTrial, out bool trialFeaturesEnabled)
        {
            validTrial = false;
            trialFeaturesEnabled = false;
            return BtEdition.None;
        }

        public static void ShowMessage(string text, MessageBoxIcon icon) { throw new NotImplementedException(); }
        public static DialogResult ShowMessage(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { throw new NotImplementedException(); }
        public static void HandleException(Exception ex) { throw new NotImplementedException(); }
        public static bool IsStatePublished(FileState state) { throw new NotImplementedException(); }
    }

    public class FileDialog
    {
        public enum ViewType
        {
            List,
            Icon
        }

        public string Title { get; set; }
        public string AcceptButtonText { get; set; }
        public bool Multiselect { get; set; }
        public bool CheckFileExists { get; set; }
        public bool OverwritePrompt { get; set; }
        public bool CreatePrompt { get; set; }
        public bool ShowBasicView { get; set; }
        public bool ShowPreview { get; set; }
        public bool ShowDetails { get; set; }
        public ViewType FileView { get; set; }
        public string Filter { get; set; }
        public string DefaultExt { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; set; }
        public string[] FileNames { get; set; }
        public bool SelectOnlyDirectories { get; set; }
        public string SelectedDirectory { get; private set; }
        public void LoadViewSettings(string key) { throw new NotImplementedException(); }
        public void SaveViewSettings(string key) { throw new NotImplementedException(); }
        public void LoadPathSettings(string key) { throw new NotImplementedException(); }
        public void SavePathSettings(string key) { throw new NotImplementedException(); }
        public DialogResult Open() { throw new NotImplementedException(); }
        public DialogResult Open(IWin32Window owner) { throw new NotImplementedException(); }
        public DialogResult Save() { throw new NotImplementedException(); }
        public DialogResult Save(IWin32Window owner) { throw new NotImplementedException(); }
    }

    public class PropertyForm : Form
    {
        public PropertyForm(string vaultPath, Action onChanged) { throw new NotImplementedException(); }
        public PropertyForm(VaultItem item) { throw new NotImplementedException(); }
    }

    public static class CopyPasteTracker
    {
        public enum OperationType
        {
            None,
            Cut,
            Move = Cut,
            Copy
        }

        public static object Object { get; set; }
        public static OperationType Operation { get; set; }
        public static bool CanPaste { get { return Object != null && Operation != OperationType.None; } }
    }

    public class SubmitForm : Form
    {
        public enum SubmitMode
        {
            Add,
            ChangeState,
            Comment,
            AddComment = Comment,
            EditComment,
            Rollback
        }

        public SubmitForm(string[] paths, SubmitMode mode) { throw new NotImplementedException(); }
        public string Comments { get; set; }
        public FileState SelectedFileState { get; private set; }
        public bool LeaveCheckedOut { get; private set; }
    }

    /// <summary>
    /// Lets Identity.Product.Name be written where only Seagull.Librarian is imported.
    /// </summary>
    public static class Identity
    {
        public static class Product
        {
            public static string Name { get { return Seagull.Librarian.Core.Identity.Product.Name; } }
        }
    }
}
