// Replaces Seagull.IO.VaultPath (working replacement): builds a vault path.
using Seagull.Librarian.Core;

namespace Seagull.IO
{
    public static class VaultPath
    {
        /// <summary>
        /// The path of name inside folder, with no second "/" after the root.
        /// </summary>
        public static string Combine(string folder, string name)
        {
            return VaultDirectory.Combine(folder, name);
        }
    }
}
