// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Windows.Forms;

namespace Seagull.Librarian.Core
{
    public static class HelpUtility
    {
        public static void ShowTopic(IWin32Window owner, string topicFile) { throw new NotImplementedException(); }
    }
}
