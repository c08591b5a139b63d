// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;

namespace Librarian.Controls
{
    public static class ControlUtility
    {
        public static void SetSel(IntPtr editHandle, int start, int end) { throw new NotImplementedException(); }
    }
}
