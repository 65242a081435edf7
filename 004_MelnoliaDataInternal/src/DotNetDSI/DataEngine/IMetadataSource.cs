using System.Collections.Generic;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
	/// <summary>
	/// The DSI is designed so that metadata can retrieved from the driver in the form of a result set that
	/// the driver materializes itself.  For example, to obtain the list of tables in a catalog, the
	/// application executes SQLTables.  From there this result set can be navigated, read and closed
	/// exactly as a query result.
	/// 
	/// It is essential to separate the work for obtaining and status-ing data in the SQLTables query
	/// with the task of describing the metadata columns in the result set.
	/// </summary>
	internal interface IMetadataSource
	{
		/// <summary>
		/// Obtains a complete blueprint of all the metadata columns in this result set. This method should
		/// be very quick as it only returns a new object.
		/// </summary>
		/// <returns>List of metadata columns in this result set.</returns>
		IList<DSIMetadataColumn> GetMetadataColumnList();

		/// <summary>
		/// Initiates the query for metadata, the results of which can be read using a DSIExtResultSet.
		/// </summary>
		/// <param name="out_statement">The result set will contain the metadata.</param>
		void InitiateMetadataQuery(SRAccess out_statement);
	}
}
