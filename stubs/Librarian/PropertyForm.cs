// Replaces Seagull.Librarian.PropertyForm (working replacement): a folder's properties, where the
// folder can be renamed, or the properties a file or revision item carries, read only.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Seagull.Librarian.Core;

namespace Seagull.Librarian
{
    public class PropertyForm : Form
    {
        private readonly string _vaultPath;
        private readonly Action _onChanged;
        private readonly TextBox _nameBox = new TextBox { Name = "nameBox" };
        private readonly ListView _propertyList = new ListView { Name = "propertyList", View = View.Details, FullRowSelect = true };
        private readonly Button _okButton = new Button { Name = "okButton", Text = "OK" };
        private readonly Button _cancelButton = new Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };

        /// <summary>
        /// A folder's properties. onChanged runs after the folder was renamed.
        /// </summary>
        public PropertyForm(string vaultPath, Action onChanged)
        {
            _vaultPath = vaultPath;
            _onChanged = onChanged;
            // The root has no parent and no name to change.
            bool isRoot = vaultPath == Constants.VaultRootString;
            _nameBox.Text = isRoot ? vaultPath : vaultPath.Substring(vaultPath.LastIndexOf('/') + 1);
            _nameBox.ReadOnly = isRoot;
            InitializeLayout(_nameBox.Text);
            if (!isRoot)
                AddProperty("Location", Vault.GetParentPath(vaultPath));
            AddProperty("Deleted", Vault.Get(vaultPath, VaultItem.Property.Deleted).IsDeleted ? "Yes" : "No");
            _okButton.Click += folderOkButton_Click;
        }

        /// <summary>
        /// Every property the item carries, by name; file contents by their size.
        /// </summary>
        public PropertyForm(VaultItem item)
        {
            InitializeLayout(item.Name ?? item.Path);
            foreach (VaultItem.Property key in item.Keys.OrderBy(k => k.ToString()))
            {
                object value = item[key];
                byte[] data = value as byte[];
                if (value != null)
                    AddProperty(key.ToString(), data != null ? data.Length + " bytes" : value.ToString());
            }
            _nameBox.ReadOnly = true;
            _okButton.DialogResult = DialogResult.OK;
        }

        private void InitializeLayout(string name)
        {
            Text = name + " Properties";
            _nameBox.Text = name;
            ClientSize = new Size(400, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            _nameBox.SetBounds(10, 10, 380, 23);
            _propertyList.SetBounds(10, 42, 380, 236);
            _propertyList.Columns.Add("Property", 130);
            _propertyList.Columns.Add("Value", 230);
            _okButton.SetBounds(234, 286, 75, 25);
            _cancelButton.SetBounds(315, 286, 75, 25);
            Controls.AddRange(new Control[] { _nameBox, _propertyList, _okButton, _cancelButton });
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
        }

        private void AddProperty(string name, string value)
        {
            _propertyList.Items.Add(name).SubItems.Add(value);
        }

        /// <summary>
        /// A new name renames the folder in its parent; a refused name keeps the form open.
        /// </summary>
        private void folderOkButton_Click(object sender, EventArgs e)
        {
            string name = _nameBox.Text.Trim();
            if (!_nameBox.ReadOnly && name.Length > 0 && !_vaultPath.EndsWith("/" + name))
            {
                string newPath = VaultDirectory.Combine(Vault.GetParentPath(_vaultPath), name);
                try
                {
                    Vault.Rename(_vaultPath, newPath, null);
                }
                catch (Exception ex)
                {
                    Support.HandleException(ex);
                    return;
                }
                _onChanged();
            }
            DialogResult = DialogResult.OK;
        }
    }
}
