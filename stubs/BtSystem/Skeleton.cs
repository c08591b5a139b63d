// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Windows.Forms;

namespace Seagull.BtSystem.Support
{
    public enum BtEdition
    {
        None,
        Express,
        Trial,
        EnterpriseAutomation
    }

    public static class SeagullAppManager
    {
        public static void LaunchBarTender(params string[] args) { throw new NotImplementedException(); }
        public static void LaunchBarTenderAndWait(params string[] args) { throw new NotImplementedException(); }
        public static void LaunchBarTenderIntegrationBuilder(params string[] args) { throw new NotImplementedException(); }
        public static void LaunchBatchMaker(params string[] args) { throw new NotImplementedException(); }
        public static void LaunchPrinterMaestro() { throw new NotImplementedException(); }
        public static void LaunchReprintConsole() { throw new NotImplementedException(); }
        public static void LaunchHistoryExplorer() { throw new NotImplementedException(); }
        public static void LaunchLicenseServer() { throw new NotImplementedException(); }
        public static void LaunchPrintStation() { throw new NotImplementedException(); }
        public static void LaunchAdministrationConsole() { throw new NotImplementedException(); }
        public static void LaunchSystemInfo() { throw new NotImplementedException(); }
        public static void LaunchSupportCollector() { throw new NotImplementedException(); }
        public static bool IsInstalled(string exeName) { throw new NotImplementedException(); }
    }

    public static class Utils
    {
        public static bool EqualInvariantCulture(string a, string b, bool ignoreCase)
        {
            return String.Equals(a, b, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
        }
    }

    public static class BarTenderLicensingRegistryInfo
    {
        public static void Refresh() { }
    }
}
namespace Seagull.BtSystem.UI
{
    public static class UiHelper
    {
        public static void InitializeToolsMenuItem(ToolStripMenuItem item, string exeName) { throw new NotImplementedException(); }
    }
}
namespace BtSystem.Services
{
    public static class Storage
    {
        public static class Registry
        {
            public const string RootName = "Librarian";
        }
    }
}
