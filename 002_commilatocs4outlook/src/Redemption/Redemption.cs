/*
 * Declares COM interop types for a MAPI session library: IRDOSession is a session object with
 * logon, stores, folders, messages, address entries and accounts, while IRDORecipients and
 * IRDOUserProperties are enumerable collections with an Add member each. Every interface is marked
 * ComImport with a GUID and TypeIdentifier, and every enum carries a TypeIdentifier scope and
 * name, so the runtime matches each declaration to the library's type of the same identity. Member
 * signatures, marshaling attributes and enum numbers therefore have to stay exactly as the COM
 * side defines them.
 */
namespace Redemption
{
	/// <summary>
	/// Collection of recipients; because it extends IEnumerable, a foreach over it goes through the
	/// GetEnumerator declared below.
	/// </summary>
	[System.Runtime.InteropServices.Guid("F17B2E04-2E64-4A50-86A3-BEC908D58097")]
	[System.Runtime.InteropServices.TypeIdentifier()]
	[System.Reflection.DefaultMember("_Item")]
	[System.Runtime.InteropServices.ComImport()]
	public interface IRDORecipients : System.Collections.IEnumerable
	{
		/// <summary>
		/// Adds a recipient from Source and returns the new entry as an interface pointer. Source
		/// goes across as a VARIANT, so any value the COM side accepts can be passed.
		/// </summary>
		[System.Runtime.InteropServices.DispId(101)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDORecipient Add([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Source);
		/// <summary>
		/// Returns the first recipient of the collection as a COM interface pointer.
		/// </summary>
		[System.Runtime.InteropServices.DispId(1610743821)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDORecipient GetFirst();
		/// <summary>
		/// Dispatch id -4 is the standard COM id for a collection's enumerator. The custom
		/// marshaler wraps the IEnumVARIANT returned by the COM object as a .NET IEnumerator. The
		/// new modifier hides the inherited IEnumerable.GetEnumerator, so a foreach on an
		/// IRDORecipients reference calls this member.
		/// </summary>
		[System.Runtime.InteropServices.DispId(-4)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2." +
			"0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new System.Collections.IEnumerator GetEnumerator();
		/// <summary>
		/// Resolves the recipients and reports the outcome as a bool. Both arguments are optional
		/// VARIANTs, so C# callers may omit them and a missing value is sent in their place.
		/// </summary>
		[System.Runtime.InteropServices.DispId(5)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		bool ResolveAll([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ShowDialog, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ParentWndHandle);
		[System.Runtime.InteropServices.DispId(6)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Clear();
	}
	/// <summary>
	/// Session interface. InternalCall tells the runtime that these members have no managed body,
	/// so every call is forwarded to the COM object.
	/// </summary>
	[System.Runtime.InteropServices.Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
	[System.Runtime.InteropServices.TypeIdentifier()]
	[System.Runtime.InteropServices.ComImport()]
	public interface IRDOSession
	{
		/// <summary>
		/// Gets or sets the underlying session object, marshaled as IUnknown in both directions.
		/// Any COM pointer can therefore be assigned without first casting it to a specific
		/// interface.
		/// </summary>
		[System.Runtime.InteropServices.DispId(3)]
		object MAPIOBJECT { [System.Runtime.InteropServices.DispId(3)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[param: System.Runtime.InteropServices.In()]
		[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
		set; [System.Runtime.InteropServices.DispId(3)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
		get; }
		/// <summary>
		/// Logs the session on. All six arguments are optional VARIANTs, so a caller can pass only
		/// the ones it needs, for example a profile name alone, and the rest go across as missing
		/// values.
		/// </summary>
		[System.Runtime.InteropServices.DispId(4)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Logon([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ProfileName, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Password, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ShowDialog, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object NewSession, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object ParentWindowHandle, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object NoMail);
		/// <summary>
		/// Store collection of the session, returned as an interface pointer.
		/// </summary>
		[System.Runtime.InteropServices.DispId(6)]
		RDOStores Stores { [System.Runtime.InteropServices.DispId(6)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		get; }
		/// <summary>
		/// Returns the folder for a rdoDefaultFolders value. For example, olFolderInbox crosses as
		/// the integer 6, so the enum numbers must match the COM definition exactly.
		/// </summary>
		[System.Runtime.InteropServices.DispId(7)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDOFolder GetDefaultFolder([System.Runtime.InteropServices.In()] rdoDefaultFolders FolderType);
		[System.Runtime.InteropServices.DispId(8)]
		RDOAddressBook AddressBook { [System.Runtime.InteropServices.DispId(8)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		get; }
		/// <summary>
		/// Opens a message by its entry id string, which is marshaled as a BSTR. The store entry id
		/// and the flags are optional VARIANTs.
		/// </summary>
		[System.Runtime.InteropServices.DispId(9)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDOMail GetMessageFromID([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EntryIDMessage, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object EntryIDStore, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Flags);
		/// <summary>
		/// Opens a store by its BSTR entry id; the flags argument is optional.
		/// </summary>
		[System.Runtime.InteropServices.DispId(11)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDOStore GetStoreFromID([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EntryIDStore, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Flags);
		/// <summary>
		/// Opens an address entry by its BSTR entry id; the flags argument is optional.
		/// </summary>
		[System.Runtime.InteropServices.DispId(12)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDOAddressEntry GetAddressEntryFromID([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EntryID, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Flags);
		/// <summary>
		/// Address entry of the user logged on to this session.
		/// </summary>
		[System.Runtime.InteropServices.DispId(13)]
		RDOAddressEntry CurrentUser { [System.Runtime.InteropServices.DispId(13)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		get; }
		/// <summary>
		/// Ends the session; takes no arguments.
		/// </summary>
		[System.Runtime.InteropServices.DispId(18)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Logoff();
		/// <summary>
		/// Account collection of the session, returned as an interface pointer.
		/// </summary>
		[System.Runtime.InteropServices.DispId(19)]
		RDOAccounts Accounts { [System.Runtime.InteropServices.DispId(19)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		get; }
		/// <summary>
		/// Takes an object through IDispatch and returns its counterpart through IDispatch as well.
		/// The result is typed object, so the caller must cast it. Unwrap is an optional VARIANT.
		/// </summary>
		[System.Runtime.InteropServices.DispId(1610743862)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		object GetRDOObjectFromOutlookObject([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object OutlookObject, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Unwrap);
	}
	/// <summary>
	/// Enumerable collection of user properties.
	/// </summary>
	[System.Runtime.InteropServices.Guid("FBBFC775-7140-411D-903A-EEFBBDA3EE0F")]
	[System.Runtime.InteropServices.TypeIdentifier()]
	[System.Reflection.DefaultMember("_Item")]
	[System.Runtime.InteropServices.ComImport()]
	public interface IRDOUserProperties : System.Collections.IEnumerable
	{
		/// <summary>
		/// Adds a property with the given BSTR name and rdoUserPropertyType and returns it.
		/// AddToFolderFields and DisplayFormat are optional VARIANTs that may be left out.
		/// </summary>
		[System.Runtime.InteropServices.DispId(1610743809)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		RDOUserProperty Add([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In()] rdoUserPropertyType Type, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object AddToFolderFields, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.Optional()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayFormat);
	}
	/// <summary>
	/// Store kinds numbered 0 to 9. TypeIdentifier with a scope and a name makes this enum
	/// equivalent to the library's enum of that name, so values must not be renumbered or
	/// reordered.
	/// </summary>
	[System.Runtime.InteropServices.Guid("AA3C3922-10BE-4DF1-B005-AA57468B63BB")]
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.TxStoreKind")]
	public enum TxStoreKind
	{
		skUnknown = 0,
		skPstAnsi = 1,
		skPstUnicode = 2,
		skPrimaryExchangeMailbox = 3,
		skDelegateExchangeMailbox = 4,
		skPublicFolders = 5,
		skBCM = 6,
		skIMAP4 = 7,
		skHotmail = 8,
		skEAS = 9,
	}
	/// <summary>
	/// Account types numbered 0 to 8, bound to the library enum in the same way as TxStoreKind.
	/// </summary>
	[System.Runtime.InteropServices.Guid("F8117341-8067-49BF-A2A9-E2DC371477E1")]
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoAccountType")]
	public enum rdoAccountType
	{
		atPOP3 = 0,
		atIMAP = 1,
		atHTTP = 2,
		atExchange = 3,
		atMAPI = 4,
		atLDAP = 5,
		atOther = 6,
		atPST = 7,
		atEAS = 8,
	}
	/// <summary>
	/// Folder ids passed to IRDOSession.GetDefaultFolder. The numbers are not contiguous: they run
	/// from 3 to 30 with gaps, plus 9029, 9031 and 9032. olPublicFoldersFavorites sits out of
	/// numeric order, so every value is written out explicitly and must keep its number.
	/// </summary>
	[System.Runtime.InteropServices.Guid("0710311C-A3F3-4CF1-9407-87439D38C544")]
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoDefaultFolders")]
	public enum rdoDefaultFolders
	{
		olFolderDeletedItems = 3,
		olFolderOutbox = 4,
		olFolderSentMail = 5,
		olFolderInbox = 6,
		olFolderCalendar = 9,
		olFolderContacts = 10,
		olFolderJournal = 11,
		olFolderNotes = 12,
		olFolderTasks = 13,
		olFolderDrafts = 16,
		olPublicFoldersAllPublicFolders = 18,
		olFolderConflicts = 19,
		olFolderSyncIssues = 20,
		olFolderLocalFailures = 21,
		olFolderServerFailures = 22,
		olFolderJunk = 23,
		olFolderRssSubscriptions = 25,
		olFolderToDo = 28,
		olFolderManagedEmail = 29,
		olPublicFoldersFavorites = 9029,
		olFolderSuggestedContacts = 30,
		olFolderArchive = 9031,
		olFolderAllItemsSearch = 9032,
	}
	/// <summary>
	/// Save formats. olMHTML is 10 while _olMHTML is 1027, so the two names are different values.
	/// The other entries run 0 to 9 and 1024 to 1036, and declaration order is not numeric order.
	/// </summary>
	[System.Runtime.InteropServices.Guid("CA23DA0B-87D1-4FEC-AA2D-A3B634E515E9")]
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoSaveAsType")]
	public enum rdoSaveAsType
	{
		olTXT = 0,
		olRTF = 1,
		olTemplate = 2,
		olMSG = 3,
		olDoc = 4,
		olHTML = 5,
		olVCard = 6,
		olVCal = 7,
		olICal = 8,
		olMSGUnicode = 9,
		olRFC822 = 1024,
		olTNEF = 1025,
		olRTFNoHeaders = 1026,
		olMHTML = 10,
		_olMHTML = 1027,
		olMHTMLNoHeaders = 1028,
		olVToDo = 1029,
		olRFC822_Outlook = 1030,
		olRFC822_Redemption = 1031,
		olMHTMLWithAddresses = 1032,
		olHTMLEmbeddedImages = 1033,
		olFTS = 1034,
		olMsgWithSummary = 1035,
		olRFC822_Tnef = 1036,
	}
	/// <summary>
	/// User property types, used as the Type argument of IRDOUserProperties.Add. The numbering has
	/// gaps: 2, 4, 8 to 10, 13 and 15 to 17 are absent, so no value can be derived from its
	/// position.
	/// </summary>
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoUserPropertyType")]
	public enum rdoUserPropertyType
	{
		olOutlookInternal = 0,
		olText = 1,
		olNumber = 3,
		olDateTime = 5,
		olYesNo = 6,
		olDuration = 7,
		olKeywords = 11,
		olPercent = 12,
		olCurrency = 14,
		olFormula = 18,
		olCombination = 19,
		olInteger = 20,
	}
	/// <summary>
	/// Delete modes numbered 0 to 2, bound to the library enum by scope and name.
	/// </summary>
	[System.Runtime.InteropServices.Guid("6256FFC9-99C6-44CB-86CE-FD6DC182C222")]
	[System.Runtime.InteropServices.TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.redDeleteFlags")]
	public enum redDeleteFlags
	{
		dfSoftDelete = 0,
		dfMoveToDeletedItems = 1,
		dfHardDelete = 2,
	}
}
