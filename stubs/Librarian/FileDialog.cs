// Replaces Seagull.Librarian.FileDialog (working replacement): a file dialog of its own
// (FileDialogForm) that opens or saves files, picks a folder, and keeps its view and last folder
// per key in the registry.
using System.IO;
using System.Windows.Forms;
using BtSystem.Services;
using Microsoft.Win32;
using Seagull.Framework.Utility;

namespace Seagull.Librarian
{
    public class FileDialog
    {
        public enum ViewType
        {
            List,
            Icon
        }

        private const string SettingsPath = "UserRoot:FileDialog\\";

        public string Title { get; set; }
        /// <summary>
        /// The caption of the OK button; null or empty gives Open, Save or Select Folder.
        /// </summary>
        public string AcceptButtonText { get; set; }
        public bool Multiselect { get; set; }
        /// <summary>
        /// On Open, names that do not exist are refused.
        /// </summary>
        public bool CheckFileExists { get; set; }
        /// <summary>
        /// On Save, the user confirms replacing a file that exists.
        /// </summary>
        public bool OverwritePrompt { get; set; }
        /// <summary>
        /// Accepted for the callers, which never ask for a prompt before a file is made; this
        /// dialog has only its basic view and no preview pane.
        /// </summary>
        public bool CreatePrompt { get; set; }
        public bool ShowBasicView { get; set; }
        public bool ShowPreview { get; set; }
        /// <summary>
        /// Shows the files with their size and time, whatever FileView says.
        /// </summary>
        public bool ShowDetails { get; set; }
        public ViewType FileView { get; set; }
        /// <summary>
        /// Pairs of text and patterns, "XML files (*.xml)|*.xml|All files (*.*)|*.*".
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// Added, after a dot, to a name saved without an extension.
        /// </summary>
        public string DefaultExt { get; set; }
        public string InitialDirectory { get; set; }
        /// <summary>
        /// The name offered; after OK the full path of the (first) file chosen.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// The names offered in folder mode; after OK the full paths chosen (in folder mode, those
        /// names in the folder picked).
        /// </summary>
        public string[] FileNames { get; set; }
        /// <summary>
        /// Folder mode: the user picks a folder, into or from which the names in FileNames go.
        /// </summary>
        public bool SelectOnlyDirectories { get; set; }
        public string SelectedDirectory { get; internal set; }

        /// <summary>
        /// The folder the dialog showed when the user pressed OK.
        /// </summary>
        internal string LastDirectory { get; set; }

        public void LoadViewSettings(string key)
        {
            using (RegistryKey settings = RegistryUtility.OpenKeyReadOnly(Storage.Registry.RootName, SettingsPath + key))
            {
                FileView = (ViewType)RegistryUtility.GetInt(settings, "FileView", (int)FileView);
                ShowDetails = RegistryUtility.GetInt(settings, "ShowDetails", ShowDetails ? 1 : 0) != 0;
            }
        }

        public void SaveViewSettings(string key)
        {
            using (RegistryKey settings = RegistryUtility.CreateKey(Storage.Registry.RootName, SettingsPath + key))
            {
                RegistryUtility.SaveInt(settings, "FileView", (int)FileView);
                RegistryUtility.SaveInt(settings, "ShowDetails", ShowDetails ? 1 : 0);
            }
        }

        /// <summary>
        /// A folder saved under the key that still exists becomes the InitialDirectory.
        /// </summary>
        public void LoadPathSettings(string key)
        {
            using (RegistryKey settings = RegistryUtility.OpenKeyReadOnly(Storage.Registry.RootName, SettingsPath + key))
            {
                string folder = settings == null ? null : settings.GetValue("Folder") as string;
                if (System.IO.Directory.Exists(folder))
                    InitialDirectory = folder;
            }
        }

        public void SavePathSettings(string key)
        {
            if (LastDirectory == null)
                return;
            using (RegistryKey settings = RegistryUtility.CreateKey(Storage.Registry.RootName, SettingsPath + key))
            {
                settings.SetValue("Folder", LastDirectory);
                settings.Flush();
            }
        }

        public DialogResult Open()
        {
            return Show(null, false);
        }

        public DialogResult Open(IWin32Window owner)
        {
            return Show(owner, false);
        }

        public DialogResult Save()
        {
            return Show(null, true);
        }

        public DialogResult Save(IWin32Window owner)
        {
            return Show(owner, true);
        }

        private DialogResult Show(IWin32Window owner, bool save)
        {
            using (FileDialogForm form = new FileDialogForm(this, save))
            {
                return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            }
        }
    }
}
