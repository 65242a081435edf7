/*
 * Declares a disposable engine that turns SQL text into an IQueryExecutor through Prepare. It also
 * builds IResultSet metadata results from a metadata ID, filter values, escape and quote
 * characters, and an identifier flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Represents a communication channel and its stream to the server.
    /// </summary>
    [ComVisible(false)]
    public interface IDataEngine : IDisposable
    {
        bool IsDirectExecute { get; set; }
        /// <summary>
        /// Takes the same arguments as MakeNewMetadataResult, but the metadata ID is a free-form
        /// string rather than a MetadataSourceID value.
        /// </summary>
        IResultSet MakeNewCustomMetadataResult(string metadataID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier);
        IResultSet MakeNewMetadataResult(MetadataSourceID metadataID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier);
        IQueryExecutor Prepare(string sqlQuery);
    }
}
