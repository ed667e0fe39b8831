/*
 * Local embedded interop definition of Outlook's MAPIFolder interface, matched by GUID and made
 * type-equivalent by TypeIdentifier. Each member is dispatched by its DispId through the runtime's
 * COM bridge, with strings marshaled as BSTRs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [Guid("00063006-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface MAPIFolder 
    {
      /// <summary>
      /// EntryID and StoreID are read-only strings; Name is the only settable property here.
      /// </summary>
      [DispId(0xf01e)]
      string EntryID
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0xf01e)]
        get;
      }
      /// <summary>
      /// Folders, Items and Store return interface wrappers for the folder's subfolders, its
      /// contents and its owning store.
      /// </summary>
      [DispId(0x2103)]
      Folders Folders
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x2103)]
        get;
      }
      [DispId(0x3100)]
      Items Items
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x3100)]
        get;
      }
      [DispId(0x3001)]
      string Name
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3001)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3001)]
        set;
      }
      [DispId(0x3108)]
      string StoreID
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3108)]
        get;
      }
      /// <summary>
      /// Display takes no arguments and returns nothing; a failing HRESULT surfaces as an
      /// exception.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      [DispId(0x3104)]
      void Display();
      [DispId(0xfad9)]
      Store Store
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0xfad9)]
        get;
      }
    }
}
