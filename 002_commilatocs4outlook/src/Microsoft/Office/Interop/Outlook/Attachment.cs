/*
 * Local embedded interop definition of Outlook's Attachment interface, matched by its GUID and
 * made type-equivalent by TypeIdentifier. Each member is dispatched by its DispId through the
 * runtime's COM bridge, with strings marshaled as BSTRs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [Guid("00063007-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface Attachment 
    {
      /// <summary>
      /// DisplayName can be set, while FileName, Type, PropertyAccessor and Size are read-only
      /// here.
      /// </summary>
      [DispId(0x3001)]
      string DisplayName
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3001)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3001)]
        set;
      }
      [DispId(0x3704)]
      string FileName
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3704)]
        get;
      }
      [DispId(0x3705)]
      OlAttachmentType Type
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3705)]
        get;
      }
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      [DispId(0x69)]
      void Delete();
      /// <summary>
      /// Path goes in only, as a BSTR; the method is not PreserveSig, so a failing HRESULT, such as
      /// an unwritable path, comes back as an exception.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      [DispId(0x68)]
      void SaveAsFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
      [DispId(0xfafd)]
      PropertyAccessor PropertyAccessor
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0xfafd)]
        get;
      }
      /// <summary>
      /// Size is exposed as a 32-bit int by this COM property.
      /// </summary>
      [DispId(0xFBE9)]
      int Size
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0xFBE9)]
        get;
      }
    }
}
