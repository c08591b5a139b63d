/*
 * Assigns license text to the global settings objects of three ActiveX control libraries: docking
 * panes, report control and suite controls. Program.Main calls RegisterCodejock after the
 * read-permission check and before it creates VaultManagerForm. That way the licenses are set
 * before the form builds any of these controls.
 */
using System.Resources;
using System.Windows.Forms;

using Seagull.Framework;
using Seagull.Framework.Utility;
using Seagull.Framework.WinForms;
using Seagull.Framework.WinForms.Docking;
using Seagull.Framework.Configuration;
using Seagull.Librarian.Core;
using Seagull.Librarian;

namespace Librarian
{
	public static class Licensing
	{
        /// <summary>
        /// Each block creates a settings COM object through its Class type and assigns a fixed
        /// license string whose lines are separated by CRLF; nothing is returned or kept.
        /// </summary>
        public static void RegisterCodejock()
        {
            // Docking Panes
            XtremeDockingPane.DockingPaneGlobalSettings dockingPaneGlobalSettings = new XtremeDockingPane.DockingPaneGlobalSettingsClass();
            dockingPaneGlobalSettings.License = "Docking Panes Control Copyright (c) 2003-2012 Codejock Software\r\nPRODUCT-ID: Codejock.DockingPane.ActiveX.v15.3\r\nVALIDATE-CODE: XXX-XXX-XXX-XXX\r\n";
                                                
            // Report Controls
            XtremeReportControl.ReportControlGlobalSettings reportControlGlobalSettings = new XtremeReportControl.ReportControlGlobalSettingsClass();
            reportControlGlobalSettings.License = "Report Control Copyright (c) 2003-2012 Codejock Software\r\nPRODUCT-ID: Codejock.ReportControl.ActiveX.v15.3\r\nVALIDATE-CODE: XXX-XXX-XXX-XXX\r\n";

            // Suite Controls
            XtremeSuiteControls.SuiteControlsGlobalSettings suiteControlsGlobalSettings = new XtremeSuiteControls.SuiteControlsGlobalSettingsClass();
            suiteControlsGlobalSettings.License = "Suite Controls Copyright (c) 2003-2012 Codejock Software\r\nPRODUCT-ID: Codejock.Controls.ActiveX.v15.3\r\nVALIDATE-CODE: XXX-XXX-XXX-XXX\r\n";
        }
	}
}
