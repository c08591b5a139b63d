// Replaces Seagull.Framework.Utility.CultureSupport (working replacement): the UI culture follows
// the culture of the user's session.
using System.Globalization;
using System.Threading;

namespace Seagull.Framework.Utility
{
    public static class CultureSupport
    {
        public static void UpdateCurrentUICulture()
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
        }
    }
}
