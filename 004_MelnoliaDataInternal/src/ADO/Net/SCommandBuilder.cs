/*
 * Adapts the ADO.NET DbCommandBuilder to SCommand, SParameter and SDataAdapter. The base class
 * generates the INSERT, UPDATE and DELETE statements, and the overrides here decide how parameters
 * are named and marked in that SQL. Names and placeholders depend on properties read from the DSI
 * connection behind the adapter's select command. An SDataAdapter whose SelectCommand is bound to
 * an SConnection must therefore be set before any command is generated. The typed Get*Command
 * methods wrap the base ones, and the row-updating hook passes each adapter RowUpdating event back
 * to the base builder.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Supports Melnolia's special naming convention for sql command generation. 
    /// </summary>
    /// 
    public abstract class SCommandBuilder : DbCommandBuilder
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommandBuilder"/> class.
        /// </summary>
        /// 
        protected SCommandBuilder() : base()
        {
            SLog.LogFunctionEntrance();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommandBuilder"/> class.
        /// </summary>
        /// <param name="dataAdapter">An instance of the <see cref="SDataAdapter"/> that
        ///  was used to initialize the SCommandBuilder instance.</param>
        /// 

        protected SCommandBuilder(SDataAdapter dataAdapter) : base()
        {
            SLog.LogFunctionEntrance(dataAdapter);
            // Assigning through the property reaches the base DbCommandBuilder setter, which
            // registers the builder with the adapter by calling SetRowUpdatingHandler.
            DataAdapter = dataAdapter;
        }
        #endregion

        #region Properties
        /// <inheritdoc cref="System.Data.Common.DbCommandBuilder.DataAdapter" />
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new SDataAdapter DataAdapter
        {
            // The as conversion gives null when the assigned adapter is not an SDataAdapter, and
            // the parameter-name methods below dereference this property, so they need an
            // SDataAdapter here.
            get { return base.DataAdapter as SDataAdapter; }
            set { base.DataAdapter = value; }
        }
        #endregion

        #region Abstract Methods from DbCommandBuilder

        /// <inheritdoc />
        protected override void ApplyParameterInfo( DbParameter parameter, DataRow row, StatementType statementType, bool whereClause )
        {
            SLog.LogFunctionEntrance(parameter, row, statementType, whereClause);

            SParameter cmdParam = parameter as SParameter;

            // Precision and scale are unboxed from the schema row as Int16 and then narrowed to
            // byte, so those columns must hold short values; any other boxed type makes the
            // unboxing throw InvalidCastException.
            cmdParam.Precision = (byte)(short)row[SchemaTableColumn.NumericPrecision];
            cmdParam.Scale = (byte)(short)row[SchemaTableColumn.NumericScale];
            // The builder reuses its parameters from row to row; the type follows this row's value.
            cmdParam.ResetDbType();

        }

        /// <inheritdoc />
        public new SCommand GetDeleteCommand()
        {
            SLog.LogFunctionEntrance();
            // The as conversion returns null instead of throwing if the base builder produced a
            // command of another type; the same holds for every typed Get*Command method in this
            // class.
            return base.GetDeleteCommand() as SCommand;
        }

        /// <inheritdoc cref="System.Data.Common.DbCommandBuilder.GetDeleteCommand(bool)" />
        public new SCommand GetDeleteCommand(bool useColumnsForParameterNames)
        {
            SLog.LogFunctionEntrance(useColumnsForParameterNames);
            return base.GetDeleteCommand(useColumnsForParameterNames) as SCommand;
        }

        /// <inheritdoc />
        public new SCommand GetInsertCommand()
        {
            SLog.LogFunctionEntrance();
            return base.GetInsertCommand() as SCommand;
        }

        /// <inheritdoc cref="System.Data.Common.DbCommandBuilder.GetInsertCommand(bool)" />
        public new SCommand GetInsertCommand(bool useColumnsForParameterNames)
        {
            SLog.LogFunctionEntrance(useColumnsForParameterNames);
            return base.GetInsertCommand(useColumnsForParameterNames) as SCommand;
        }

        /// <inheritdoc />
        protected override string GetParameterName(int parameterOrdinal)
        {
            SLog.LogFunctionEntrance(parameterOrdinal);

            SConnection conn = DataAdapter.SelectCommand.Connection as SConnection;

            var paramMarkerFormat = ((string)conn.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_FORMAT));

            // With marker format "{0}" the name carries an @ prefix, so ordinal 3 gives "@p3"; any
            // other format gives the bare "p3".
            if (paramMarkerFormat == "{0}")
            {
                return "@p" + parameterOrdinal;
            }

            return "p" + parameterOrdinal;
        }


        /// <inheritdoc />
        protected override string GetParameterName(string parameterName)
        {
            SLog.LogFunctionEntrance(parameterName);

            SConnection conn = DataAdapter.SelectCommand.Connection as SConnection;

            var paramMarkerFormat = ((string)conn.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_FORMAT));


            // Mirrors the ordinal overload: the column-based name "Price" becomes "@Price" when
            // the format is "{0}" and stays "Price" otherwise.
            if (paramMarkerFormat == "{0}")
            {
                return "@" + parameterName;
            }

            return parameterName;
        }

        /// <inheritdoc />
        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            SLog.LogFunctionEntrance(parameterOrdinal);

            SConnection conn = DataAdapter.SelectCommand.Connection as SConnection;
            var paramNameMaxLength = (int)conn.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_MAX_LENGTH);
            // When the connection reports a maximum parameter-name length of 0, every placeholder
            // is the positional "?". Otherwise ordinal 2 is written as "@p2", which is the same
            // text the ordinal GetParameterName returns when the marker format is "{0}".
            if (paramNameMaxLength == 0)
            {
                return "?";
            }
            return "@p" + parameterOrdinal;
        }

        /// <inheritdoc cref="System.Data.Common.DbCommandBuilder.GetUpdateCommand()" />
        public new SCommand GetUpdateCommand()
        {
            SLog.LogFunctionEntrance();
            return base.GetUpdateCommand() as SCommand;
        }

        /// <inheritdoc cref="System.Data.Common.DbCommandBuilder.GetUpdateCommand(bool)" />
        public new SCommand GetUpdateCommand(bool useColumnsForParameterNames)
        {
            SLog.LogFunctionEntrance(useColumnsForParameterNames);
            return base.GetUpdateCommand(useColumnsForParameterNames) as SCommand;
        }

        /// <inheritdoc />
        protected override void SetRowUpdatingHandler( DbDataAdapter adapter )
        {
            SLog.LogFunctionEntrance(adapter);

            // Unsubscribing before subscribing leaves exactly one subscription even when the base
            // builder calls this more than once for the same adapter.
            if (adapter == null)
            {
                throw new ArgumentNullException();
            }

            (adapter as SDataAdapter).RowUpdating -= RowUpdatingHandler;

            (adapter as SDataAdapter).RowUpdating += RowUpdatingHandler;

        }

        /// <summary>
        /// Bridges the adapter's (sender, args) event signature to the base
        /// DbCommandBuilder.RowUpdatingHandler, which supplies the generated command for the row
        /// being updated.
        /// </summary>
        private void RowUpdatingHandler(Object sender, RowUpdatingEventArgs e)
        {
            base.RowUpdatingHandler(e);
        }
        #endregion
    }
}
