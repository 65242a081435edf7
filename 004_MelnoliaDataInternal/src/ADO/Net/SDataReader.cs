/*
 * Presents a collection of command results as a forward-only DbDataReader, serving one result at a
 * time through an enumerator. The constructor moves onto the first result, and SetCurrentResult
 * sorts each result into either a result set, with its column metadata cached, or a row-count
 * result. Read advances the current result set's cursor, NextResult disposes the current result
 * and moves the enumerator on, and Close releases whatever is left. Typed getters fetch the raw
 * cell through GetValue, which first runs CheckBehavior and CheckColumnAndRowNumber, then convert
 * it with DataConverter to one of the static target metadata. The CommandBehavior flags given at
 * construction change what Read, NextResult, Close and the getters permit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Melnolia.Data.Internal.ADO.Net.Properties;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Holds either a current result set or a current row-count result, never both. While the
    /// current result is a row count, CurrentResultSet is null, FieldCount is 0 and most column
    /// calls throw InvalidOperationException.
    /// </summary>
    public class SDataReader : DbDataReader
    {
        /// <summary>
        /// Target types shared by every reader: each typed getter passes one of these to
        /// DataConverter as the type to convert to. The S- and U-prefixed pairs use the same
        /// SqlType and differ only in the boolean argument, true for the S-prefixed fields.
        /// </summary>
        private static readonly TypeMetadata s_BitMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Bit, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_SInt8Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.TinyInt, true, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_UInt8Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.TinyInt, false, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_SInt16Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_UInt16Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, false, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_SInt32Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_UInt32Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, false, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_SInt64Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.BigInt, true, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_UInt64Metadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.BigInt, false, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_FloatMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Real, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_DoubleMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Double, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_DecimalMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Decimal, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_VarCharMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.VarChar, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_TimestampMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Type_Timestamp, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_DateTimeOffsetMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.DateTimeOffset, TypeMetadata.SourceType.Application);
        private static readonly TypeMetadata s_GuidMetadata = TypeMetadataFactory.CreateTypeMetadata(SqlType.Guid, TypeMetadata.SourceType.Application);

        private readonly SConnection m_Connection;
        private readonly System.Data.CommandBehavior m_Behavior;
        private readonly bool m_IsSchemaOnly;
        private readonly bool m_IsSequentialAccess;
        private readonly IEnumerator<IResult> m_ResultEnumerator;

        private IRowCountResult m_CurrentRowCountResult;
        private IList<TypeMetadata> m_CurrentResultSetColumnMetadata = new List<TypeMetadata>();
        private readonly Dictionary<string, int> m_NameOrdinalMapping = new Dictionary<string, int>();
        private bool m_IsClosed;
        private bool m_IsInResult;
        private int m_RecordsAffected;
        private int m_LastColumnAccessed;

        /// <summary>
        /// Runs once, before any reader uses the static metadata, so every conversion to a
        /// timestamp or DateTimeOffset uses these precision and scale values.
        /// </summary>
        static SDataReader()
        {
            // Set the time values to their max precision 
            s_TimestampMetadata.Precision = 9;
            s_TimestampMetadata.Scale = 9;
            s_DateTimeOffsetMetadata.Precision = 9;
            s_DateTimeOffsetMetadata.Scale = 9;

            // Make sure the decimal metadata has the scale element set.
            s_DecimalMetadata.Scale = s_DecimalMetadata.Precision;
        }

        protected internal SDataReader(ICollection<IResult> results, System.Data.CommandBehavior behavior, SConnection connection)
        {
            SLog.LogFunctionEntrance(results, behavior, connection);

            Utilities.NullCheck("results", results);
            Utilities.NullCheck("connection", connection);

            if (0 == results.Count)
            {
                SLog.LogError(Resources.INVALID_NUM_RESULTS);
                throw new ArgumentException(Resources.INVALID_NUM_RESULTS);
            }

            // Both flags are read from the behavior bit mask once, because Read, Close, NextResult
            // and CheckBehavior test them on every call.
            m_IsSchemaOnly = System.Data.CommandBehavior.SchemaOnly == (behavior & System.Data.CommandBehavior.SchemaOnly);
            m_IsSequentialAccess = System.Data.CommandBehavior.SequentialAccess == (behavior & System.Data.CommandBehavior.SequentialAccess);
            m_IsClosed = false;
            m_IsInResult = false;
            m_Connection = connection;
            m_Behavior = behavior;
            // Current on this enumerator is the result being served, and Close disposes it;
            // NextResult is the only code that moves it past the first result.
            m_ResultEnumerator = results.GetEnumerator();

            // With at least one result this lands on the first one, so a new reader is already
            // positioned on a result, and NextResult is needed only for the second and later ones.
            if (m_ResultEnumerator.MoveNext())
            {
                SetCurrentResult();
            }

            // -1 means before the first row; the first successful Read raises it to 0.
            CurrentRow = -1;
        }

        protected IResultSet CurrentResultSet 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Zero-based index of the row the last successful Read moved to, or -1 before the first
        /// row of the current result.
        /// </summary>
        public long CurrentRow    
        { 
            get; 
            private set; 
        }

        public override int Depth
        {
            // Results are never nested, so the depth is always zero.
            get { return 0; }
        }

        public override int FieldCount
        {
            get
            {
                if (null == CurrentResultSet) return 0;

                return CurrentResultSet.SelectColumns.Count;
            }
        }

        public override bool HasRows
        {
            get
            {
                if (null == CurrentResultSet) return false;

                // A RowCount of -1 is treated as unknown and reported as having rows, so HasRows
                // is true even if Read then returns false. For example, -1 gives true, 0 gives
                // false and 5 gives true.
                if (-1 == CurrentResultSet.RowCount) return true;

                return 0 < CurrentResultSet.RowCount;
            }
        }

        public override bool IsClosed
        {
            get { return m_IsClosed; }
        }

        /// <summary>
        /// Reflects only the current result: a row-count result sets it to its count, and moving to
        /// a result set resets it to -1.
        /// </summary>
        public override int RecordsAffected
        {
            get { return m_RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            // Uses the output conversion, so interval columns come back as TimeSpan and exact
            // numeric SqlDecimal values come back as decimal.
            get { return GetValue(ordinal, true); }
        }

        public override object this[string name]
        {
            // Resolves the name through GetOrdinal, so an unknown name throws
            // ArgumentOutOfRangeException rather than returning null.
            get { return this[GetOrdinal(name)]; }
        }

        public event EventHandler Closed;

        public override void Close()
        {
            SLog.LogFunctionEntrance();

            // Close can be called more than once, for example by Dispose after an explicit Close;
            // only the first call releases anything.
            if (IsClosed)
            {
                return;
            }

            m_IsClosed = true;

            if (null != CurrentResultSet)
            {
                // In SchemaOnly mode Read never moves the cursor, so CloseCursor is skipped and
                // only the result set is disposed.
                if (!m_IsSchemaOnly)
                {
                    CurrentResultSet.CloseCursor();
                }

                CurrentResultSet.Dispose();
                CurrentResultSet = null;
            }

            // Covers a current row-count result, which has no CurrentResultSet to release in the
            // block above.
            if (null != m_ResultEnumerator.Current)
            {
                m_ResultEnumerator.Current.Dispose();
            }

            m_CurrentResultSetColumnMetadata.Clear();
            m_CurrentRowCountResult = null;
            m_NameOrdinalMapping.Clear();

            // With CloseConnection, closing the reader also closes the connection it was created
            // from.
            if (System.Data.CommandBehavior.CloseConnection == (m_Behavior & System.Data.CommandBehavior.CloseConnection))
            {
                m_Connection.Close();
            }

            // The event is raised once, and its handlers are then dropped so the reader no longer
            // holds them.
            if (null != Closed)
            {
                Closed(this, EventArgs.Empty);
                Closed = null;
            }
        }

        /// <summary>
        /// Close runs whatever the value of disposing, and the result enumerator is disposed
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Close();
            m_ResultEnumerator.Dispose();
        }

        public override bool GetBoolean(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // Converts from the column's own metadata to the Bit target. A NULL cell comes back
            // from GetConvertedValue as DBNull.Value, and unboxing it here throws
            // InvalidCastException; the other typed getters behave the same way.
            return (bool)GetConvertedValue(ordinal, s_BitMetadata);
        }

        public override byte GetByte(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (byte)GetConvertedValue(ordinal, s_UInt8Metadata);
        }

        public sbyte GetSByte(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (sbyte)GetConvertedValue(ordinal, s_SInt8Metadata);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal, dataOffset, buffer, bufferOffset, length);

            // CheckBehavior runs first, so under SequentialAccess this call counts as an access to
            // the column before the ordinal and row are checked.
            CheckBehavior(ordinal);
            CheckColumnAndRowNumber(ordinal);

            object data;

            try
            {
                // dataOffset and length are passed to GetData; whatever comes back is copied below
                // starting from its index 0.
                CurrentResultSet.GetData(ordinal, dataOffset, length, out data);
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                // Driver-level DSIException is turned into the reader's own exception type by the
                // factory; any other exception is logged and rethrown unchanged.
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }

            if (null == data)
            {
                SLog.LogError(Resources.INVALID_BINARY_CAST);
                throw new InvalidCastException(Resources.INVALID_BINARY_CAST);
            }

            // Raw binary values are copied as they are. The copy is capped at the requested
            // length and the space left in the buffer after bufferOffset.
            if (data is byte[])
            {
                byte[] byteData = data as byte[];

                // With a null buffer the call only reports the size of the returned data,
                // following the ADO.NET convention for asking about a length.
                if (null == buffer)
                {
                    return byteData.Length;
                }

                // For example, length 100, a 50-element buffer and bufferOffset 10 allow 40 bytes;
                // if the data holds 30 bytes, 30 are copied and 30 is returned.
                int bytesToCopy = Math.Min(Math.Min(length, buffer.Length - bufferOffset), byteData.Length);
                Array.Copy(byteData, 0, buffer, bufferOffset, bytesToCopy);
                return bytesToCopy;
            }

            // Non-binary values are serialized with BinaryFormatter, and the serialized bytes are
            // what gets measured and copied.
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, data);

            if (null == buffer)
            {
                // This is the length of the serialized form, not of the value's own
                // representation.
                return memoryStream.Length;
            }

            memoryStream.Position = 0;

            // For example, length 20 with a 16-element buffer at offset 4 reads at most 12 bytes;
            // Read returns fewer if the stream is shorter.
            int bytesToRead = Math.Min(length,(buffer.Length - bufferOffset));

            return memoryStream.Read(buffer, bufferOffset, bytesToRead);
        }

        public override char GetChar(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // Takes the raw value, without output conversion, and converts it from the column's
            // metadata to VarChar; only its first character is returned.
            string tempValue = (string)DataConverter.Convert(GetValue(ordinal, false), m_CurrentResultSetColumnMetadata[ordinal], s_VarCharMetadata, m_Connection.WarningListener);

            // A null or empty string has no first character, so both are reported as a failed
            // cast.
            if (null == tempValue || 0 == tempValue.Length)
            {
                SLog.LogError(Resources.INVALID_CHAR_CAST);
                throw new InvalidCastException(Resources.INVALID_CHAR_CAST);
            }

            return tempValue[0];
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal, dataOffset, buffer, bufferOffset, length);

            CheckBehavior(ordinal);
            CheckColumnAndRowNumber(ordinal);

            object data;

            try
            {
                CurrentResultSet.GetData(ordinal, dataOffset, length, out data);
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }

            if (null == data)
            {
                SLog.LogError(Resources.INVALID_STRING_CAST);
                throw new InvalidCastException(Resources.INVALID_STRING_CAST);
            }

            // Any non-null value is turned into text with ToString before the copy.
            string charData = data.ToString();

            if (null == buffer)
            {
                return charData.Length;
            }

            // For example, a 10-character value with length 4, an 8-element buffer and
            // bufferOffset 6 copies min(10, min(4, 2)) = 2 characters into buffer[6] and
            // buffer[7].
            int charsToRead = Math.Min(charData.Length, Math.Min(length, buffer.Length - bufferOffset));
            charData.ToCharArray(0, charsToRead).CopyTo(buffer, bufferOffset);

            return charsToRead;
        }

        public override string GetDataTypeName(int ordinal)
        {
            SLog.LogFunctionEntrance(ordinal);

            CheckColumnNumber(ordinal);

            // Read from the metadata cached by SetCurrentResult, so it needs no current row.
            return m_CurrentResultSetColumnMetadata[ordinal].TypeName;
        }

        public override DateTime GetDateTime(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (DateTime)GetConvertedValue(ordinal, s_TimestampMetadata);
        }

        public DateTimeOffset GetDateTimeOffset(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (DateTimeOffset)GetConvertedValue(ordinal, s_DateTimeOffsetMetadata);
        }

        public override decimal GetDecimal(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // If the value is a SqlDecimal, unwrap it to a .NET decimal value in order to comply with specs.
            object decimalValue = GetConvertedValue(ordinal, s_DecimalMetadata);
            if (decimalValue is SqlDecimal)
            {
                decimalValue = ((SqlDecimal)decimalValue).Value;
            }

            return (decimal)decimalValue;
        }

        public override double GetDouble(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);


            return (double)GetConvertedValue(ordinal, s_DoubleMetadata);
        }

        /// <summary>
        /// DbEnumerator walks the rows by calling Read on this reader, so enumerating consumes the
        /// current result.
        /// </summary>
        public override System.Collections.IEnumerator GetEnumerator()
        {
            SLog.LogFunctionEntrance();

            return new DbEnumerator(this);
        }

        public override Type GetFieldType(int ordinal)
        {
            SLog.LogFunctionEntrance(ordinal);

            CheckColumnNumber(ordinal);

            TypeMetadata metadata = m_CurrentResultSetColumnMetadata[ordinal];

            // A UserDataType of zero makes the lookup use the column's SQL Type; any other value
            // is looked up instead. The signedness flag is passed in both cases.
            if (0 == metadata.UserDataType)
            {
                return TypeUtilities.Instance.GetFrameworkType((short)metadata.Type, metadata.IsSigned);
            }

            return TypeUtilities.Instance.GetFrameworkType(metadata.UserDataType, metadata.IsSigned);
        }

        public override float GetFloat(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (float)GetConvertedValue(ordinal, s_FloatMetadata);
        }

        public override Guid GetGuid(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (Guid)GetConvertedValue(ordinal, s_GuidMetadata);
        }

        public override short GetInt16(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (short)GetConvertedValue(ordinal, s_SInt16Metadata);
        }

        public ushort GetUInt16(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (ushort)GetConvertedValue(ordinal, s_UInt16Metadata);
        }

        public override Int32 GetInt32(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (int)GetConvertedValue(ordinal, s_SInt32Metadata);
        }

        public UInt32 GetUInt32(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (uint)GetConvertedValue(ordinal, s_UInt32Metadata);
        }

        public override Int64 GetInt64(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (long)GetConvertedValue(ordinal, s_SInt64Metadata);
        }

        public UInt64 GetUInt64(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (ulong)GetConvertedValue(ordinal, s_UInt64Metadata);
        }

        public TimeSpan GetInterval(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // Uses the output conversion, which turns interval columns into TimeSpan through
            // ConvertDataForOutput.
            object tempValue = GetValue(ordinal, true);

            // A NULL cell comes back as DBNull.Value and is reported as a failed cast.
            if (null == tempValue || System.DBNull.Value == tempValue)
            {
                SLog.LogError(Resources.INVALID_INTERVAL_CAST);
                throw new InvalidCastException(Resources.INVALID_INTERVAL_CAST);
            }

            // A non-interval column arrives as some other type, and the error names that type.
            if (!(tempValue is TimeSpan))
            {
                throw new InvalidOperationException(string.Format(Resources.INVALID_TO_TIMESPAN_CONVERSION, tempValue.GetType().FullName));
            }

            return (TimeSpan)tempValue;
        }

        public override string GetName(int ordinal)
        {
            SLog.LogFunctionEntrance(ordinal);

            CheckColumnNumber(ordinal);

            // Label is also the key that GetOrdinal matches against, so GetOrdinal(GetName(i))
            // finds a column with that label.
            return CurrentResultSet.SelectColumns[ordinal].Label;
        }

        public override int GetOrdinal(string name)
        {
            SLog.LogFunctionEntrance(name);

            // A row-count result has no columns to look up.
            if (null == CurrentResultSet)
            {
                SLog.LogError(Resources.INVALID_ROWCOUNT_OPERATION);
                throw new InvalidOperationException(Resources.INVALID_ROWCOUNT_OPERATION);
            }

            // Cache hits are tried first. On a miss, columns are scanned in order and cached under
            // their Label as the scan passes them, and the match itself is made on Label. The cache
            // is cleared whenever NextResult moves to a new result.
            int ordinal = 0;
            // On a miss TryGetValue leaves ordinal at 0, which is where the scan below must start
            // counting.
            if (m_NameOrdinalMapping.TryGetValue(name, out ordinal))
            {
                return ordinal;
            }

            foreach (IColumn column in CurrentResultSet.SelectColumns)
            {
                m_NameOrdinalMapping[column.Label] = ordinal;

                // string.Equals compares exactly and with case, so "id" does not find a column
                // labelled "ID".
                if (column.Label.Equals(name))
                {
                    return ordinal;
                }

                ++ordinal;
            }

            SLog.LogError(Resources.INVALID_COLUMN_NAME + name);
            throw new ArgumentOutOfRangeException(Resources.INVALID_COLUMN_NAME + name);
        }

        public override DataTable GetSchemaTable()
        {
            SLog.LogFunctionEntrance();

            // A row-count result has no schema, so null is returned instead of a table.
            if (null == CurrentResultSet) return null;

            try
            {
                // The KeyInfo flag is passed on so that the schema helper can add key information.
                return SchemaHelper.GetResultSchema(m_Connection.DSIConnection, CurrentResultSet.SelectColumns, System.Data.CommandBehavior.KeyInfo == (m_Behavior & System.Data.CommandBehavior.KeyInfo));
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        public override string GetString(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            return (string)GetConvertedValue(ordinal, s_VarCharMetadata);
        }

        public SqlDecimal GetSqlDecimal(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // If the value is a decimal, wrap it in a SqlDecimal object
            object decimalValue = GetConvertedValue(ordinal, s_DecimalMetadata);
            // A plain decimal from the converter is wrapped in SqlDecimal; any other result is
            // cast directly.
            if (decimalValue is decimal)
            {
                return new SqlDecimal((decimal)decimalValue);
            }

            return (SqlDecimal) decimalValue;
        }

        public override object GetValue(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // Public values always get output conversion; the typed getters use the raw overload
            // instead.
            return GetValue(ordinal, true);
        }

        public override int GetValues(object[] values)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(values);

            int valuesToRead;
            // Fills the smaller of values.Length and FieldCount entries. Any entries beyond
            // FieldCount are left as they are.
            for (valuesToRead = 0; valuesToRead < Math.Min(values.Length, FieldCount); ++valuesToRead)
            {
                // Goes through the indexer, so each entry gets output conversion and NULL cells
                // become DBNull.Value. For example, a 10-element array with FieldCount 3 gets
                // entries 0 to 2 filled, and 3 is returned.
                values[valuesToRead] = this[valuesToRead];
            }

            return valuesToRead;
        }

        public override bool IsDBNull(int ordinal)
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance(ordinal);

            // Under SequentialAccess this counts as an access to the column, so earlier ordinals
            // can no longer be read on this row.
            CheckBehavior(ordinal);
            CheckColumnAndRowNumber(ordinal);

            object data;

            try
            {
                // Asks for zero length at offset zero; only whether the data comes back null is
                // used.
                CurrentResultSet.GetData(ordinal, 0L, 0L, out data);
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }

            return (null == data);
        }

        public override bool NextResult()
        {
            SLog.LogFunctionEntrance();

            try
            {
                // The current result set is released before moving on, with its cursor closed only
                // when rows could have been read.
                if (null != CurrentResultSet)
                {
                    if (!m_IsSchemaOnly)
                    {
                        CurrentResultSet.CloseCursor();
                    }

                    CurrentResultSet.Dispose();
                    CurrentResultSet = null;
                    m_CurrentResultSetColumnMetadata.Clear();
                }

                // A row-count result is released the same way before the enumerator advances.
                if (null != m_CurrentRowCountResult)
                {
                    m_CurrentRowCountResult.Dispose();
                    m_CurrentRowCountResult = null;
                }
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }

            // With SingleResult or SingleRow the reader never goes past its first result: the
            // enumerator is disposed and no further result is reported.
            if ((System.Data.CommandBehavior.SingleResult == (m_Behavior & System.Data.CommandBehavior.SingleResult)) || System.Data.CommandBehavior.SingleRow == (m_Behavior & System.Data.CommandBehavior.SingleRow))
            {
                m_ResultEnumerator.Dispose();
                return false;
            }
            else if (m_ResultEnumerator.MoveNext())
            {
                // SetCurrentResult also updates RecordsAffected for the new result.
                SetCurrentResult();
                CurrentRow = -1;
                // Ordinals cached for the previous result's labels would be wrong for the new
                // columns.
                m_NameOrdinalMapping.Clear();
                return true;
            }

            return false;
        }
        
        public override bool Read()
        {
            if (SLog.IsEnabled) SLog.LogFunctionEntrance();

            // A row-count result has no rows, and SchemaOnly readers never fetch any.
            if (null == CurrentResultSet || m_IsSchemaOnly)
            {
                return false;
            }
            else if (System.Data.CommandBehavior.SingleRow == (m_Behavior & System.Data.CommandBehavior.SingleRow) && 0 == CurrentRow)
            {
                m_IsInResult = false;
                return false;
            }

            // Each new row starts SequentialAccess tracking again from column 0.
            m_LastColumnAccessed = 0;

            try
            {
                if (CurrentResultSet.Move(MoveDirection.Next, 1))
                {
                    ++CurrentRow;
                    m_IsInResult = true;
                    return true;
                }
                else
                {
                    // Past the last row no row is current, so the value getters throw until
                    // NextResult brings a new result.
                    m_IsInResult = false;
                    return false;
                }
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Prepares a raw value for the public GetValue and indexer: it first goes to the column's
        /// default type, interval columns then become TimeSpan, and exact numeric SqlDecimal values
        /// are unwrapped to decimal.
        /// </summary>
        internal static object ConvertDataForOutput(object data, TypeMetadata metadata)
        {
            data = DataConverter.ConvertToDefaultType(data, metadata);

            if (metadata.IsIntervalType)
            {
                return TimeSpanConverter.ToTimeSpan(data, metadata);
            }
            else if (metadata.IsExactNumericType && data is SqlDecimal)
            {
                return ((SqlDecimal)data).Value;
            }

            return data;
        }

        protected void CheckColumnNumber(int ordinal)
        {
            // A row-count result has no columns, so any ordinal is refused with
            // InvalidOperationException.
            if (null == CurrentResultSet)
            {
                throw new InvalidOperationException(Resources.INVALID_ROWCOUNT_OPERATION);
            }

            // Valid ordinals run from 0 to FieldCount - 1; with three columns, only 0, 1 and 2
            // pass.
            if (0 > ordinal || ordinal >= FieldCount)
            {
                throw new ArgumentOutOfRangeException(Resources.INVALID_COLUMN_NUMBER + ordinal);
            }
        }

        protected void CheckColumnAndRowNumber(int ordinal)
        {
            CheckColumnNumber(ordinal);

            // A valid column is not enough: a successful Read on the current result must have
            // placed the reader on a row.
            if (!m_IsInResult)
            {
                throw new InvalidOperationException(Resources.INVALID_READ_OPERATION);
            }
        }

        protected void CheckBehavior(int ordinal)
        {
            // SchemaOnly readers expose metadata only, so every data access is refused.
            if (m_IsSchemaOnly)
            {
                throw new InvalidOperationException(Resources.NO_DATA_RETRIEVAL);
            }

            if (m_IsSequentialAccess)
            {
                // Under SequentialAccess, columns may only be read in order and never backwards.
                // For example, after reading 2, reading 2 again or 4 is allowed, while reading 1
                // throws until the next Read resets the count.
                if (ordinal < m_LastColumnAccessed)
                {
                    throw new InvalidOperationException(Resources.SEQUENTIAL_ACCESS_ONLY);
                }

                m_LastColumnAccessed = ordinal;
            }
        }

        private object GetConvertedValue(int ordinal, TypeMetadata targetMetadata)
        {
            // Note: Converting the raw value directly causes the entire buffer of
            // data to be read and allocated, but avoids a two step conversion.

            object data = DataConverter.Convert(GetValue(ordinal, false), m_CurrentResultSetColumnMetadata[ordinal], targetMetadata, m_Connection.WarningListener);

            // A failed or NULL conversion yields DBNull.Value, so the typed getters' casts fail
            // with InvalidCastException.
            return data ?? System.DBNull.Value;
        }

        private object GetValue(int ordinal, bool convertTypesForOutput)
        {
            CheckBehavior(ordinal);
            CheckColumnAndRowNumber(ordinal);

            object data;

            try
            {
                // A length of -1 together with offset 0 asks GetData for the whole value.
                CurrentResultSet.GetData(ordinal, 0L, -1L, out data);
            }
            catch (DSIException e)
            {
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(e);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }

            if (null == data)
            {
                // NULL cells become DBNull.Value before any conversion is tried.
                return System.DBNull.Value;
            }

            if (convertTypesForOutput)
            {
                // Without conversion the provider's raw value is returned, and the typed getters
                // convert it themselves using the cached column metadata.
                return ConvertDataForOutput(data, CurrentResultSet.SelectColumns[ordinal].TypeMetadata);
            }

            return data;
        }

        private void SetCurrentResult()
        {
            // Old metadata and the SequentialAccess count must not carry over into the new result.
            m_CurrentResultSetColumnMetadata.Clear();
            m_LastColumnAccessed = 0;

            if (ResultType.ResultSet == m_ResultEnumerator.Current.ResultType)
            {
                CurrentResultSet = (IResultSet)m_ResultEnumerator.Current;
                m_CurrentRowCountResult = null;

                // Column metadata is cached by ordinal so that conversions and GetFieldType do not
                // walk SelectColumns each time.
                foreach (IColumn column in CurrentResultSet.SelectColumns)
                {
                    m_CurrentResultSetColumnMetadata.Add(column.TypeMetadata);
                }

                // A result set reports -1, as ADO.NET does for statements that select rows.
                m_RecordsAffected = -1;
            }
            else
            {
                CurrentResultSet = null;
                m_CurrentRowCountResult = (IRowCountResult)m_ResultEnumerator.Current;
                // The row count is cast to int, so RecordsAffected holds the low 32 bits of any
                // count above int.MaxValue.
                m_RecordsAffected = (int)m_CurrentRowCountResult.RowCount;
            }
        }
    }
}
