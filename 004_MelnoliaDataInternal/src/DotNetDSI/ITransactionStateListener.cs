/*
 * Three callbacks, one each for the begin, commit and rollback methods on IConnection.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface ITransactionStateListener
	{
		void NotifyBegin();
		void NotifyCommit();
		void NotifyRollback();
	}
}
