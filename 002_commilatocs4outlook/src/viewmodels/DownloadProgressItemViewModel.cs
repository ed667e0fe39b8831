using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using NLog;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// One received transfer of the download manager: starts its download once a folder is
    /// chosen (or one is set in the download settings), asks for the password when the server
    /// wants one, imports what was downloaded, and takes it off the list.
    /// </summary>
    internal class DownloadProgressItemViewModel : INotifyPropertyChanged, IProgressItemViewModel
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly DownloadProgressItem _view;
        private Visibility _closeDialogVisibility = Visibility.Collapsed;

        public DownloadProgressItemViewModel(TransferDownloadInfoObj transferDownloadInfoObj, DownloadProgressItem view)
        {
            TransferDownloadInfoObj = transferDownloadInfoObj;
            _view = view;
            CloseCommand = new ActionCommand(x => CloseButton());
            RemoveItemCommand = new ActionCommand(x => RemoveItem(x is bool result ? result : bool.TryParse(x as string, out result) && result));
        }

        public TransferDownloadInfoObj TransferDownloadInfoObj { get; }

        /// <summary>The transfer password the user entered.</summary>
        public string Password { get; set; }

        public ICommand CloseCommand { get; }

        public ICommand RemoveItemCommand { get; }

        public Visibility CloseDialogVisibility
        {
            get { return _closeDialogVisibility; }
            set
            {
                _closeDialogVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CloseDialogVisibility)));
            }
        }

        /// <summary>A client for this transfer's download (none runs twice).</summary>
        public WebClient GetClient()
        {
            return DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.TryGetValue(TransferDownloadInfoObj.ReceivedMessageEntryID, out WebClient running)
                ? running
                : new WebClient();
        }

        /// <summary>
        /// Downloads when everything is there: a transfer still available, a folder (else the
        /// settings of the transfer's kind are shown), the password when the server asks for one
        /// (else its input is shown).
        /// </summary>
        public void CheckDownloadPrerequisites(WebClient client)
        {
            if (TransferDownloadInfoObj.InProgress)
                return;
            if (TransferDownloadInfoObj.DownloadExpired)
            {
                log.Info("Transfer {0} has expired.", TransferDownloadInfoObj.TrackingId);
                return;
            }
            string folder = PersistentDataModelUserSettings.Instance.LastTransferSettings?.DownloadTargertDirectory ?? PersistentDataModelUserSettings.Instance.DownloadSettings.FolderLocation;
            bool chooseSettings = string.IsNullOrEmpty(folder);
            if (!chooseSettings)
                Dispatch(() => _view.Expander.IsExpanded = true);
            Task.Run(() =>
            {
                try
                {
                    if (chooseSettings)
                    {
                        // the kind of the transfer (message, files or both) comes from its file list
                        string[] files = ControllerDownloadManagerStatic.ListTransferFiles(TransferDownloadInfoObj, Password, client);
                        bool message = files.Any(x => ConfidentialMessageHelper.IsConfidentialMessage(Path.GetFileName(x)));
                        Dispatch(() => _view.downloadImportSetting.ShowSettingsOfKind(message, files.Length > (message ? 1 : 0)));
                        return;
                    }
                    ControllerDownloadManagerStatic.DownloadTransfer(TransferDownloadInfoObj, Password, folder, client);
                    Dispatch(() => TransferDownloadInfoObj.ImportedMessageEntryID = ControllerDownloadManagerStatic.ImportDownloadedFiles(TransferDownloadInfoObj.ReceivedMessageEntryID, TransferDownloadInfoObj.DownloadedFiles));
                    Dispatch(() => ControllerTransferManagerStatic.CheckUndownloadedTransfers());
                    ControllerSystemIOStatic.SaveTransferHistory();
                }
                catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Forbidden)
                {
                    TransferDownloadInfoObj.PasswordBased = true;
                    Dispatch(() => _view.downloadPasswordInput.Visibility = Visibility.Visible);
                }
                catch (Exception e)
                {
                    log.Error(e, "Download of transfer {0} failed.", TransferDownloadInfoObj.TrackingId);
                    ControllerExceptionsStatic.ProcessException(e);
                }
                finally
                {
                    client.Dispose();
                }
            });
        }

        /// <summary>
        /// The QUICK connection did not come about: the transfer is fetched again, now with the
        /// password the sender passes on.
        /// </summary>
        public void RestartQuickInvitation()
        {
            TransferDownloadInfoObj.QuickEnabled = false;
            TransferDownloadInfoObj.PasswordBased = true;
            _view.downloadPasswordInput.Visibility = Visibility.Visible;
        }

        public void CloseButton()
        {
            CloseDialogVisibility = Visibility.Visible;
        }

        public void RemoveItem(bool result)
        {
            CloseDialogVisibility = Visibility.Collapsed;
            if (!result)
                return;
            if (DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.TryGetValue(TransferDownloadInfoObj.ReceivedMessageEntryID, out WebClient running))
                running.CancelAsync();
            DynamicDataModelTransferManagerList.Instance.ListOfDownloads.Remove(TransferDownloadInfoObj);
            ControllerSystemIOStatic.SaveTransferHistory();
        }

        private void Dispatch(Action action)
        {
            _view.Dispatcher.Invoke(action);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
