/*
 * Represents one file attached to a transfer for display in the transfer dialog. The path
 * constructor reads name and size from disk through FileInfo, so the file must exist then or
 * reading its length throws. FileSizeString formats the byte count with a unit through
 * FileDetailsHelper. IsActive drives Opacity, 1.0 when active and 0.5 when not, and each change
 * raises notifications for both.
 */
using System.IO;
using com.milato.cs4outlook.custom;

namespace com.milato.cs4outlook.models.transferdialog.dataobjects
{
    public class AttachmentObj : ModelBase
    {
        private bool _isActive = false;
        private bool _isSelected = false;
        private double _opacity;

        public string FileName { get; set; }
        public double FileSize { get; set; }
        public string FilePath { get; set; }
        public string FileSizeString => FileDetailsHelper.GetFileSizeAsStringWithUnit(FileSize);

        public AttachmentObj()
        {
        }

        public AttachmentObj(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            FilePath = filePath;
            FileSize = fileInfo.Length;
            FileName = fileInfo.Name;

            // Going through the setter sets Opacity to 1.0; the parameterless constructor skips
            // this, leaving Opacity at 0 until IsActive is assigned.
            IsActive = true;
            IsSelected = false;
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (value) 
                    Opacity = 1.0d;
                else
                    Opacity = 0.5d;
                    
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public double Opacity
        {
            get => _opacity;
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }
    }
}
