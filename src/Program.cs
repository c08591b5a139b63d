/*
 * Starts the vault manager application: Main sets the UI culture, reads the edition and may warn
 * about it, stops without read permission, registers control licenses and runs VaultManagerForm
 * with the edition flags.
 */
using System;
using System.Windows.Forms;
using Seagull.BtSystem.Support;
using Seagull.Librarian;
using Seagull.Librarian.Core;
using System.Globalization;
using Seagull.Security;
using System.Security.Principal;
using Seagull.Framework.Logging;
using Seagull.Framework.Utility;

namespace Librarian {
	static class Program {
		/// <summary>
		/// Windows Forms and the hosted ActiveX controls need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() {
			UpdateCultureInformation();

			// Generally needed
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			bool unsound;
			bool instant;
			BtEdition edition = Seagull.Librarian.Support.GetEditionInformation(out unsound, out instant);
			// The warning appears only when unsound is false, and closing it does not stop
			// startup.
			if (edition != BtEdition.EnterpriseAutomation && unsound == false) {
				if (edition == BtEdition.Trial) {
					MessageBox.Show (String.Format (Properties.Resources.expiredTrialMessage, 30), Identity.Product.Name);
				} else {
					MessageBox.Show (Properties.Resources.requiresEnterpriseAutomationEditionLicense, Identity.Product.Name);
				}
			}

			if (!SecurityManager.Instance.HasPermission (SecurityPermission.ReadPermission)) {
				WindowsIdentity identity = WindowsIdentity.GetCurrent ();
				string message = String.Format (Librarian.Properties.Resources.denyMessage,
					identity.Name, SecurityManager.SecurityPermissionText (SecurityPermission.ReadPermission),
					SecurityManager.SecurityApplicationText (SecurityApplication.VaultManager));
				Seagull.Librarian.Support.ShowMessage (message, MessageBoxIcon.Warning);
				// Returning here ends the application before licenses are registered or any form
				// is created.
				return;
			}

			Licensing.RegisterCodejock();
			Application.Run(new VaultManagerForm(edition, unsound, instant));
		}

		public static void UpdateCultureInformation() {
			// Update the current UIC.
			CultureSupport.UpdateCurrentUICulture();
			// Update the Core with the new culture.
			Vault.SetCulture(CultureInfo.CurrentUICulture);
		}
	}
}
