/*
 * Holds an upload's error state plus the list of files removed and the reason for each. The State
 * setter raises change notifications for four derived flags, and each flag compares State to one
 * enum value. As a result, bound views update when only State is assigned.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.milato.cs4outlook.models
{
    public class TransferUploadErrorStatus : ModelBase
    {
        private UploadErrorState _state = UploadErrorState.OK;
        /// <summary>
        /// Starts empty so AddRemovedFile can append without a null check; the public setter can
        /// still replace the list.
        /// </summary>
        public List<TransferUploadRemovedFile> ErroredFiles { get; set; } = new List<TransferUploadRemovedFile>();

        /// <summary>
        /// We need an empty default constructor for the XML serialization
        /// </summary>
        public TransferUploadErrorStatus() { }

        /// <summary>
        /// Goes through the State setter, so notifications are raised even during construction.
        /// </summary>
        public TransferUploadErrorStatus(UploadErrorState state)
        {
            State = state;
        }

        public UploadErrorState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                // Only the derived flag names are raised here, not State itself.
                OnPropertyChanged("PendingUserInput");
                OnPropertyChanged("Resumed");
                OnPropertyChanged("Cancelled");
                OnPropertyChanged("AllFilesRemoved");
            }
        }

        /// <summary>
        /// Excluded from XML because it is derived from State, which is serialized.
        /// </summary>
        [XmlIgnore]
        public bool PendingUserInput
        {
            get
            {
                return State == UploadErrorState.PendingUserInput;
            }
        }

        [XmlIgnore]
        public bool Resumed
        {
            get
            {
                return State == UploadErrorState.Resumed;
            }
        }

        [XmlIgnore]
        public bool Cancelled
        {
            get
            {
                return State == UploadErrorState.Cancelled;
            }
        }

        [XmlIgnore]
        public bool AllFilesRemoved
        {
            get
            {
                return State == UploadErrorState.AllFilesRemoved;
            }
        }

        /// <summary>
        /// Appends without checking for an existing entry, so the same file name can appear more
        /// than once.
        /// </summary>
        public void AddRemovedFile(string fileName, RemovalReason reason, string details = null)
        {
            ErroredFiles.Add(new TransferUploadRemovedFile(fileName, reason, details));
        }
    }

    public class TransferUploadRemovedFile
    {
        /// <summary>
        /// We need an empty default constructor for the XML serialization
        /// </summary>
        private TransferUploadRemovedFile() { }

        public TransferUploadRemovedFile(string fileName, RemovalReason reason, string details)
        {
            FileName = fileName;
            Reason = reason;
            Details = details;
        }

        public string FileName { get; set; }
        public RemovalReason Reason { get; set; }
        public string Details { get; set; }
    }
}
