// Replaces Seagull.Librarian.Core.Drawing.ImageManager (working replacement with blank placeholder
// art): the folder tree's icons and a stable icon index per file extension.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Seagull.Librarian.Core.Drawing
{
    public static class ImageManager
    {
        public enum Icons
        {
            Folder,
            Folder_Opened,
            Lock,
            Folder_Deleted,
            Folder_DeletedAndOpened
        }

        /// <summary>
        /// Indexes below this are left to fixed icon ids, such as the 4 and 5 the files pane adds.
        /// </summary>
        private const int FirstExtensionIndex = 16;

        private static readonly Dictionary<string, int> _extensionIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static Image GetIcon(Icons icon)
        {
            return new Bitmap(16, 16);
        }

        /// <summary>
        /// The same index for every call with the same extension (ignoring case), a new one for
        /// each new extension; existed is false the first time an extension is seen.
        /// </summary>
        public static uint GetIconIndex(string extension, int size, out bool existed)
        {
            lock (_extensionIndexes)
            {
                int index;
                existed = _extensionIndexes.TryGetValue(extension ?? string.Empty, out index);
                if (!existed)
                {
                    index = FirstExtensionIndex + _extensionIndexes.Count;
                    _extensionIndexes.Add(extension ?? string.Empty, index);
                }
                return (uint)index;
            }
        }

        /// <summary>
        /// The image behind an icon index or id.
        /// </summary>
        public static Image GetImage(int index)
        {
            return new Bitmap(16, 16);
        }
    }
}
