// Replaces Seagull.BtSystem.UI.UiHelper (plain stand-in): a Tools menu item is available only
// when its suite program is installed beside this program.
using System.Windows.Forms;
using Seagull.BtSystem.Support;

namespace Seagull.BtSystem.UI
{
    public static class UiHelper
    {
        public static void InitializeToolsMenuItem(ToolStripMenuItem item, string exeName)
        {
            item.Available = SeagullAppManager.IsInstalled(exeName);
        }
    }
}
