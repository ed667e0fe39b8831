namespace com.milato.cs4outlook.models
{
    /// <summary>
    /// Bindable state for one file in an upload. Only FileName, FileID, FileSize and
    /// CurrentProgress go into XML; the live counters are marked XmlIgnore.
    /// </summary>
    public class TransferUploadFileInfoObj : ModelBase
    {
        private double _currentProgress;
        private string _currentProgressString;
        private double _bytesUploaded;
        private double _bytesUploadedTotal;
        private double _kbPerSecond;

        /// <summary>
        /// The file name.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// The file ID.
        /// </summary>
        public string FileID { get; set; }
        /// <summary>
        /// The size of the file in bytes.
        /// </summary>
        public double FileSize { get; set; }

        // Needed we want to serialize the object.
        public TransferUploadFileInfoObj() { }

        /// <summary>
        /// The argument order is name, ID, size. Progress fields keep their defaults: 0 for the
        /// numbers and null for the string.
        /// </summary>
        public TransferUploadFileInfoObj(string fileName, string fileID, double fileSize)
        {
            FileName = fileName;
            FileSize = fileSize;
            FileID = fileID;
        }
        
        /// <summary>
        /// The progress as a percentage.
        /// Value 43.563 is displayed as 43.563 % in the GUI.
        /// </summary>
        public double CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            set
            {
                _currentProgress = value;
                // Writes the backing field directly, so the CurrentProgressString setter is
                // bypassed; the change notification for CurrentProgressString is raised below.
                // value.ToString() uses the current culture, so 43.5 may come out as "43,5 %".
                _currentProgressString = value.ToString() + " %";
                OnPropertyChanged("CurrentProgress");
                OnPropertyChanged("CurrentProgressString");
            }
        }
        /// <summary>
        /// A string representation of the progress.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string CurrentProgressString
        {
            get
            {
                return _currentProgressString;
            }
            set
            {
                // Setting this directly lets the text differ from CurrentProgress until
                // CurrentProgress is set again.
                _currentProgressString = value;
                OnPropertyChanged("CurrentProgressString");
            }
        }
        /// <summary>
        /// The number of bytes uploaded.
        /// Using a double to avoid type casting when setting the value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public double BytesUploaded
        {
            get
            {
                return _bytesUploaded;
            }
            set
            {
                // No range check is made here, so callers must keep this within FileSize.
                _bytesUploaded = value;
                OnPropertyChanged("BytesUploaded");
            }
        }
        /// <summary>
        /// The total number of bytes uploaded.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public double BytesUploadedTotal
        {
            get
            {
                return _bytesUploadedTotal;
            }
            set
            {
                _bytesUploadedTotal = value;
                OnPropertyChanged("BytesUploadedTotal");
            }
        }
        /// <summary>
        /// The upload speed in kB per second.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public double KbPerSecond
        {
            get
            {
                return _kbPerSecond;
            }
            set
            {
                _kbPerSecond = value;
                OnPropertyChanged("KbPerSecond");
            }
        }
  }
}
