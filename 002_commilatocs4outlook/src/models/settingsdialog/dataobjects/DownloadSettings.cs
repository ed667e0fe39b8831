/*
 * Groups what happens after a download into three option sets (files only, EML only, and EML with
 * files), plus a switch to skip import options and a target folder. Each flag defaults to false,
 * and each nested set is created along with its parent, so a new DownloadSettings never holds a
 * null option set; FolderLocation starts null.
 */
namespace com.milato.cs4outlook.models.settingsdialog.dataobjects
{
    public class FileDownloadSettings
    {
        public bool ImportDataAfterDownload { get; set; } = false;
        public bool SaveDataAfterDownload { get; set; } = false;
        public bool DeleteNotificationMailAfterDownload { get; set; } = false;
        public bool SkipFolderSelection { get; set; } = false;
    }
    public class EmlDownloadSettings
    {
        public bool ImportEmlAfterDownload { get; set; } = false;
        public bool SaveEmlAfterDownload { get; set; } = false;
        public bool DeleteNotificationMailAfterDownload { get; set; } = false;
        public bool SkipFolderSelection { get; set; } = false;
    }
    public class EmlAndFileDownloadSettings
    {
        public bool ImportEmlAfterDownload { get; set; } = false;
        /// <summary>
        /// Unlike the EML-only set, this one has no save-EML flag; it saves data and can import the
        /// data into the EML instead.
        /// </summary>
        public bool ImportDataToEmlAfterDownload { get; set; } = false;
        public bool SaveDataAfterDownload { get; set; } = false;
        public bool DeleteNotificationMailAfterDownload { get; set; } = false;
        public bool SkipFolderSelection { get; set; } = false;
    }
    public class DownloadSettings
    {
        public bool SkipImportOptions { get; set; } = false;
        public FileDownloadSettings FileDownloadSettings { get; set; } = new FileDownloadSettings();
        public EmlDownloadSettings EmlDownloadSettings { get; set; } = new EmlDownloadSettings();
        public EmlAndFileDownloadSettings EmlAndFileDownloadSettings { get; set; } = new EmlAndFileDownloadSettings();
        public string FolderLocation { get; set; }
    }
}
