using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.views;
using com.milato.cs4outlook.views.transfermanager;
using com.milato.cs4outlook.Utils;
using NLog;

namespace com.milato.cs4outlook.controllers {
	/// <summary>
	/// Acts as a static holder for various utility methods and instances that are needed to for the TransferManager logic to work; acts as an controller, because it temporaryly works with models and forms.
	/// MethodsInside:
	///		FillProgressBarPerFile				Dynamically generate colored progressbar parts based on the underlying file objects
	///		ShowCredentialsDialog				Called to show the Cryptshare credentials dialog depending on the users setting, either in minimal new version without password or in full blown version with username and Cryptshare password
	///		SetUnreadMessageCount				Shows the unread message count inside the RibbonButton icon
	///		ShowTransManager					Provides logic triggered at the start of the plugin or if the RibbonButton of the TransferManager is pressed
	/// </summary>
	class ControllerTransferManagerStatic {
		#region Properties, Fields

		/// <summary>
		/// Static mapping of the transfer unit color codings for progressbar
		/// </summary>
		private static string[] _colorArray = new string[] { "#2E5BBD", "#902EBD", "#2EBD90", "#53BDD5", "#84D0E1", "#BD2EA3", "#2EBD48", "#E19584", "#482EBD", "#D56B53", "#BD2E5B", "#5BBD2E", "#A3BD2E", "#BD902E", "#BD482E" };

		/// <summary>
		/// Static timer that will delete the Windows Logon password after 320 seconds
		/// </summary>
		public static DispatcherTimer HoldWindowsLogonTimer;
		public static DispatcherTimer DeleteClipboardTimer;

		private static Logger _logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Constructors

		static ControllerTransferManagerStatic () {
			// The handler is attached once, when the class is first touched, so the ribbon badge
			// follows every later add, remove or reset of the downloads list; the sender and event
			// arguments are ignored.
			DynamicDataModelTransferManagerList.Instance.ListOfDownloads.CollectionChanged += CheckUndownloadedTransfers;

			HoldWindowsLogonTimer = new DispatcherTimer ();
			// The 320 seconds start counting only when other code calls Start on this timer; a
			// later Start call does not stretch the window already running.
			HoldWindowsLogonTimer.Interval = TimeSpan.FromSeconds ( 320 );
			HoldWindowsLogonTimer.Tick += delegate {
				// Clearing the flag makes the next ShowCredentialsDialog call treat the Windows
				// logon as unconfirmed again, unless the user setting suppresses the dialog.
				DynamicDataModelTransferManagerList.Instance.WindowsLoginCorrect = false;
				// Stopping inside Tick makes this a one-shot timer; without it the flag would be
				// cleared again every 320 seconds.
				HoldWindowsLogonTimer.Stop ();
			};

			DeleteClipboardTimer = new DispatcherTimer ();
			DeleteClipboardTimer.Interval = TimeSpan.FromSeconds ( 320 );
			DeleteClipboardTimer.Tick += delegate {
				try {
					// The clipboard is cleared only if it still holds the copied password, so
					// anything the user copied later is left alone. Clipboard access can throw
					// while another process holds it open, hence the catch.
					if ( System.Windows.Clipboard.GetText () == DynamicDataModelTransferManagerList.Instance.CopiedPassword ) System.Windows.Clipboard.Clear ();
				}
				catch ( Exception exc ) {
					_logger.Error ( exc, "Failed to copy to clipboard!" );
				}
				
				// The timer stops even when the clipboard call failed, so a failure is not retried
				// on the next tick.
				DeleteClipboardTimer.Stop ();
			};
		}

		#endregion

		#region Methods

		/// <summary>
		/// Called to show the Cryptshare credentials dialog depending on the users setting, either in minimal new version without password or in full blown version with username and Cryptshare password
		/// </summary>
		public static void ShowCredentialsDialog ( WindowsCredentialsInput winCredInp ) {
			// With the dialog suppressed, the logon is treated as confirmed on every call, no
			// matter what the logon timer set.
			if ( PersistentDataModelUserSettings.Instance.SuppressUserCredentialsDialog ) DynamicDataModelTransferManagerList.Instance.WindowsLoginCorrect = true;

			// if windows user is correct
			if ( DynamicDataModelTransferManagerList.Instance.WindowsLoginCorrect ) {
				// hide password dialog and show text only
				winCredInp.Visibility = Visibility.Visible;
				// Despite the comment above, the password plane is shown in this branch and
				// collapsed in the else branch; the control is made visible in both.
				winCredInp.passwordPlane.Visibility = Visibility.Visible;
			}
			else { // show password dialog
				winCredInp.Visibility = Visibility.Visible;
				winCredInp.passwordPlane.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Prepares and opens the upload cancel dialog and expands the related upload progress item
		/// </summary>
		public static void ShowUploadProgressCancelDialog ( UploadProgressCancelItem uploadProgCancelItem, TransferUploadInfoObj transferUploadInfoObj, TransferProgressItem uploadProgressItem ) {
			uploadProgCancelItem.PrepareUploadProgressCancelItem ( transferUploadInfoObj );
			uploadProgCancelItem.OpenDialog ();

			// expand the upload progress item
			uploadProgressItem.Expander.IsExpanded = true;
		}

		/// <summary>
		/// A negative page number opens the pane but marks the manager to stay hidden. 0 selects
		/// the download view, 1 the upload view, and any other non-negative value changes neither.
		/// forceStartup bypasses the suppression check.
		/// </summary>
		public static void ShowTransManager ( Int32 shownPageNo, Boolean forceStartup = false ) {
			Microsoft.Office.Interop.Outlook.Explorer actExplorer = null;
			try {
				// Leave early only when automatic activation is off and the manager was last
				// marked invisible; an explicit forceStartup always goes on.
				if ( !forceStartup && PersistentDataModelUserSettings.Instance.SuppressAutomaticDownloadManagerActivation && DynamicDataModelTransferManagerList.Instance.KeepInvisible ) return;
				// This must run before the early returns below, so the visibility request is kept
				// even when the form or view model is not yet available.
				if ( shownPageNo >= 0 ) DynamicDataModelTransferManagerList.Instance.KeepInvisible = false; else DynamicDataModelTransferManagerList.Instance.KeepInvisible = true;

				actExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer ();
				AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMailItem;
				AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.Enabled = true;

				_logger.Trace ( "ApplyTo is about to be called." );
				// The form collection has to be enabled and applied to the explorer before GetForm
				// can return a form for it.
				AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.ApplyTo ( actExplorer );

				ExplorerSubpaneHost cusFormExplorer = AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.GetForm ( actExplorer ) as ExplorerSubpaneHost;
				if ( cusFormExplorer == null ) return;

				// The page is saved only after a host form was found, so a failed open does not
				// overwrite the last view.
				PersistentDataModelUserSettings.Instance.LastTransferManagerView = shownPageNo;

				WPFSubpaneHostExplorerViewModel wPFSubpaneHostExplorerViewModel = cusFormExplorer.WPFSubpaneHostExplorer.DataContext as WPFSubpaneHostExplorerViewModel;
				if ( wPFSubpaneHostExplorerViewModel == null ) return;

				// check which transfer type manager is set to be displayed (PersistentModel stores last last used Manager view
				if ( shownPageNo == 1 )
					wPFSubpaneHostExplorerViewModel.ShowUploadManagerView = Visibility.Visible;
				else if ( shownPageNo == 0 ) // expand download explorer
					wPFSubpaneHostExplorerViewModel.ShowDownloadManagerView = Visibility.Visible;
			}
			catch ( Exception ex ) {
				_logger.Error ( ex, "Failed to show trans manager!" );
			}
			finally {
				// The explorer came through COM interop; releasing it in finally drops the
				// reference on every path, including the early returns.
				if ( actExplorer != null ) System.Runtime.InteropServices.Marshal.ReleaseComObject ( actExplorer );
			}
		}

		/// <summary>
		/// Fills the general progress bar with colors based on the single files and their respective sizes
		/// </summary>
		public static void FillProgressBarPerFile ( TransferProgressItem transProgItem ) {
			// setup progressbar style
			Style progBarStyle = transProgItem.FindResource ( "ProgressBarStyleSingle" ) as Style;

			TransferUploadInfoObj transferInfoObj = transProgItem.DataContext as TransferUploadInfoObj;

			// iterations
			int colIt = 0;
			int colorIt = 0;

			// width of each file
			double percentPerByte = 100.0 / transferInfoObj.TotalSize;
			double totalActualWidth = transProgItem.GridDynamicProgressBar.ActualWidth;
			foreach ( var entry in transferInfoObj.FileList ) {
				// calculate colored file size
				double fileSizeInCurPercent = entry.FileSize * percentPerByte;
				// Example: a bar 400 px wide, TotalSize 1000 and a 250-byte file give 25 % and a
				// 100 px column. ActualWidth is 0 before layout, which makes every column 0 wide.
				double colWidth = totalActualWidth / 100 * fileSizeInCurPercent;

				// create width for column
				ColumnDefinition column = new ColumnDefinition ();
				column.Width = new GridLength ( colWidth );
				// Columns and bars are only ever added here; calling this twice on the same item
				// doubles them.
				transProgItem.GridDynamicProgressBar.ColumnDefinitions.Add ( column );

				// setup colors to be used
				SolidColorBrush colorBrush = new SolidColorBrush ();
				colorBrush.Opacity = 0.75;

				// The palette repeats after 15 files, so the 16th file takes the first colour
				// again.
				if ( colorIt > _colorArray.Length - 1 ) colorIt = 0;

				colorBrush.Color = (Color)ColorConverter.ConvertFromString ( _colorArray[ colorIt] );
				colorIt++;

				// create progress bar
				ProgressBar progBar = new ProgressBar ();
				progBar.Style = progBarStyle;
				progBar.Foreground = colorBrush;
				progBar.Maximum = 100;
				progBar.Minimum = 0;

				// set the column index
				Grid.SetColumn ( progBar, colIt++ );

				// create bindings for progressbar
				System.Windows.Data.Binding progressBind = new System.Windows.Data.Binding {
					Path = new PropertyPath ( "CurrentProgress" ),
					Source = entry
				};

				System.Windows.Data.Binding fileNameBind = new System.Windows.Data.Binding {
					Path = new PropertyPath ( "FileName" ),
					Source = entry
				};

				progBar.SetBinding ( FrameworkElement.ToolTipProperty, fileNameBind );

				// finalize progressbar starup
				progBar.SetBinding ( ProgressBar.ValueProperty, progressBind );
				progBar.DataContext = entry;

				transProgItem.GridDynamicProgressBar.Children.Add ( progBar );
			}
		}

		public static void CheckUndownloadedTransfers ( object sender = null, NotifyCollectionChangedEventArgs e = null ) {
			_logger.Trace ( "Started to check undownloaded transfers ..." );
			Int32 i = DynamicDataModelTransferManagerList.Instance.ListOfDownloads
				.Where ( x => !x.DataDownloaded && !x.DownloadExpired )
				.ToList ().Count;

			SetUnreadMessageCount ( i );
			_logger.Trace ( "Finished to check undownloaded transfers." );
		}

		/// <summary>
		/// Check for unread messages and reflect the output back to a value the ribbon can consume and set! Should suit by combining TabsCount:0 with DownloadInfoObj.DataDownloaded == false
		/// </summary>
		private static void SetUnreadMessageCount ( Int32 index ) {
			_logger.Trace ( "Started to set unread message count ..." );
			// The count is used directly as the image index: counts past the last image show the
			// last image, and a negative count shows image 0.
			if ( index >= 0 && index <= AddinModule.CurrentInstance.imageList_TransferManager_Icon.Images.Count - 1 )
				AddinModule.CurrentInstance.adxRibbonButton_CryptshareTransferManager.Image = index;
			else if ( index > AddinModule.CurrentInstance.imageList_TransferManager_Icon.Images.Count - 1 )
				AddinModule.CurrentInstance.adxRibbonButton_CryptshareTransferManager.Image = AddinModule.CurrentInstance.imageList_TransferManager_Icon.Images.Count - 1;
			else if ( index < AddinModule.CurrentInstance.imageList_TransferManager_Icon.Images.Count )
				AddinModule.CurrentInstance.adxRibbonButton_CryptshareTransferManager.Image = 0;

			_logger.Debug ( "Unread message index: {0}", index );
			_logger.Trace ( "Finished to set unread message count." );
		}

		/// <summary>
		/// Start download by EntryID linked to specific transferobj; Will check for incoming mail before updating the lists and when updated, marking the desired transferinfoobj and expanding it
		/// </summary>
		internal static void StartDownloadByEntryId ( String entryId, WPFSubpaneHostExplorer wpfSubpaneHost, DynamicDataModelTransferManagerList dynModTransList = null ) {
			try {
				_logger.Debug ( "Start Download by entry id " + entryId );
				if ( dynModTransList == null ) dynModTransList = DynamicDataModelTransferManagerList.Instance;

				// retrieve transinfoobj and check whether it is expired
				var transDownInfoObj = dynModTransList.ListOfDownloads.FirstOrDefault ( x => x.ReceivedMessageEntryID.Equals ( entryId ) );
				// If the transfer is not listed yet, the mail is checked to add it; the loop below
				// still runs either way and looks for the entry.
				if ( transDownInfoObj == null )
					ControllerDownloadManagerStatic.CheckIncomingMailForCryptshareDownload ( entryId );

				var viewDownloadManager = wpfSubpaneHost.DownloadManager;

				// get itemscontrol for download
				ItemsControl itemsCtrl = viewDownloadManager.ItemsControlDownload;
				for ( Int32 i = 0; i < itemsCtrl.Items.Count; i++ ) {
					// ContainerFromIndex returns null for items whose containers have not been
					// generated, so virtualised or unrendered entries are skipped without a match.
					UIElement uiElement = (UIElement)itemsCtrl.ItemContainerGenerator.ContainerFromIndex ( i );

					// get progress item
					DownloadProgressItem downloadProgressItem = UIHelper.FindChild<DownloadProgressItem> ( uiElement );
					if ( downloadProgressItem?.DataContext is DownloadProgressItemViewModel && (downloadProgressItem.DataContext as DownloadProgressItemViewModel).TransferDownloadInfoObj.ReceivedMessageEntryID.Equals ( entryId ) ) {
						downloadProgressItem.borderHighlight.Visibility = Visibility.Visible;

						// scroll to element and expand it
						viewDownloadManager.ScrollViewer.ScrollToVerticalOffset ( i * downloadProgressItem.ActualHeight );
						downloadProgressItem.Expander.IsExpanded = true;

						// start download
						downloadProgressItem.TriggerDownloadFromExternal ( null, null );
						break;
					}
				}
			}
			catch ( Exception exc ) {
				_logger.Warn ( exc, "Failed to start download by entry id!" );
			}
		}

		/// <summary>
		/// Tries to expand the UploadProgressItem associated with the transfer id
		/// </summary>
		internal static void OpenUploadProgressItemByTransferId ( String trackingId, WPFSubpaneHostExplorer wpfSubpaneHostExplorer ) {
			_logger.Info ( "Opening UploadProgressItem by tracking ID '" + trackingId + "'..." );

			try {
				// required input values
				Args.AsRequiredAndNotEmpty ( trackingId, "trackingId" );
				Args.AsRequired ( wpfSubpaneHostExplorer, "wpfSubpaneHostExplorer" );

				var uploadProgItemsCollection = DynamicDataModelTransferManagerList.Instance.ListOfUploads;
				// Matches the tracking ID exactly and case-sensitively; a transfer with a null
				// TrackingId throws, which ends up in the catch below.
				var reqTransfUploadInfoObj = uploadProgItemsCollection.FirstOrDefault ( x => x.TrackingId.Equals ( trackingId ) );
				if ( reqTransfUploadInfoObj == null ) {
					_logger.Warn ( "Could not find a TransferDownloadInfoObj with the tracking id '" + trackingId + "'. Process will be aborted." );
					return;
				}

				var viewUploadManager = wpfSubpaneHostExplorer.UploadManager;

				// get itemscontrol for upload
				ItemsControl itemsCtrl = viewUploadManager.ItemsControlDownload;
				for ( Int32 i = 0; i < itemsCtrl.Items.Count; i++ ) {
					UIElement uiElement = (UIElement)itemsCtrl.ItemContainerGenerator.ContainerFromIndex ( i );
					if ( uiElement == null ) {
						_logger.Debug ( "uiElement is null. Continue loop." );
						continue;
					}

					// get progress item
					TransferProgressItem uploadProgressItem = UIHelper.FindChild<TransferProgressItem> ( uiElement );
					if ( uploadProgressItem == null ) {
						_logger.Debug ( "uploadProgressItem is null. Continue loop." );
						continue;
					}

					TransferUploadInfoObj reqTransferUploadInfoObj = uploadProgressItem?.DataContext as TransferUploadInfoObj;
					if ( reqTransferUploadInfoObj != null && reqTransferUploadInfoObj.TrackingId.Equals ( trackingId ) ) {
						_logger.Info ( "UploadProgressItem was found and will be expanded." );
						uploadProgressItem.borderHighlight.Visibility = Visibility.Visible;

						// scroll to element and expand it
						viewUploadManager.ScrollViewer.ScrollToVerticalOffset ( i * uploadProgressItem.ActualHeight );
						uploadProgressItem.Expander.IsExpanded = true;
						break;
					}
				}
			}
			catch ( Exception ex ) {
				_logger.Warn ( ex, "UploadProgressItem could not be expanded." );
			}
		}

		#endregion
	}
}
