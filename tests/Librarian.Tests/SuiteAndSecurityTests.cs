using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Security;
using Xunit;

namespace Librarian.Tests
{
    /// <summary>
    /// The suite programs found beside the program, and what a denied permission does, through the
    /// main window's own handlers.
    /// </summary>
    public class SuiteAndSecurityTests
    {
        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Raise(object owner, string handler)
        {
            owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { owner, EventArgs.Empty });
        }

        [Fact]
        public void ToolsMenu_ShowsOnlyTheProgramBesideIt_AndNoSeparatorThatWouldDouble()
        {
            // Of the nine suite programs only the first group's first lies beside the program, so
            // the separator after that group stays and the one before General Options would
            // follow it with nothing shown between, so it goes.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BarTend.exe");
            File.WriteAllText(exe, "");
            try
            {
                using (VaultManagerForm form = new VaultManagerForm(BtEdition.EnterpriseAutomation, true, false))
                {
                    Raise(form, "vaultMenu_View_Tools_DropDownOpening");

                    ToolStripMenuItem tools = (ToolStripMenuItem)Field(form, "vaultMenu_View_Tools");
                    IEnumerable<string> shown = tools.DropDownItems.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Name);
                    Assert.Equal(new[] { "barTenderToolStripMenuItem", "toolStripSeparator5", "generalOptionsToolStripMenuItem" }, shown);
                }
            }
            finally
            {
                File.Delete(exe);
            }
        }

        [Fact]
        public void DeniedAdministration_StopsSystemSetup_WithTheMessageNamingAccountPermissionAndApplication()
        {
            SecurityManager.DeniedForTests.Add(SecurityPermission.SystemAdministrationRights);
            try
            {
                using (VaultManagerForm form = new VaultManagerForm(BtEdition.EnterpriseAutomation, true, false))
                {
                    // Every dialog that opens is noted and answered with its first button; the
                    // message box keeps its text in a field of Mono's own.
                    List<string> dialogs = new List<string>();
                    Timer timer = new Timer { Interval = 50 };
                    timer.Tick += delegate
                    {
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                        {
                            FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                            dialogs.Add(dialog.Text + ": " + (text == null ? dialog.GetType().Name : text.GetValue(dialog)));
                            dialog.Controls.OfType<Button>().First().PerformClick();
                        }
                    };
                    timer.Start();
                    Raise(form, "vaultMenu_Administer_SystemSetup_Click");
                    timer.Dispose();

                    string message = Assert.Single(dialogs);
                    Assert.StartsWith(Seagull.Librarian.Core.Identity.Product.Name + ": ", message);
                    Assert.Contains(WindowsIdentity.GetCurrent().Name, message);
                    Assert.Contains(SecurityManager.SecurityPermissionText(SecurityPermission.SystemAdministrationRights), message);
                    Assert.Contains(SecurityManager.SecurityApplicationText(SecurityApplication.SeagullLibrarian), message);
                }
            }
            finally
            {
                SecurityManager.DeniedForTests.Clear();
            }
        }
    }
}
