/*
 * Admin settings panel that binds to the DynamicDataModelSettings singleton, both for itself and
 * for each SettingEntry in spSettingsList. RefreshSettingsInView starts an asynchronous
 * server-settings load for the active account. Its callback keeps a Clone() of the live bind
 * object and then recomputes the group header flags. Each group flag on the model is set true when
 * at least one of its entries is visible. The same pass runs on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.views
{
  public partial class ViewAdminSettings : UserControl
  {
    /// <summary>
    /// Taken from Clone() of the live settings object in each load callback; null until the first
    /// callback runs.
    /// </summary>
    public SettingsBindObj SettingsOrigObject { get; private set; }

    /// <summary>
    /// Serializes the visibility pass, which can be started both by Loaded and by the server-load
    /// callback.
    /// </summary>
    private object _setSettingsGroupHeaderVisibilitiesLock = new Object();
    
    public ViewAdminSettings()
    {
      InitializeComponent();
      DataContext = DynamicDataModelSettings.Instance;
      // Only SettingEntry children get the data context and have SetBindings called; other
      // children are left as they are.
      foreach(var child in spSettingsList.Children)
      {
        if(child is SettingEntry)
        {
          (child as SettingEntry).DataContext = DynamicDataModelSettings.Instance;
          (child as SettingEntry).SetBindings();
        }
      }
    }

    public void RefreshSettingsInView()
    {
      ControllerSettingsStatic.LoadServerSettingsAsync(PersistentDataModelUserSettings.Instance.ActiveUserAccount, LoadServerSettingsCallback);
    }

    public void LoadServerSettingsCallback(bool result)
    {
      // The result argument is not checked, so the snapshot and the visibility pass happen whether
      // the load succeeded or not.
      SettingsOrigObject = (SettingsBindObj) DynamicDataModelSettings.Instance.SettingsBindObj.Clone();
      SetSettingsGroupHeaderVisibilities();
    }

    public void SetSettingsGroupHeaderVisibilities()
    {
      lock (_setSettingsGroupHeaderVisibilitiesLock)
      {
        bool allEntriesVisibilityGrpHidden = true;

        // WPF's IsVisible is false until the element is actually displayed, parents included, so
        // results depend on when this runs. Example: if only recipientLanguagePreset is shown, the
        // language group flag becomes true.
        if (uiLanguagePreset.IsVisible || recipientLanguagePreset.IsVisible)
        {
          DynamicDataModelSettings.Instance.LanguageSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.LanguageSettingsVisibilityGrp = false;


        if (storePasswords.IsVisible)
        {
          DynamicDataModelSettings.Instance.PasswordSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.PasswordSettingsVisibilityGrp = false;


        if (showTermsOfUse.IsVisible)
        {
          DynamicDataModelSettings.Instance.TermsSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.TermsSettingsVisibilityGrp = false;


        if (automaticVerificationTimespan.IsVisible)
        {
          DynamicDataModelSettings.Instance.VerificationSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.VerificationSettingsVisibilityGrp = false;


        if (uploadHistoryGracePeriod.IsVisible)
        {
          DynamicDataModelSettings.Instance.TransferSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.TransferSettingsVisibilityGrp = false;


        // The attachments header stays shown while any one of these six entries is visible.
        if (showPaperclipHint.IsVisible
            || keepOutgoingAttachmentSizeMax.IsVisible || keepIncomingAttachmentSizeMax.IsVisible
            || keepOutgoingAttachmentSizePrompt.IsVisible || keepIncomingAttachmentSizePrompt.IsVisible
            || forceCryptshareAttachmentSizeMin.IsVisible)
        {
          DynamicDataModelSettings.Instance.AttachmentsSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.AttachmentsSettingsVisibilityGrp = false;


        if (logLevel.IsVisible)
        {
          DynamicDataModelSettings.Instance.LogSettingsVisibilityGrp = true;
          allEntriesVisibilityGrpHidden = false;
        }
        else
          DynamicDataModelSettings.Instance.LogSettingsVisibilityGrp = false;
      }
    }

    /// <summary>
    /// Once loaded, IsVisible reflects the real layout, so the flags are computed again here.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      SetSettingsGroupHeaderVisibilities();
    }
  }
}
