/*
 * Defines a connection, which IEnvironment.CreateConnection returns. It takes its settings in
 * Connect, creates statements, runs transactions and holds standard and integer-keyed custom
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface IConnection : IDisposable
	{
		string DataSource { get; }
		ILogger Log { get; }
		IWarningListener WarningListener { set; get; }
		/// <summary>
		/// Commit and Rollback match the NotifyCommit and NotifyRollback callbacks on this listener
		/// type.
		/// </summary>
		ITransactionStateListener TransactionStateListener { get; set; }
		void BeginTransaction();
		void Commit();
		void Connect(Dictionary<string, Object> requestSettings);
		IStatement CreateStatement();
		void Disconnect();
		/// <summary>
		/// Custom properties use int keys; IsCustomProperty and GetCustomPropertyType let a caller
		/// check a key and its value type before getting or setting it.
		/// </summary>
		object GetCustomProperty(int key);
		PropertyType GetCustomPropertyType(int key);
		object GetProperty(ConnectionPropertyKey key);
		bool IsCustomProperty(int key);
		/// <summary>
		/// Takes the setting map, current settings, a Windows Forms parent window and a PromptType
		/// choosing which settings to ask for.
		/// </summary>
		bool PromptDialog(Dictionary<string, ConnectionSetting> connResponseMap, Dictionary<string, Object> connectionSettings, IWin32Window parentWindow, PromptType promptType);
		void Rollback();
		void SetCustomProperty(int key, Object value);
		void SetProperty(ConnectionPropertyKey key, Object value);
		string ToNativeSQL(string sql);
		/// <summary>
		/// Returns the same map shape, ConnectionSetting by key, that PromptDialog takes first.
		/// </summary>
		Dictionary<string, ConnectionSetting> UpdateConnectionSettings(Dictionary<string, Object> requestSettings);
		IEnvironment Environment { get; }
		string Locale { get; }
	}
}
