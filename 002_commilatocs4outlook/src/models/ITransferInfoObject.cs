/*
 * Transfer data that raises PropertyChanged, so bound views follow its tracking id, filter
 * address, password mode and indicator visibilities.
 */
using System.ComponentModel;
using System.Windows;

namespace com.milato.cs4outlook.models
{
    public interface ITransferInfoObject: INotifyPropertyChanged
    {
        string TrackingId { get; set; }

        string FilterAddress { get; }

        /// <summary>
        /// Nullable, so a value of null is allowed alongside true and false.
        /// </summary>
        bool? PasswordBased
        {
            get;
            set;
        }
        
        Visibility IsQuickTransferIndicatorVisibility { get; }
        
        Visibility IsOneTimePasswordTransferIndicatorVisibility { get; }
        Visibility IsNoPasswordTransferIndicatorVisibility { get; }
        
        Visibility LegacyIndicatorVisibility { get; }
    }
}
