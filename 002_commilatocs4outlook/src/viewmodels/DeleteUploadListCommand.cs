using com.milato.cs4outlook.controllers.main;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Clears the upload history (and the notifications held back with it) and saves it.
    /// </summary>
    public class DeleteUploadListCommand : ActionCommand
    {
        public DeleteUploadListCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter =>
            {
                viewModel.ClearResourceListUpload();
                ControllerSystemIOStatic.SaveTransferHistory();
            })
        {
        }
    }
}
