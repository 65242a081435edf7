/*
 * Declares one check, ValidateLicense, which takes nothing and returns nothing.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface ILicense
	{
		void ValidateLicense();
	}
}
