/*
 * A button in this control opens a modal quick-recovery window owned by the enclosing transfer
 * dialog, built from that dialog's account settings and recovery information. When the window
 * closes, the result is written into the dialog's policy rule and the attachment manager's
 * recovery flag, and password options in the enclosing transfer settings view are refreshed. Any
 * exception goes to the central exception handler.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.transferdialog;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.views.transferdialog
{
  /// <summary>
  /// Interaktionslogik für ViewQuickRecoveryStart.xaml
  /// </summary>
  public partial class ViewQuickRecoveryStart : UserControl
  {
    public ViewQuickRecoveryStart()
    {
      InitializeComponent();
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      try
      {
        WindowTransferDialog parentWindow = UIHelper.FindVisualParent<WindowTransferDialog>(this);

        WindowQuickRecovery windowQuickRecovery = new
          WindowQuickRecovery(parentWindow.CryptTransSeqObj.AccSettingsObj,
          parentWindow.CryptTransSeqObj.RecoveryInformation, true)
        {
          Owner = parentWindow
        };

        // The lifted negation keeps null as null, so a dialog result of false yields true here,
        // and true yields false.
        bool? windowResult = !windowQuickRecovery.ShowDialog();

        ViewTransferSettings viewTransferSettings = UIHelper.FindVisualParent<ViewTransferSettings>(this);
        DynamicDataModelTransferDialog dynamicDataModelTransferDialog = parentWindow.DynamicDataModelTransferDialog;
        // A null result or a reset reported by the window's view model turns off both recovery and
        // quick verification and pushes that state to the user's quick connection.
        if (windowResult != null && (((WindowQuickRecoveryViewModel)windowQuickRecovery.DataContext).QuickWasReset) == false)
        {
          dynamicDataModelTransferDialog.PolicyRuleDto.RecoveryRequired = windowResult.Value;
          parentWindow.CryptTransSeqObj.WpfSubpaneHost.DynamicModelAttachmentManager.RecoveryRequired = windowResult.Value;
        }
        else
        {
          dynamicDataModelTransferDialog.PolicyRuleDto.RecoveryRequired = false;
          dynamicDataModelTransferDialog.PolicyRuleDto.IsVerificationQuickEnabled = false;
          parentWindow.CryptTransSeqObj.SetUserQuickConnectionState(
            dynamicDataModelTransferDialog.PolicyRuleDto);
          parentWindow.CryptTransSeqObj.WpfSubpaneHost.DynamicModelAttachmentManager.RecoveryRequired =
            false;
        }

        // Runs after either branch, so visibility follows the flags just set.
        ControllerViewTransferSettingsStatic.ProcessPasswordOptionVisibility(
          parentWindow.DynamicDataModelTransferDialog,
          viewTransferSettings);
      }
      catch (Exception exception)
      {
        ControllerExceptionsStatic.ProcessException(exception, null);
      }
    }
  }
}
