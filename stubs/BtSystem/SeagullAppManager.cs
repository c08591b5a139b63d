// Replaces Seagull.BtSystem.Support.SeagullAppManager (plain stand-in): the other programs of the
// suite. A program counts as installed when its .exe lies in this program's own folder, and each
// Launch starts it from there with the arguments given; a failed start is told to the user.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Seagull.BtSystem.Support
{
    public static class SeagullAppManager
    {
        public static bool IsInstalled(string exeName)
        {
            return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName));
        }

        public static void LaunchBarTender(params string[] args)
        {
            Launch("BarTend.exe", false, args);
        }

        /// <summary>
        /// Returns when the started program has exited.
        /// </summary>
        public static void LaunchBarTenderAndWait(params string[] args)
        {
            Launch("BarTend.exe", true, args);
        }

        public static void LaunchBarTenderIntegrationBuilder(params string[] args)
        {
            Launch("IntegrationBuilder.exe", false, args);
        }

        public static void LaunchBatchMaker(params string[] args)
        {
            Launch("BatchMaker.exe", false, args);
        }

        public static void LaunchPrinterMaestro()
        {
            Launch("Maestro.exe", false);
        }

        public static void LaunchReprintConsole()
        {
            Launch("ReprintConsole.exe", false);
        }

        public static void LaunchHistoryExplorer()
        {
            Launch("HistoryExplorer.exe", false);
        }

        public static void LaunchLicenseServer()
        {
            Launch("SLS.exe", false);
        }

        public static void LaunchPrintStation()
        {
            Launch("PrintStation.exe", false);
        }

        public static void LaunchAdministrationConsole()
        {
            Launch("AdminConsole.exe", false);
        }

        public static void LaunchSystemInfo()
        {
            Launch("SysInfo.exe", false);
        }

        public static void LaunchSupportCollector()
        {
            Launch("SupportCollector.exe", false);
        }

        private static void Launch(string exeName, bool wait, params string[] args)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName);
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(path, String.Join(" ", args)) { UseShellExecute = false }))
                {
                    if (wait)
                        process.WaitForExit();
                }
            }
            catch (Win32Exception ex)
            {
                Seagull.Librarian.Support.ShowMessage(String.Format("{0} could not be started: {1}", path, ex.Message), MessageBoxIcon.Exclamation);
            }
        }
    }
}
