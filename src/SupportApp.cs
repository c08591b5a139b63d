using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Security.Principal;
using Seagull.Librarian.Core;
using Seagull.Framework;
using Seagull.Librarian;
using System.Windows.Forms;
using Seagull.Framework.WinForms;

namespace Librarian {
	internal class SupportApp {
		/// <summary>
		/// Stops at the first item held locked by another user and names it in a stop message; an
		/// empty list returns false and shows nothing.
		/// </summary>
		public static bool IsLocked(List<VaultItem> items) {
			foreach (VaultItem item in items) {
				// check for locks
				if(IsFileLocked(item)) {

					string message = String.Format(Librarian.Properties.Resources.fileLockedMessage, item.Name);
					Seagull.Librarian.Support.ShowMessage(message, MessageBoxIcon.Stop);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when the item is locked, the current Windows user is not an administrator, and
		/// the lock owner is someone else.
		/// </summary>
		public static bool IsFileLocked(VaultItem file) {
			// if not locked then it can't be locked by some other user
			if(file.Locked == false) {
				return false;
			}

			// get the windows identity and principal
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			// Administrators count as able to clear any lock, so this check comes before the lock
			// owner comparison.
			WindowsPrincipal principal = new WindowsPrincipal(identity);

			// check for administrator
			bool administrator = principal.IsInRole(WindowsBuiltInRole.Administrator);

			// if administrator
			if(administrator) {
				// return immediately the user can unlock the file
				return false;
			}

			// check if user has rights to unlock
			if(file.LockUser == identity.Name) {
				// they locked it so it can unlocked
				return false;
			}

			// file is locked and user can't unlock
			return true;
		}

		/// <summary>
		/// Unlike IsFileLocked there is no administrator exception: true only when the lock owner
		/// equals the current account name exactly.
		/// </summary>
		public static bool IsFileCheckedOut(VaultItem file) {
			// Not locked, return false
			if(file.Locked == false) {
				return false;
			}

			WindowsIdentity identity = WindowsIdentity.GetCurrent();

			// check if user has rights to unlock
			if(file.LockUser == identity.Name) {
				// They locked it so it's checked out
				return true;
			} else {
				return false;
			}
		}

	}
}
