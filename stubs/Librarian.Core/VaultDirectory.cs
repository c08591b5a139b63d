// Replaces Seagull.Librarian.Core.VaultDirectory (working replacement): builds a vault path.
namespace Seagull.Librarian.Core
{
    public static class VaultDirectory
    {
        /// <summary>
        /// The path of name inside parentPath. The root ends in "/", so no second "/" is added
        /// there: ("vault://", "a") gives "vault://a", ("vault://a", "b") gives "vault://a/b".
        /// </summary>
        public static string Combine(string parentPath, string name)
        {
            return parentPath.EndsWith("/") ? parentPath + name : parentPath + "/" + name;
        }
    }
}
