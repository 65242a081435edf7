/*
 * Names the value type of a custom property, as returned by GetCustomPropertyType. The explicit
 * numbers skip 1 and 8, so they are not contiguous.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public enum PropertyType
	{
		String                  = 0,
		UInt16                  = 2,
		UInt32                  = 3,
		UInt64                  = 4,
		Int16                   = 5,
		Int32                   = 6,
		Int64                   = 7,
		Binary                  = 9
	}
}
