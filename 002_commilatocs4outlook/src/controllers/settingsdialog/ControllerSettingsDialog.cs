using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using NLog;
using System;
using System.Collections.ObjectModel;

namespace com.milato.cs4outlook.controllers.settingsdialog {
	class ControllerSettingsDialog {
		#region Properties, Fields

		private static Logger _logger = LogManager.GetCurrentClassLogger ();

		#endregion

		#region Methods

		public static void SetCurrentAccountModel ( String email ) {
			_logger.Info ( "Setting current account model (" + email + ")..." );

			Boolean existingAccountFound = false;
			var userAccounts = PersistentDataModelUserSettings.Instance.UserAccounts;
			foreach ( var account in userAccounts ) {
				if ( account.EMailAddress.Equals ( email, StringComparison.OrdinalIgnoreCase ) ) {
					_logger.Debug ( "Found existing account settings for '" + email + "'; setting as the active user account..." );
					// set a deep copied obj, so the user settings model stays intact until the settings are saved
					PersistentDataModelUserSettings.Instance.ActiveUserAccount = (AccountSettingsObj) account.Clone ();
					existingAccountFound = true;
					break;
				}
			}

			if ( !existingAccountFound ) {
				_logger.Debug ( "Did not find existing account settings for '" + email + "'; creating new account settings and settings as active user account..." );
				// create a blank
				AccountSettingsObj newAccount = new AccountSettingsObj ();
				newAccount.EMailAddress = email;
				PersistentDataModelUserSettings.Instance.ActiveUserAccount = newAccount;
			}
		}

		/// <summary>
		/// Saves a given AccountSettingsObj to the persistent model; If the user email is already in the persistent model, it gets overwritten. If not, it gets added. The user settings are then saved to disk.
		/// </summary>
		public static void SaveCurrentAccountObjectToPersistentDataModel ( AccountSettingsObj currentObj ) {
			_logger.Info ( "Saving current account object to persist data model (" + currentObj.EMailAddress + ")..." );

			Boolean existingAccountFound = false;
			ObservableCollection<AccountSettingsObj> accountsInPersist = PersistentDataModelUserSettings.Instance.UserAccounts;
			for ( int i = 0; i < accountsInPersist.Count; i++ ) {
				AccountSettingsObj account = accountsInPersist[ i];
				if ( account.EMailAddress.Equals ( currentObj.EMailAddress, StringComparison.OrdinalIgnoreCase ) ) {
					_logger.Debug ( "Found existing account settings for " + currentObj.EMailAddress + "; updating settings..." );
					// The stored entry is replaced by the passed object itself, so later edits to
					// that object change the stored settings too.
					accountsInPersist[ i] = currentObj;
					existingAccountFound = true;
					break;
				}
			}

			if ( !existingAccountFound ) {
				_logger.Debug ( "Did not find existing account settings for " + currentObj.EMailAddress + "; adding as new account settings..." );
				accountsInPersist.Add ( currentObj );
			}

			ControllerSystemIOStatic.SaveSettings ();
		}
		#endregion
	}
}
