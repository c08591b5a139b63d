// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Seagull.Librarian.Core;

namespace Librarian
{
    public static class Actions
    {
        public static bool CanPotentiallyAddFiles() { throw new NotImplementedException(); }
        public static bool CanPotentiallyCheckInFiles() { throw new NotImplementedException(); }
        public static bool CanPotentiallyRollbackFiles() { throw new NotImplementedException(); }
        public static bool CanPotentiallyChangeState(List<VaultItem> items) { throw new NotImplementedException(); }
        public static bool ShowChangeFileStateMenuItem(List<VaultItem> items) { throw new NotImplementedException(); }
        public static bool ShowChangeFileStateMenuItem(VaultItem item) { throw new NotImplementedException(); }
    }

    public static class DragTracker
    {
        public enum SourceType
        {
            None,
            DirectoryPane,
            FilesPane
        }

        public static object Object { get; set; }
        public static SourceType Source { get; set; }
    }

    public static class Utility
    {
        public static void CleanUpTempOpenFiles() { throw new NotImplementedException(); }
        public static string ToHumanReadableBytes(int bytes) { throw new NotImplementedException(); }
        public static string CreateTempOpenFileName(string vaultPath) { throw new NotImplementedException(); }
        public static void OpenFile(string path, string arguments) { throw new NotImplementedException(); }
    }

    public static class AppMessageFilter
    {
        public static bool Enabled { set { throw new NotImplementedException(); } }
    }

    public class CustomMessageForm : Form
    {
        public string Message { get; set; }
        public string AcceptButtonText { get; set; }
        public MessageBoxIcon MessageIcon { get; set; }
    }

    public class OpenRevisionForm : Form
    {
        public enum OpenRevisionResult
        {
            OpenPublished,
            OpenLatestRevision
        }

        public string Message { get; set; }
        public OpenRevisionResult Result { get; private set; }
    }

    public class MultiplyFileConfirmationForm : Form
    {
        public MultiplyFileConfirmationForm(string message, string title) { throw new NotImplementedException(); }
        public bool YesToAll { get; private set; }
    }
}
