using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// The coclass interface carries the IID of its default interface, _Workbook.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("000208DA-0000-0000-C000-000000000046")]
	public interface Workbook : _Workbook
	{
	}
}
