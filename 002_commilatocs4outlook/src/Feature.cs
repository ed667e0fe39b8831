/*
 * Named options the add-in can tell apart: Quick and TransferRevocation.
 */
namespace com.milato.cs4outlook
{
    public enum Feature
    {
        Quick,
        TransferRevocation,
    }
}
