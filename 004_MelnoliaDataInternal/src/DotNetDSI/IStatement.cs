/*
 * Defines a statement, returned by IConnection.CreateStatement. It points back to its connection,
 * creates an IDataEngine, and keeps standard and int-keyed custom properties.
 */
using System;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface IStatement : IDisposable
	{
		IConnection Connection { get; }
		IWarningListener WarningListener { get; set; }
		IDataEngine CreateDataEngine();
		object GetCustomProperty(int key);
		PropertyType GetCustomPropertyType(int key);
		object GetProperty(StatementPropertyKey key);
		object GetSimilarValue(StatementPropertyKey key, Object value);
		bool IsCustomProperty(int key);
		void NotifyCursorNameChange(string cursorName);
		void SetCustomProperty(int key, Object value);
		void SetProperty(StatementPropertyKey key, Object value);
	}
}
