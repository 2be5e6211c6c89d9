using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Type equivalence matches this interface to Excel's Range by its GUID, and each member is
	/// called through its DispId, so those numbers must stay as they are.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("00020846-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Range : IEnumerable
	{
		[DispId(238)]
		Range Cells
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(238)]
			get;
		}

		[DispId(240)]
		int Column
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(240)]
			get;
		}

		[DispId(118)]
		int Count
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(118)]
			get;
		}

		/// <summary>
		/// Default member: row and column are optional VARIANTs, so numbers and other values both
		/// pass.
		/// The cell comes back dynamic, as from an embedded interop type, so callers reach members
		/// not declared here, such as Value2 or NumberFormat.
		/// </summary>
		[IndexerName("_Default")]
		[DispId(0)]
		dynamic this[[In][Optional][MarshalAs(UnmanagedType.Struct)] object RowIndex, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Struct)]
			[DispId(0)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0)]
			[param: In][param: Optional][param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		/// <summary>
		/// DispId -4 is the COM enumeration member; the marshaler wraps the returned variant
		/// enumerator as an IEnumerator.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DispId(-4)]
		new IEnumerator GetEnumerator();

		[DispId(257)]
		int Row
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(257)]
			get;
		}

		[DispId(258)]
		Range Rows
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(258)]
			get;
		}

		/// <summary>
		/// A range of more than one cell gives its values as a two-dimensional array whose
		/// indexes start at 1.
		/// </summary>
		[DispId(1388)]
		object Value2
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Struct)]
			[DispId(1388)]
			get;
		}
	}
}
