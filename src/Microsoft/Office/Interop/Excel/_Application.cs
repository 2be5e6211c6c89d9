/*
 * Gives ExcelBestand.Openen its handle on a new Excel instance: it hides the window and turns off
 * alerts before opening the file through Workbooks.
 */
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
	[Guid("000208D5-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _Application
	{
		/// <summary>
		/// Openen sets this to false, so that opening a file raises no Excel prompts.
		/// </summary>
		[DispId(343)]
		bool DisplayAlerts
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(343)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(343)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(302)]
		void Quit();

		/// <summary>
		/// False keeps the Excel instance that Openen starts without a window.
		/// </summary>
		[DispId(558)]
		bool Visible
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(558)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(558)]
			set;
		}

		/// <summary>
		/// Openen calls Open on this collection with the stored path.
		/// </summary>
		[DispId(572)]
		Workbooks Workbooks
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(572)]
			get;
		}
	}
}
