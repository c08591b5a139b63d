using System;
using System.Windows.Forms;

namespace Librarian
{
    /// <summary>
    /// Tools > General Options: data polling and how user names show. OK stores the choices in
    /// VaultManagerSettings.GeneralSettings and saves them; the caller then applies the polling.
    /// </summary>
    public partial class ViewSettingsForm : Seagull.Framework.Controls.FrameworkForm
    {
        public ViewSettingsForm()
        {
            InitializeComponent();

            GeneralSettings settings = VaultManagerSettings.GeneralSettings;
            dataPollingCheckBox.Checked = settings.DataPollingEnabled;
            intervalNumericUpDown.Minimum = GeneralSettings.MinimumDataPollingInterval;
            intervalNumericUpDown.Maximum = GeneralSettings.MaximumDataPollingInterval;
            intervalNumericUpDown.Value = settings.DataPollingInterval;
            // The list holds the styles in the order of their numbers.
            userNameComboBox.SelectedIndex = (int)settings.UserNameStyle;
        }

        /// <summary>
        /// In seconds.
        /// </summary>
        public int DataPollingInterval
        {
            get { return (int)intervalNumericUpDown.Value; }
        }

        public bool DataPollingEnabled
        {
            get { return dataPollingCheckBox.Checked; }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            GeneralSettings settings = VaultManagerSettings.GeneralSettings;
            settings.DataPollingEnabled = DataPollingEnabled;
            settings.DataPollingInterval = DataPollingInterval;
            settings.UserNameStyle = (GeneralSettings.DisplayStyle)userNameComboBox.SelectedIndex;
            settings.Save();

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
