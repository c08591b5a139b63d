// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Windows.Forms;

namespace Librarian.Controls
{
    public class TreeControlHelper
    {
        public TreeControlHelper(TreeView tree) { }
        public TreeNode RootNode { get { throw new NotImplementedException(); } }
        public void Clear() { throw new NotImplementedException(); }
        public TreeNode AddNode(string parentKey, string text) { throw new NotImplementedException(); }
    }
}
