using System.Windows.Forms;
using Seagull.IO;
using Seagull.Librarian.Core;

namespace Librarian.Controls
{
    /// <summary>
    /// Builds the folder tree: one root node for the vault's root, and below it nodes keyed
    /// (TreeNode.Name) by their vault paths, so that Nodes.Find finds a folder by its path.
    /// </summary>
    public class TreeControlHelper
    {
        private readonly TreeView _tree;
        private TreeNode _rootNode;

        /// <summary>
        /// Gives the tree an image list when it has none, for the pane to add its icons to.
        /// </summary>
        public TreeControlHelper(TreeView tree)
        {
            _tree = tree;
            if (_tree.ImageList == null)
            {
                _tree.ImageList = new ImageList();
                _tree.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            }
        }

        /// <summary>
        /// The root node, keyed and titled by the vault's root. It is made and added to the tree
        /// on first use, and stays the same node from then on.
        /// </summary>
        public TreeNode RootNode
        {
            get
            {
                if (_rootNode == null)
                {
                    _rootNode = _tree.Nodes.Add(Constants.VaultRootString, Constants.VaultRootString);
                }
                return _rootNode;
            }
        }

        /// <summary>
        /// Removes every node below the root and keeps the root itself.
        /// </summary>
        public void Clear()
        {
            RootNode.Nodes.Clear();
        }

        /// <summary>
        /// Adds a node titled text below the node keyed parentKey, keyed by the combined vault
        /// path. Returns the new node, or null when no node has that key.
        /// </summary>
        public TreeNode AddNode(string parentKey, string text)
        {
            TreeNode[] parents = _tree.Nodes.Find(parentKey, true);
            if (parents.Length == 0)
            {
                return null;
            }
            return parents[0].Nodes.Add(VaultPath.Combine(parentKey, text), text);
        }
    }
}
