// Replaces Seagull.Framework.Properties.Resources (plain stand-in): the Help menu's images are
// blank placeholders.
using System.Drawing;

namespace Seagull.Framework.Properties
{
    public static class Resources
    {
        public static Image GettingStarted { get { return new Bitmap(16, 16); } }

        public static Image Tutorial { get { return new Bitmap(16, 16); } }
    }
}
