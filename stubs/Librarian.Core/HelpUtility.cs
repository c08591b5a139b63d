// Replaces Seagull.Librarian.Core.HelpUtility (plain stand-in): a help topic is a file in the
// program's folder, handed to the desktop's opener; a missing topic or a failed opening is told
// to the user.
using System;
using System.IO;
using System.Windows.Forms;

namespace Seagull.Librarian.Core
{
    public static class HelpUtility
    {
        public static void ShowTopic(IWin32Window owner, string topicFile)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, topicFile);
            if (File.Exists(file))
                Seagull.Framework.Utility.HelpUtility.Open(file);
            else
                Support.ShowMessage(String.Format("The help topic {0} is not in {1}.", topicFile, AppDomain.CurrentDomain.BaseDirectory),
                    MessageBoxIcon.Information);
        }
    }
}
