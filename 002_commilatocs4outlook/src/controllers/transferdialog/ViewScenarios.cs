/*
 * Transfer dialog layouts, from recipients and attachments down to transfer only.
 */
namespace com.milato.cs4outlook.controllers.transferdialog
{
    public enum ViewScenarios
    {
        RecipientsAndAttachments,
        DeclinedRecipientsOnly,
        AttachmentsOnly,
        TransferOnly
    }
}
