// Replaces Seagull.Framework.About.AboutDialog (working replacement): shows the title it is given
// and the name and version of each assembly loaded in the program.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Seagull.Framework.Controls;

namespace Seagull.Framework.About
{
    public partial class AboutDialog : FrameworkForm
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shown as the caption and above the list.
        /// </summary>
        public string Title
        {
            set
            {
                Text = value;
                titleLabel.Text = value;
            }
        }

        /// <summary>
        /// Lists the loaded assemblies by name, each with its version.
        /// </summary>
        public void CollectData()
        {
            assembliesListView.Items.Clear();
            foreach (AssemblyName name in AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetName())
                .OrderBy(n => n.Name, StringComparer.OrdinalIgnoreCase))
            {
                assembliesListView.Items.Add(new ListViewItem(new[] { name.Name, name.Version.ToString() }));
            }
        }
    }
}
