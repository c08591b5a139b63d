using System.Collections.Generic;
using System.Windows.Forms;

namespace Librarian
{
    /// <summary>
    /// Asks, for each deleted workflow state that files are still in, which remaining state those
    /// files move to. The first remaining state is chosen to begin with.
    /// </summary>
    public partial class FileStateMappingForm : Seagull.Framework.Controls.FrameworkForm
    {
        private const int RowHeight = 27;

        private List<uFileState> _remaining;
        private List<ComboBox> _comboBoxes = new List<ComboBox>();

        public FileStateMappingForm(List<uFileState> removedInUse, List<uFileState> remaining)
        {
            InitializeComponent();

            _remaining = remaining;

            // One row per deleted state: its name under the first heading, the choice under the
            // second.
            int top = 3;
            foreach (uFileState removed in removedInUse)
            {
                Label label = new Label();
                label.AutoEllipsis = true;
                label.Text = removed.Name;
                label.SetBounds(deletedStateLabel.Left - mappingPanel.Left, top + 3, deletedStateLabel.Width, RowHeight - 6);

                ComboBox comboBox = new ComboBox();
                comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBox.Tag = removed;
                foreach (uFileState state in remaining)
                {
                    comboBox.Items.Add(state.Name);
                }
                comboBox.SelectedIndex = 0;
                comboBox.SetBounds(newStateLabel.Left - mappingPanel.Left, top, newStateLabel.Width, RowHeight - 6);

                mappingPanel.Controls.Add(label);
                mappingPanel.Controls.Add(comboBox);
                _comboBoxes.Add(comboBox);
                top += RowHeight;
            }
        }

        /// <summary>
        /// Maps the id of each deleted state to the id of the state chosen for its files.
        /// </summary>
        public void GetDeletedStatesMap(out Dictionary<int, int> map)
        {
            map = new Dictionary<int, int>();
            foreach (ComboBox comboBox in _comboBoxes)
            {
                map.Add(((uFileState)comboBox.Tag).ID, _remaining[comboBox.SelectedIndex].ID);
            }
        }
    }
}
