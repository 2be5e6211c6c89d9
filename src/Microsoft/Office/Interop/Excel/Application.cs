using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// The coclass interface carries the IID of its default interface, _Application; CoClass lets
	/// `new Application()` start Excel through ApplicationClass.
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("000208D5-0000-0000-C000-000000000046")]
	[CoClass(typeof(ApplicationClass))]
	public interface Application : _Application
	{
	}

	/// <summary>
	/// Excel's class ID: creating this class asks COM for a new Excel instance.
	/// </summary>
	[ComImport]
	[Guid("00024500-0000-0000-C000-000000000046")]
	public class ApplicationClass
	{
	}
}
