using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Like Range, called through IDispatch by DispId, so only the members the program uses are
	/// declared.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("000208D8-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _Worksheet
	{
		[DispId(238)]
		Range Cells
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(238)]
			get;
		}

		[DispId(412)]
		Range UsedRange
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(412)]
			get;
		}
	}
}
