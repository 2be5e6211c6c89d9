/*
 * A COM interop view of Excel's sheet collection, bound through IDispatch, so each call is sent by
 * its DispId at run time. Only the members declared here can be called on the typed interface, and
 * sheets come back as dynamic objects.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[TypeIdentifier]
	[Guid("000208D7-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Sheets : IEnumerable
	{
		/// <summary>
		/// All four arguments are optional VARIANTs. LCIDConversion(4) makes the runtime insert the
		/// locale ID as a fifth argument, after Type.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[LCIDConversion(4)]
		[DispId(181)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		dynamic Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Before, [In][Optional][MarshalAs(UnmanagedType.Struct)] object After, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Count, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type);

		[DispId(118)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(118)]
			get;
		}

		/// <summary>
		/// Index is marshalled as a VARIANT, so a position or a name both pass.
		/// The sheet comes back dynamic, as from an embedded interop type.
		/// </summary>
		[DispId(170)]
		dynamic this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			[DispId(170)]
			get;
		}

		/// <summary>
		/// The same lookup as the indexer, reached through DispId 0, the default member, but its
		/// result is typed object instead of dynamic.
		/// </summary>
		[DispId(0)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object get__Default([In][MarshalAs(UnmanagedType.Struct)] object Index);
	}
}
