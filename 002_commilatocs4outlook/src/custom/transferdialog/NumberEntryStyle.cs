/*
 * Phone number entry: first number input or an additional one.
 */
namespace com.milato.cs4outlook.custom.transferdialog
{
    public enum NumberEntryStyle
    {
        FirstNumberInput,
        AdditionalNumberInput
    }
}
