/*
 * Decides whether a transfer's classification applies. The global classification feature must be
 * active and the transfer must carry a classification with a ColorId above zero, so ColorId 0
 * counts as unclassified.
 */
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;

namespace com.milato.cs4outlook.custom.helpers
{
    internal static class TransferSettingsObjectExtension
    {
        internal static bool IsClassificationEnabled(this TransferSettingsObj transferSettingsObj)
        {
            return PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive &&
                transferSettingsObj.TransferClassification != null && transferSettingsObj.TransferClassification.ColorId > 0;
        }
    }
}
