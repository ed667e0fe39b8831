/*
 * Why an item was removed: preprocessing, archival or other.
 */
namespace com.milato.cs4outlook.models
{
    public enum RemovalReason
    {
        Preprocessing,
        Archival,
        Other
    }
}
