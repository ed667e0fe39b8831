/*
 * Handler shape for Outlook's Forward item event; Cancel is passed by reference, so a value the
 * handler assigns returns to the COM caller.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemEvents_10_ForwardEventHandler")]
    public delegate void ItemEvents_10_ForwardEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object Forward, [In, Out] ref bool Cancel);
}
