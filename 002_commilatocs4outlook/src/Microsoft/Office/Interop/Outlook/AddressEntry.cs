/*
 * Local COM interop definition of Outlook's AddressEntry interface. ComImport with the Guid lets
 * the runtime wrap Outlook's address entry object. TypeIdentifier makes the type equivalent to any
 * other interop definition with the same GUID, so instances can pass between assemblies that embed
 * it. Every accessor is implemented by the runtime's COM bridge and is dispatched by the DispId it
 * carries; strings cross as BSTRs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [Guid("0006304B-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface AddressEntry 
    {
      /// <summary>
      /// Address, Name and Type are read-write; the other properties here expose only getters.
      /// </summary>
      [DispId(0x3003)]
      string Address
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3003)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3003)]
        set;
      }
      /// <summary>
      /// Members comes back as an AddressEntries COM wrapper, marshaled as an interface pointer.
      /// </summary>
      [DispId(0x304)]
      AddressEntries Members
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x304)]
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
      [DispId(0x3002)]
      string Type
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x3002)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0x3002)]
        set;
      }
      /// <summary>
      /// Because the method is not PreserveSig, a failing HRESULT from this call surfaces as an
      /// exception rather than a return code.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      [return: MarshalAs(UnmanagedType.Interface)]
      [DispId(0xfaf1)]
      ExchangeUser GetExchangeUser();
      [DispId(0xfaf2)]
      OlAddressEntryUserType AddressEntryUserType
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0xfaf2)]
        get;
      }
      [DispId(0xfafd)]
      PropertyAccessor PropertyAccessor
      {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0xfafd)]
        get;
      }
    }
}
