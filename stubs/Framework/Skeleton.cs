// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seagull.Framework
{
    internal static class NamespacePlaceholder { }
}
namespace Seagull.Framework.Logging
{
    internal static class NamespacePlaceholder { }
}
namespace Seagull.Framework.WinForms
{
    internal static class NamespacePlaceholder { }
}
namespace Seagull.Framework.WinForms.Docking
{
    internal static class NamespacePlaceholder { }
}
namespace Seagull.Framework.Configuration
{
    internal static class NamespacePlaceholder { }
}
namespace Seagull.Framework.Controls
{
    public class FrameworkForm : Form
    {
        public FrameworkForm() { }
    }
}
namespace Seagull.Framework.About
{
    public class AboutDialog : Form
    {
        public string Title { set { Text = value; } }
        public void CollectData() { throw new NotImplementedException(); }
    }
}
namespace Seagull.Framework.Properties
{
    public static class Resources
    {
        public static Image GettingStarted { get { return new Bitmap(16, 16); } }
        public static Image Tutorial { get { return new Bitmap(16, 16); } }
    }
}
namespace Seagull.Framework.Utility
{
    public static class HelpUtility
    {
        public static bool GettingStartedFileExists() { return false; }
        public static void ShowGettingStartedFile() { throw new NotImplementedException(); }
        public static void ShowTechSupport(IWin32Window owner) { throw new NotImplementedException(); }
        public static void ShowRegisterOnTheWeb() { throw new NotImplementedException(); }
        public static void ShowSeagullOnTheWeb() { throw new NotImplementedException(); }
        public static void ShowKnowledgeBaseOnTheWeb() { throw new NotImplementedException(); }
        public static void ShowTrainingVideosOnTheWeb() { throw new NotImplementedException(); }
    }
}
