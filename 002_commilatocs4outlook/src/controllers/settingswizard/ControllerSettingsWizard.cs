using System;
using System.IO;
using System.Windows.Controls;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.windows;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Redemption;

namespace com.milato.cs4outlook.controllers.settingswizard {
	/// <summary>
	/// Controller that acts as a automatic email config and settings wizard that should help the user to insert correct values for the addin to be used
	/// Methods Inside:
	///		RequestCredentialsFromExchangeServer	Fills name and phone of the account from the Exchange server
	///		WriteSettingsToPersitentModel			Saves the account settings to the persistent model
	///		NextTab / PreviousTab					Switches between the tabulator controls inside the wizard
	///		Close									Closes the window 
	///		Cancel									Cancels the wizard
	/// </summary>
	class ControllerSettingsWizard {
		#region Properties, Fields

		// where we gather our logs to
		private static Logger _logger = LogManager.GetCurrentClassLogger ();

		#endregion

		#region Methods

		/// <summary>
		/// Fields still holding "*" are filled from the server when it has a value, and any "*"
		/// left afterwards is emptied so the user has to type the value. Failures are logged and
		/// never thrown.
		/// </summary>
		internal static void RequestCredentialsFromExchangeServer ( AccountSettingsObj accSetObj, WindowConfigurationWizard winConfWiz ) {
			_logger.Info ( "Requesting credentials form Exchange server for user '" + accSetObj.EMailAddress + "'..." );
			AddressEntry addrEntry = null;
			Account olAcc = null;
			try {
				_logger.Debug ( "Request credentials for {0} from Exchange Server START", accSetObj.EMailAddress );
				olAcc = RedemptionHelper.GetOutlookAccountBySmtpAddress ( accSetObj.EMailAddress );
				RDOExchangeMailboxStore rdoExMailStore = RedemptionHelper.GetRdoExchangeStoreBySmtpAddress ( accSetObj.EMailAddress );

				// With neither an Outlook account nor an Exchange store, the lookup falls back to
				// the current user's SMTP address and clears the sender fields first.
				if ( olAcc == null && rdoExMailStore == null ) {
					_logger.Trace ( "No mailbox access for {0}, ignoring", accSetObj.EMailAddress );

					// since we obviously do not have a account on the server; we set a billing email of the user
					accSetObj.ResponsibleOutlookAccountSMTP = EmailDataHelper.GetCurrentUserSmtpAddress ( true );
					olAcc = RedemptionHelper.GetOutlookAccountBySmtpAddress ( accSetObj.ResponsibleOutlookAccountSMTP );

					// empty - it will cause a observable update that will make the user type something in
					accSetObj.FirstName = "";
					accSetObj.LastName = "";
					accSetObj.SenderPhone = "";
				}

				// The store-based lookup is used only when no Outlook account was found; every
				// other case goes through SettingUpOutlookAccount, which also handles a null
				// account.
				if ( olAcc == null && rdoExMailStore != null ) {
					TryToUseStoresToGatherUserCredentials ( accSetObj, rdoExMailStore );
				}
				else {
					// addrEntry is passed by value, so anything the method fetches is never
					// assigned back here and is not released by the finally below.
					// Outside Outlook 2007 the method releases the account itself.
					Account accToSetUp = olAcc;
					if ( !AddinModule.CurrentInstance._isOutlook2007 ) olAcc = null;
					SettingUpOutlookAccount ( accSetObj, accToSetUp, addrEntry );
				}

				// "*" marks a field the server could not fill; it is turned into an empty string
				// and never saved as a literal asterisk.
				if ( accSetObj.FirstName == "*" )
					accSetObj.FirstName = "";

				if ( accSetObj.LastName == "*" )
					accSetObj.LastName = "";

				if ( accSetObj.SenderPhone == "*" )
					accSetObj.SenderPhone = "";

				_logger.Debug ( "Request credetials from Exchange Server STOP" );
			}
			catch ( System.Exception exc ) {
				_logger.Warn ( exc );
			}
			finally {
				// olAcc is cleared when SettingUpOutlookAccount releases the account, so this
				// releases only a reference still held here.
				if ( olAcc != null ) System.Runtime.InteropServices.Marshal.ReleaseComObject ( olAcc );
				if ( addrEntry != null ) System.Runtime.InteropServices.Marshal.ReleaseComObject ( addrEntry );
			}
		}

		private static void SettingUpOutlookAccount ( AccountSettingsObj accSetObj, Account olAcc, AddressEntry addrEntry ) {
			_logger.Info ( "Found outlook account {0}, setting up...", accSetObj.EMailAddress );
			// Outlook 2007 is not able to query that method since it is not accounting for non Exchange configurations
			if ( !AddinModule.CurrentInstance._isOutlook2007 ) {
				// for Outlook > 2007 we can use the direct API calls because Outlook is only able to access Exchanges based accounts
				if ( olAcc != null && olAcc.CurrentUser.AddressEntry != null )
					addrEntry = olAcc.CurrentUser.AddressEntry;

				// The account is released here, straight after its address entry was read.
				if ( olAcc != null ) System.Runtime.InteropServices.Marshal.ReleaseComObject ( olAcc );

				if ( addrEntry == null )
					addrEntry = AddinModule.CurrentInstance.OutlookApp.Application.Session.CurrentUser.AddressEntry; // try to use direct call for fallback

				if ( addrEntry == null ) {
					return; // get nothing, return now
				}

				// Only Exchange ("EX") entries can give an ExchangeUser; for other types the
				// fields keep their current values.
				if ( addrEntry.Type == "EX" ) {
					// set exchange user and store in var
					Microsoft.Office.Interop.Outlook.ExchangeUser exPerson = addrEntry.GetExchangeUser ();
					if ( exPerson != null ) {
						//try to use mailbox store values for Firstname, Lastname and BusinessTelephoneNumber - should work in theory without user credential consent, because both are delivered from oberservice service
						TryToUseStoresToGatherUserCredentials ( accSetObj, exPerson );

						System.Runtime.InteropServices.Marshal.ReleaseComObject ( exPerson );
					}
				}
			}
		}

		/// <summary>
		/// Every field is overwritten only while it still holds the "*" placeholder and the store
		/// has a non-empty value, so entries the user typed are kept.
		/// </summary>
		private static void TryToUseStoresToGatherUserCredentials ( AccountSettingsObj accSetObj, RDOExchangeMailboxStore rdoExMailStore ) {
			_logger.Trace ( "No mailbox access for {0}, falling back to MailboxStore values...", accSetObj.EMailAddress );

			// try to use mailbox store values for Firstname, Lastname and BusinessTelephoneNumber - should work in theory without user credential consent, because both are delivered from oberservice service
			if ( accSetObj.FirstName == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.Owner.FirstName ) )
					accSetObj.FirstName = rdoExMailStore.Owner.FirstName;

			if ( accSetObj.LastName == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.Owner.LastName ) )
					accSetObj.LastName = rdoExMailStore.Owner.LastName;

			if ( accSetObj.SenderPhone == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.Owner.BusinessTelephoneNumber ) )
					accSetObj.SenderPhone = rdoExMailStore.Owner.BusinessTelephoneNumber;
		}

		/// <summary>
		/// Same rule as the store overload, but it reads from an Outlook ExchangeUser.
		/// </summary>
		private static void TryToUseStoresToGatherUserCredentials ( AccountSettingsObj accSetObj, Microsoft.Office.Interop.Outlook.ExchangeUser rdoExMailStore ) {
			// try to use mailbox store values for Firstname, Lastname and BusinessTelephoneNumber - should work in theory without user credential consent, because both are delivered from oberservice service
			if ( accSetObj.FirstName == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.FirstName ) )
					accSetObj.FirstName = rdoExMailStore.FirstName;

			if ( accSetObj.LastName == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.LastName ) )
					accSetObj.LastName = rdoExMailStore.LastName;

			if ( accSetObj.SenderPhone == "*" )
				if ( !String.IsNullOrEmpty ( rdoExMailStore.BusinessTelephoneNumber ) )
					accSetObj.SenderPhone = rdoExMailStore.BusinessTelephoneNumber;
		}
		/// <summary>
		/// Saves the user settings to the persistent model and stores the settings
		/// </summary>
		public static AccountSettingsObj WriteSettingsToPersitentModel ( String email, String url, String firstname, String lastname, String telephoneno, String responsibleemailaddress, AccountSettingsObj account = null ) {
			_logger.Info ( "Writing account settings for {0} to persistent model...", email );

			AccountSettingsObj serAccObj = null;
			// whether to create or to reattach; workflow right now seems to be that the user account gets automatically recognized after email entry and then stored into the obsrvable if it was not already included inside
			if ( account == null ) {
				// search for existing obj in obsrevablecollection to reattach
				foreach ( var account2 in PersistentDataModelUserSettings.Instance.UserAccounts ) {
					// Email addresses are matched case-insensitively, so one account differing
					// only in case is reused and never duplicated.
					if ( account2.EMailAddress.Equals ( email, StringComparison.OrdinalIgnoreCase ) ) {
						_logger.Debug ( "Found {0} in PersistentModel", email );
						serAccObj = account2;
						break;
					}
				}

				// if obj was not found
				if ( serAccObj == null ) {
					_logger.Debug ( "Creating {0} in PersistentModel", email );
					serAccObj = new AccountSettingsObj ();
					// The new object joins the collection before its fields are set below;
					// observers of the collection see it while it is still empty.
					PersistentDataModelUserSettings.Instance.UserAccounts.Add ( serAccObj );
				}
			}
			else
				serAccObj = account;

			serAccObj.FirstName = firstname;
			serAccObj.LastName = lastname;
			serAccObj.ServerUrl = url;
			serAccObj.EMailAddress = email;
			serAccObj.SenderPhone = telephoneno;
			serAccObj.ResponsibleOutlookAccountSMTP = responsibleemailaddress;

			var dataFolderLocation = ControllerSystemIOStatic.GetAppDataFolder ();
			// Hashes the server URL, so a null ServerUrl throws here, and this happens before
			// anything is saved.
			var curAccSettingsFolderLocation = Path.Combine ( dataFolderLocation, serAccObj.ServerUrl.GetHashCode ().ToString () );
			// Saving to disk is what makes the change persistent; editing the object alone changes
			// only memory.
			ControllerSystemIOStatic.SaveSettings ();
			return serAccObj;
		}

		/// <summary>
		/// Switches control to the next tabulator index
		/// </summary>
		public static void NextTab ( TabControl tabCtrl ) {
			_logger.Debug ( "Switching to next tab" );
			// Both tab moves stop at the ends and never wrap around.
			if ( tabCtrl.SelectedIndex < tabCtrl.Items.Count - 1 )
				tabCtrl.SelectedIndex++;
		}

		/// <summary>
		/// Switches control to the previous tabulator index
		/// </summary>
		public static void PreviousTab ( TabControl tabCtrl ) {
			_logger.Debug ( "Switching to previous tab" );
			if ( tabCtrl.SelectedIndex > 0 )
				tabCtrl.SelectedIndex--;
		}

		/// <summary>
		/// Closes the window
		/// </summary>
		public static void Close ( WindowConfigurationWizard winConWiz ) {
			_logger.Debug ( "Closing settings window" );

			// in case of normal configuration; we just want to set the dialog results to true so that the upper instance can consume the DP of the set object
			if ( winConWiz.Form == null ) {
				winConWiz.DialogResult = true;
				winConWiz.Close ();
			}
			// in case of wpfsubpanelhost visible (mail window) we need to trigger the attachment control and the check again - straightforward -> the checks will fail again as the user did not complete the setup 
			else if ( winConWiz.Form.WPFSubPaneHost.IsVisible ) {
				winConWiz.Close ();
				ControllerMailInspectorStatic.CheckSequenceAgainWithoutHidePanel ( winConWiz.FormsCollection, winConWiz.Form );
			} // otherwise; we should call it from here -> inspector has been fully loaded so the bootstrapping is complete and the visibility has been enabled!
			else {
				winConWiz.Close ();
				ControllerMailInspectorStatic.SendWithCryptshareButtonPressed ( winConWiz.FormsCollection, winConWiz.Form );
			}
		}

		/// <summary>
		/// If the user cancels out of the wizard, we will not hand over the serialized user account settings obj, resulting plugin to stay inert
		/// </summary>
		public static void Cancel ( WindowConfigurationWizard winConWiz ) {
			_logger.Debug ( "Setting changes were cancelled." );
			if ( winConWiz != null ) {
				winConWiz.DialogResult = false;
				winConWiz.Close ();
			}
		}
		#endregion
	}
}
