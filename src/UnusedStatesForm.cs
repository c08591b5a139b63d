using System.Collections.Generic;

namespace Librarian
{
    /// <summary>
    /// Lists the workflow states no file can reach. OK means go back and fix the workflow; Save
    /// Anyway keeps it as it is.
    /// </summary>
    public partial class UnusedStatesForm : Seagull.Framework.Controls.FrameworkForm
    {
        public UnusedStatesForm()
        {
            InitializeComponent();
        }

        public List<uFileState> States
        {
            set
            {
                statesListBox.Items.Clear();
                foreach (uFileState state in value)
                {
                    statesListBox.Items.Add(state.Name);
                }
            }
        }
    }
}
