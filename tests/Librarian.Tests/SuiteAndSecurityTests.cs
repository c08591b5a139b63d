using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
                    Ui.Invoke(form, "vaultMenu_View_Tools_DropDownOpening");

                    ToolStripMenuItem tools = Ui.Field<ToolStripMenuItem>(form, "vaultMenu_View_Tools");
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
                    List<Form> dialogs = new List<Form>();
                    using (ProgramFixture.AnswerEvery(form, dialogs))
                        Ui.Invoke(form, "vaultMenu_Administer_SystemSetup_Click");

                    // The message box keeps its text in a field of Mono's own.
                    Form box = Assert.Single(dialogs);
                    string message = Ui.Field<string>(box, "msgbox_text");
                    Assert.Equal(Seagull.Librarian.Core.Identity.Product.Name, box.Text);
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
