/*
 * Local embedded interop definition of Outlook's Attachments collection; deriving from IEnumerable
 * lets foreach walk it through the COM enumerator.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface Attachments : IEnumerable
    {
      [DispId(0x50)]
      int Count
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x50)]
        get;
      }
      /// <summary>
      /// DispId 0 marks the default member; Index is passed as a VARIANT, so any value that
      /// marshals to one, such as an int, can be supplied.
      /// </summary>
      [DispId(0)]
      Attachment this[[In, MarshalAs(UnmanagedType.Struct)] object Index]
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        get;
      }
      /// <summary>
      /// Type, Position and DisplayName are optional VARIANTs; C# callers may omit them, and the
      /// compiler then passes Type.Missing.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      [return: MarshalAs(UnmanagedType.Interface)]
      [DispId(0x65)]
      Attachment Add([In, MarshalAs(UnmanagedType.Struct)] object Source, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Type, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Position, [Optional, In, MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }
}
