using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.transferdialog.dataobjects;

namespace com.milato.cs4outlook.controllers
{
    class ControllerUploadManagerStatic
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public static void StopUpload(TransferUploadInfoObj transUplObj)
        {
            try
            {
                log.Trace("Start to stop upload...");

                log.Trace("Upload draft message entry id is: {0}", transUplObj.DraftMessageEntryID);

                transUplObj.ClientReference.CancelTransfer();

                transUplObj.Canceled = true;
                transUplObj.InProgress = false;
                transUplObj.CurrentProgress = 0;

                List<AttachmentObj> attachmentList = new List<AttachmentObj>(transUplObj.AttachmentList);

                AttachmentObj encMsgAttachmentObj = attachmentList.Find(x => x.FileName.EndsWith("encrypted_message.eml"));

                if (encMsgAttachmentObj != null)
                {
                    log.Trace("Delete attachmentObj...");
                    transUplObj.AttachmentList.Remove(encMsgAttachmentObj);
                    if (System.IO.File.Exists(encMsgAttachmentObj.FilePath))
                        System.IO.File.Delete(encMsgAttachmentObj.FilePath);
                }

                EmailDataHelper.AddCancelId(transUplObj.UploadID, transUplObj.DraftMessageEntryID);

                log.Trace("Finished to stop upload.");

                // Remove upload from upload manager
                DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Remove(transUplObj.DraftMessageEntryID);

            }
            catch (Exception e)
            {
                log.Error(e, "Failed to stop upload!");
            }
        }

        public static Dictionary<string, Tuple<TransferUploadInfoObj, Cryptshare.API.Client>> CheckForRunningUploads()
        {
            return DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Count > 0 ? DynamicDataModelTransferManagerList.Instance.ListOfUploadClients : null;
        }

        public static void FilterUploadManagerByEmailAddress(string email, ScrollViewer scrollViewer)
        {
            log.Trace("Start to filter upload manager by email adress '" + email + "'...");

            ScrollContentPresenter scp = UIHelper.FindChild<ScrollContentPresenter>(scrollViewer);

            if (scp == null)
                return;

            Panel uploadListPanel = UIHelper.FindChild<Panel>(scp);

            if (uploadListPanel == null)
                return;

            foreach (object itemContainer in uploadListPanel.Children)
            {
                string itemEmail = (((ContentPresenter)itemContainer).DataContext as TransferUploadInfoObj).SenderSmtpAddress.ToLower();

                ((UIElement)itemContainer).Visibility = Visibility.Visible;

                if (!email.Equals("*"))
                {
                    if (!itemEmail.Equals(email.ToLower()))
                    {
                        ((UIElement)itemContainer).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        log.Trace("Found itemEmail '" + email + "' in datacontext. Set as visible.");
                    }
                }
            }
        }
    }
}
