// Part of the replacement of Seagull.Librarian.FileDialog (working replacement): the window that
// FileDialog shows. A folder box with Up, the folder's contents, a name box, the file types of
// the filter, a view choice, OK and Cancel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Seagull.Librarian
{
    internal class FileDialogForm : Form
    {
        private readonly FileDialog _dialog;
        private readonly bool _save;
        private readonly List<string[]> _patterns = new List<string[]>();
        private string _folder;

        private readonly TextBox _folderBox = new TextBox { Name = "folderBox" };
        private readonly Button _upButton = new Button { Name = "upButton", Text = "Up" };
        private readonly ComboBox _viewBox = new ComboBox { Name = "viewBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ListView _fileList = new ListView { Name = "fileList", Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox _nameBox = new TextBox { Name = "nameBox" };
        private readonly ComboBox _typeBox = new ComboBox { Name = "typeBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button _okButton = new Button { Name = "okButton" };
        private readonly Button _cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };

        public FileDialogForm(FileDialog dialog, bool save)
        {
            _dialog = dialog;
            _save = save;
            InitializeLayout();

            Text = !String.IsNullOrEmpty(dialog.Title) ? dialog.Title : save ? "Save As" : "Open";
            _okButton.Text = !String.IsNullOrEmpty(dialog.AcceptButtonText) ? dialog.AcceptButtonText
                : dialog.SelectOnlyDirectories ? "Select Folder" : save ? "Save" : "Open";
            _fileList.MultiSelect = dialog.Multiselect && !save;
            _fileList.Columns.Add("Name", 240);
            _fileList.Columns.Add("Size", 80, HorizontalAlignment.Right);
            _fileList.Columns.Add("Modified", 130);

            // Filter: text|patterns|text|patterns..., patterns separated by ';'.
            string[] filter = String.IsNullOrEmpty(dialog.Filter) ? new string[0] : dialog.Filter.Split('|');
            for (int i = 0; i + 1 < filter.Length; i += 2)
            {
                _typeBox.Items.Add(filter[i]);
                _patterns.Add(filter[i + 1].Split(';'));
            }
            if (_patterns.Count == 0)
            {
                _typeBox.Items.Add("All files");
                _patterns.Add(new[] { "*" });
            }
            _typeBox.SelectedIndex = 0;

            _viewBox.Items.AddRange(new object[] { "List", "Icons", "Details" });
            _viewBox.SelectedIndex = dialog.ShowDetails ? 2 : (int)dialog.FileView;

            if (!dialog.SelectOnlyDirectories && dialog.FileName != null)
                _nameBox.Text = Path.GetFileName(dialog.FileName);

            ShowFolder(StartFolder());

            _typeBox.SelectedIndexChanged += (sender, e) => ShowFolder(_folder);
            _viewBox.SelectedIndexChanged += (sender, e) => ApplyView();
            _upButton.Click += (sender, e) => ShowFolder(Path.GetDirectoryName(_folder) ?? _folder);
            _fileList.SelectedIndexChanged += fileList_SelectedIndexChanged;
            _fileList.ItemActivate += fileList_ItemActivate;
            _okButton.Click += okButton_Click;
        }

        private void InitializeLayout()
        {
            ClientSize = new Size(540, 360);
            MinimumSize = new Size(400, 260);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            // The panels start at the form's width, so that their anchored controls keep their places.
            Panel top = new Panel { Dock = DockStyle.Top, Width = ClientSize.Width, Height = 34 };
            _folderBox.SetBounds(8, 6, 350, 23);
            _folderBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _upButton.SetBounds(366, 5, 60, 25);
            _upButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _viewBox.SetBounds(434, 6, 98, 23);
            _viewBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            top.Controls.AddRange(new Control[] { _folderBox, _upButton, _viewBox });

            Panel bottom = new Panel { Dock = DockStyle.Bottom, Width = ClientSize.Width, Height = _dialog.SelectOnlyDirectories ? 40 : 72 };
            Label nameLabel = new Label { Text = "File name:", AutoSize = true, Location = new Point(8, 11) };
            Label typeLabel = new Label { Text = "Files of type:", AutoSize = true, Location = new Point(8, 43) };
            _nameBox.SetBounds(100, 8, 326, 23);
            _nameBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _typeBox.SetBounds(100, 40, 326, 23);
            _typeBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _okButton.SetBounds(434, 7, 98, 25);
            _okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _cancelButton.SetBounds(434, _dialog.SelectOnlyDirectories ? 7 : 39, 98, 25);
            _cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            if (_dialog.SelectOnlyDirectories)
            {
                _okButton.Left = 328;
                bottom.Controls.AddRange(new Control[] { _okButton, _cancelButton });
            }
            else
                bottom.Controls.AddRange(new Control[] { nameLabel, _nameBox, typeLabel, _typeBox, _okButton, _cancelButton });

            // The list fills what the docked panels leave, so it is added first.
            Controls.AddRange(new Control[] { _fileList, top, bottom });
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
        }

        private string StartFolder()
        {
            if (System.IO.Directory.Exists(_dialog.InitialDirectory))
                return _dialog.InitialDirectory;
            if (_dialog.FileName != null && Path.IsPathRooted(_dialog.FileName) && System.IO.Directory.Exists(Path.GetDirectoryName(_dialog.FileName)))
                return Path.GetDirectoryName(_dialog.FileName);
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Lists the folders of the folder and, outside folder mode, its files that match the
        /// chosen type.
        /// </summary>
        private void ShowFolder(string folder)
        {
            _folder = Path.GetFullPath(folder);
            _folderBox.Text = _folder;
            _fileList.BeginUpdate();
            _fileList.Items.Clear();
            foreach (string directory in System.IO.Directory.GetDirectories(_folder).OrderBy(d => d, StringComparer.CurrentCultureIgnoreCase))
            {
                ListViewItem item = _fileList.Items.Add(Path.GetFileName(directory));
                item.Tag = directory;
                item.SubItems.Add(String.Empty);
                item.SubItems.Add(System.IO.Directory.GetLastWriteTime(directory).ToString("g"));
            }
            if (!_dialog.SelectOnlyDirectories)
            {
                IEnumerable<string> files = _patterns[_typeBox.SelectedIndex]
                    .SelectMany(pattern => System.IO.Directory.GetFiles(_folder, pattern.Trim()))
                    .Distinct()
                    .OrderBy(f => f, StringComparer.CurrentCultureIgnoreCase);
                foreach (string file in files)
                {
                    FileInfo info = new FileInfo(file);
                    ListViewItem item = _fileList.Items.Add(info.Name);
                    item.SubItems.Add(info.Length.ToString("N0"));
                    item.SubItems.Add(info.LastWriteTime.ToString("g"));
                }
            }
            _fileList.EndUpdate();
            ApplyView();
        }

        private void ApplyView()
        {
            _fileList.View = _viewBox.SelectedIndex == 2 ? View.Details : _viewBox.SelectedIndex == 1 ? View.LargeIcon : View.List;
        }

        /// <summary>
        /// Selected files (not folders) go into the name box, quoted when there are several.
        /// </summary>
        private void fileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<string> names = _fileList.SelectedItems.Cast<ListViewItem>().Where(i => i.Tag == null).Select(i => i.Text).ToList();
            if (names.Count == 1)
                _nameBox.Text = names[0];
            else if (names.Count > 1)
                _nameBox.Text = String.Join(" ", names.Select(n => "\"" + n + "\""));
        }

        /// <summary>
        /// A folder opens; a file is chosen as if OK were pressed (in folder mode there are no files).
        /// </summary>
        private void fileList_ItemActivate(object sender, EventArgs e)
        {
            ListViewItem item = _fileList.FocusedItem;
            if (item == null)
                return;
            if (item.Tag != null)
                ShowFolder((string)item.Tag);
            else
            {
                _nameBox.Text = item.Text;
                okButton_Click(sender, e);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string folder = _folderBox.Text.Trim();
            if (!System.IO.Directory.Exists(folder))
            {
                Tell(String.Format("The folder {0} does not exist.", folder), MessageBoxButtons.OK);
                return;
            }
            folder = Path.GetFullPath(folder);

            if (_dialog.SelectOnlyDirectories)
            {
                _dialog.SelectedDirectory = folder;
                _dialog.FileNames = (_dialog.FileNames ?? new string[0]).Select(n => Path.Combine(folder, Path.GetFileName(n))).ToArray();
                Accept(folder);
                return;
            }

            List<string> names = ParseNames(_nameBox.Text);
            // With no name, or a folder's name, OK opens that folder instead.
            if (names.Count == 0 || names.Count == 1 && System.IO.Directory.Exists(Path.Combine(folder, names[0])))
            {
                ShowFolder(names.Count == 0 ? folder : Path.Combine(folder, names[0]));
                _nameBox.Text = String.Empty;
                return;
            }

            string[] paths = names.Select(n => Path.Combine(folder, n)).ToArray();
            if (_save)
            {
                string path = paths[0];
                if (!Path.HasExtension(path) && !String.IsNullOrEmpty(_dialog.DefaultExt))
                    path += "." + _dialog.DefaultExt;
                if (!System.IO.Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Tell(String.Format("The folder {0} does not exist.", Path.GetDirectoryName(path)), MessageBoxButtons.OK);
                    return;
                }
                if (File.Exists(path) && _dialog.OverwritePrompt
                    && Tell(String.Format("{0} already exists.\nDo you want to replace it?", path), MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
                paths = new[] { path };
            }
            else if (_dialog.CheckFileExists)
            {
                string missing = paths.FirstOrDefault(p => !File.Exists(p));
                if (missing != null)
                {
                    Tell(String.Format("{0}\nFile not found.", missing), MessageBoxButtons.OK);
                    return;
                }
            }
            _dialog.FileName = paths[0];
            _dialog.FileNames = paths;
            Accept(Path.GetDirectoryName(paths[0]));
        }

        private void Accept(string folder)
        {
            _dialog.LastDirectory = folder;
            _dialog.ShowDetails = _viewBox.SelectedIndex == 2;
            if (_viewBox.SelectedIndex < 2)
                _dialog.FileView = (FileDialog.ViewType)_viewBox.SelectedIndex;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// One name, or with Multiselect several names each in double quotes.
        /// </summary>
        private List<string> ParseNames(string text)
        {
            text = text.Trim();
            if (_dialog.Multiselect && !_save && text.Contains("\""))
                return Regex.Matches(text, "\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            return text.Length == 0 ? new List<string>() : new List<string> { text };
        }

        private DialogResult Tell(string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(this, text, Text, buttons, buttons == MessageBoxButtons.OK ? MessageBoxIcon.Warning : MessageBoxIcon.Question);
        }
    }
}
