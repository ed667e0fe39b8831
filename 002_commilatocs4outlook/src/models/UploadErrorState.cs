namespace com.milato.cs4outlook.models
{
    /// <summary>
    /// Upload states, from OK to paused, resumed, cancelled or emptied.
    /// </summary>
    public enum UploadErrorState
    {
        OK,
        PendingUserInput,
        Resumed,
        Cancelled,
        AllFilesRemoved
    }
}
