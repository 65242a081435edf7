using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
	/// <summary>
	/// Specifies how a parameter of a prepared query is mapped to an argument from C DataFormat.
	/// </summary>
	[ComVisible(false)]
	public enum ParameterDirection
	{
		/// <summary>
		/// An input parameter of a prepared query.
		/// </summary>
		Input			= 1,
		/// <summary>
		/// An input/output parameter of a prepared query.
		/// </summary>
		InputOutput		= 2,
		/// <summary>
		/// An output parameter of a prepared query.
		/// </summary>
		Output			= 4,
		/// <summary>
		/// A return value parameter of a prepared query.
		/// </summary>
		ReturnValue		= 5,
	};
}
