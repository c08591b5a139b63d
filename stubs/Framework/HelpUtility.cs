// Replaces Seagull.Framework.Utility.HelpUtility (plain stand-in): the Help menu's getting-started
// file and web pages are handed to the desktop's opener. The code gives no address for them, so
// each is read from the program's appSettings; a missing setting or a failed opening is told to
// the user.
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Seagull.Librarian;

namespace Seagull.Framework.Utility
{
    public static class HelpUtility
    {
        /// <summary>
        /// A path, taken from the program's folder when it is relative.
        /// </summary>
        private const string GettingStartedFileKey = "GettingStartedFile";

        public static bool GettingStartedFileExists()
        {
            string file = ConfigurationManager.AppSettings[GettingStartedFileKey];
            return !String.IsNullOrEmpty(file) && File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
        }

        public static void ShowGettingStartedFile()
        {
            string file = GetSetting(GettingStartedFileKey, "The getting-started file");
            if (file != null)
                Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
        }

        public static void ShowTechSupport(IWin32Window owner)
        {
            ShowPage("TechnicalSupportPage", "The technical support page");
        }

        public static void ShowRegisterOnTheWeb()
        {
            ShowPage("RegisterPage", "The registration page");
        }

        public static void ShowSeagullOnTheWeb()
        {
            ShowPage("CompanyPage", "The company's web page");
        }

        public static void ShowKnowledgeBaseOnTheWeb()
        {
            ShowPage("KnowledgeBasePage", "The knowledge base");
        }

        public static void ShowTrainingVideosOnTheWeb()
        {
            ShowPage("TrainingVideosPage", "The training videos page");
        }

        /// <summary>
        /// Hands a file or an address to the desktop's opener and tells the user when that fails.
        /// Mono's shell execute does not reach the opener on Linux, so there it is started by name.
        /// </summary>
        internal static void Open(string target)
        {
            ProcessStartInfo info = Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false }
                : new ProcessStartInfo(target) { UseShellExecute = true };
            try
            {
                Process.Start(info)?.Dispose();
            }
            catch (Win32Exception ex)
            {
                Support.ShowMessage(String.Format("{0} could not be opened: {1}", target, ex.Message), MessageBoxIcon.Exclamation);
            }
        }

        private static void ShowPage(string key, string description)
        {
            string address = GetSetting(key, description);
            if (address != null)
                Open(address);
        }

        /// <summary>
        /// Returns the setting, or tells the user that it is missing and returns null.
        /// </summary>
        private static string GetSetting(string key, string description)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (!String.IsNullOrEmpty(value))
                return value;
            Support.ShowMessage(String.Format("{0} is not set up: add the setting \"{1}\" to the appSettings of the program's configuration file.",
                description, key), MessageBoxIcon.Information);
            return null;
        }
    }
}
