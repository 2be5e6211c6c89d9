using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// The coclass interface carries the IID of its default interface, _Worksheet.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("000208D8-0000-0000-C000-000000000046")]
	public interface Worksheet : _Worksheet
	{
	}
}
