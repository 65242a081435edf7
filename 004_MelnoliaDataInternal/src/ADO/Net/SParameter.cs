/*
 * Holds the settings of one command parameter in private fields and derives the rest from them
 * when they are read. While no DbType has been set, the DbType getter infers the type from the
 * current value each time it is read; once set, the stored type is returned until ResetDbType.
 * Setting the name, direction, type, size, precision or scale raises Changed; the other setters,
 * Value included, raise nothing. The internal TypeMetadata and ValueAsDbType both start from
 * EffectiveDbType. TypeMetadata maps it to a SqlType and applies precision, scale or size, while
 * ValueAsDbType converts the value to the matching CLR type using the invariant culture.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// A parameter of an <see cref="SCommand"/>. Until DbType is set, the type follows the
    /// value; the type decides the <see cref="TypeMetadata"/> the value is converted from.
    /// DbType values 101 to 113 are the interval types, numbered as their SqlType codes.
    /// </summary>
    public abstract class SParameter : DbParameter, ICloneable
    {
        #region Fields

        /// <summary>
        /// Returned only while m_isTypeSet is true; String is also the value ResetDbType restores.
        /// </summary>
        private DbType m_dbType = DbType.String;
        /// <summary>
        /// Set only by the DbType setter and cleared by ResetDbType; it decides whether DbType
        /// returns m_dbType or infers a type from m_value.
        /// </summary>
        private bool m_isTypeSet;
        private System.Data.ParameterDirection m_direction = System.Data.ParameterDirection.Input;
        private bool m_isNullable;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string m_parameterName = "";
        private int m_size;
        private byte m_precision;
        private byte m_scale;
        /// <summary>
        /// Kept non-null, because the setter turns null into an empty string.
        /// </summary>
        private string m_sourceColumn = "";
        private bool m_sourceColumnNullMapping;
        private DataRowVersion m_sourceVersion = DataRowVersion.Current;
        /// <summary>
        /// Starts null, which InferDbType reads as String.
        /// </summary>
        private object m_value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SParameter"/> class.
        /// </summary>
        protected SParameter()
        {
        }

        /// <summary>
        /// Copies another parameter. The copy belongs to no collection and has no handlers.
        /// </summary>
        /// <param name="source">The parameter to copy.</param>
        protected SParameter(SParameter source)
        {
            // Fields are copied directly rather than through the setters, so building a copy
            // raises no Changed; the event's handlers are not copied.
            m_dbType = source.m_dbType;
            m_isTypeSet = source.m_isTypeSet;
            m_direction = source.m_direction;
            m_isNullable = source.m_isNullable;
            m_parameterName = source.m_parameterName;
            m_size = source.m_size;
            m_precision = source.m_precision;
            m_scale = source.m_scale;
            m_sourceColumn = source.m_sourceColumn;
            m_sourceColumnNullMapping = source.m_sourceColumnNullMapping;
            m_sourceVersion = source.m_sourceVersion;
            // Cloneable values, such as byte[] and char[] arrays, are cloned so that the copy does
            // not share the source's array. Array cloning is shallow, and values that are not
            // ICloneable are copied as they are.
            m_value = (source.m_value is ICloneable) ? ((ICloneable)source.m_value).Clone() : source.m_value;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property that the command's parameter mapping depends on changes (name,
        /// direction, type, size, precision, scale).
        /// </summary>
        public event ChangedEventHandler Changed;

        #endregion

        #region Properties

        /// <inheritdoc />
        public override DbType DbType
        {
            get
            {
                // With no type set, Value = 5 reads as Int32, and Value = null or DBNull reads as
                // String.
                return m_isTypeSet ? m_dbType : InferDbType(m_value);
            }
            set
            {
                // Any value counts as set, Object included; EffectiveDbType resolves Object later.
                m_dbType = value;
                m_isTypeSet = true;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override System.Data.ParameterDirection Direction
        {
            get { return m_direction; }
            set
            {
                m_direction = value;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override bool IsNullable
        {
            get { return m_isNullable; }
            // Not one of the mapping properties, so it raises no Changed.
            set { m_isNullable = value; }
        }

        /// <inheritdoc />
        public override string ParameterName
        {
            get { return m_parameterName; }
            set
            {
                m_parameterName = value;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override int Size
        {
            get { return m_size; }
            set
            {
                m_size = value;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override byte Precision
        {
            get { return m_precision; }
            set
            {
                m_precision = value;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override byte Scale
        {
            get { return m_scale; }
            set
            {
                m_scale = value;
                OnChanged();
            }
        }

        /// <inheritdoc />
        public override string SourceColumn
        {
            get { return m_sourceColumn; }
            // A null assignment becomes an empty string.
            set { m_sourceColumn = value ?? ""; }
        }

        /// <inheritdoc />
        public override bool SourceColumnNullMapping
        {
            get { return m_sourceColumnNullMapping; }
            set { m_sourceColumnNullMapping = value; }
        }

        /// <inheritdoc />
        public override DataRowVersion SourceVersion
        {
            get { return m_sourceVersion; }
            set { m_sourceVersion = value; }
        }

        /// <inheritdoc />
        public override object Value
        {
            get { return m_value; }
            // Raises no Changed, although while no DbType is set the DbType reported follows each
            // new value.
            set { m_value = value; }
        }

        /// <summary>
        /// True while the parameter belongs to a parameter collection; a parameter may belong to
        /// one collection at a time.
        /// </summary>
        internal bool IsInCollection { get; set; }

        /// <summary>
        /// True when DbType was set by the user rather than inferred from the value.
        /// </summary>
        internal bool IsTypeSet
        {
            get { return m_isTypeSet; }
        }

        /// <summary>
        /// Gets the metadata of the parameter's type, as the application side of a conversion.
        /// </summary>
        internal TypeMetadata TypeMetadata
        {
            get
            {
                // Resolves Object to the value's type, so GetSqlType never sees Object from an
                // object-typed value.
                DbType dbType = EffectiveDbType;
                SqlType sqlType = GetSqlType(dbType);
                // Byte, UInt16, UInt32 and UInt64 take the unsigned overload. Byte and SByte both
                // map to TinyInt, and only this flag tells them apart.
                TypeMetadata metadata = IsSigned(dbType)
                    ? TypeMetadataFactory.CreateTypeMetadata(sqlType, TypeMetadata.SourceType.Application)
                    : TypeMetadataFactory.CreateTypeMetadata(sqlType, false, TypeMetadata.SourceType.Application);

                // A precision of 0 means none was given. Scale is applied only together with
                // precision, so a scale set on its own is ignored; Decimal with Precision 10 and
                // Scale 2 gives metadata 10,2.
                if (metadata.IsExactNumericType && 0 != m_precision)
                {
                    metadata.Precision = m_precision;
                    metadata.Scale = m_scale;
                }
                else if (metadata.IsCharacterOrBinaryType && 0 < m_size)
                {
                    metadata.LengthOrIntervalPrecision = m_size;
                }
                return metadata;
            }
        }

        /// <summary>
        /// Gets the value as the CLR type that <see cref="TypeMetadata"/> describes. Null and
        /// DBNull stay as they are.
        /// </summary>
        internal object ValueAsDbType
        {
            get
            {
                object value = m_value;
                // Null and DBNull are returned before any conversion, so no case below has to
                // handle them.
                if (null == value || DBNull.Value == value)
                {
                    return value;
                }

                DbType dbType = EffectiveDbType;
                switch (dbType)
                {
                    case DbType.AnsiString:
                    case DbType.AnsiStringFixedLength:
                    case DbType.String:
                    case DbType.StringFixedLength:
                    case DbType.Xml:
                        // Convert.ToString on a char[] would return the array's type name, so the
                        // characters are joined into a string instead.
                        if (value is char[])
                        {
                            return new string((char[])value);
                        }
                        return System.Convert.ToString(value, CultureInfo.InvariantCulture);

                    // Each Convert call parses strings and converts other IConvertible values;
                    // "12" as Int32 gives 12, while 300 as Byte throws OverflowException and a
                    // non-numeric string throws FormatException.
                    case DbType.Boolean:
                        return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    case DbType.Byte:
                        return System.Convert.ToByte(value, CultureInfo.InvariantCulture);
                    case DbType.SByte:
                        return System.Convert.ToSByte(value, CultureInfo.InvariantCulture);
                    case DbType.Int16:
                        return System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
                    case DbType.UInt16:
                        return System.Convert.ToUInt16(value, CultureInfo.InvariantCulture);
                    case DbType.Int32:
                        return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case DbType.UInt32:
                        return System.Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                    case DbType.Int64:
                        return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case DbType.UInt64:
                        return System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                    case DbType.Single:
                        return System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    case DbType.Double:
                        return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case DbType.Currency:
                    case DbType.Decimal:
                    case DbType.VarNumeric:
                        return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);

                    case DbType.Date:
                    case DbType.Time:
                    case DbType.DateTime:
                    case DbType.DateTime2:
                        // DateTimeOffset is not IConvertible, so Convert.ToDateTime would throw;
                        // its DateTime part keeps the clock time, drops the offset and has Kind
                        // Unspecified.
                        if (value is DateTimeOffset)
                        {
                            return ((DateTimeOffset)value).DateTime;
                        }
                        return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);

                    case DbType.DateTimeOffset:
                        if (value is DateTime)
                        {
                            // The offset comes from the DateTime's Kind: zero for Utc, and the
                            // local offset for Local or Unspecified.
                            return new DateTimeOffset((DateTime)value);
                        }
                        if (value is string)
                        {
                            return DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture);
                        }
                        // Any other value, such as a DateTimeOffset, is passed on unchanged.
                        return value;

                    case DbType.Guid:
                        if (value is string)
                        {
                            // A malformed string throws FormatException, and a byte array that is
                            // not 16 bytes long throws ArgumentException.
                            return new Guid((string)value);
                        }
                        if (value is byte[])
                        {
                            return new Guid((byte[])value);
                        }
                        return value;

                    default:
                        // Binary and the interval types (whose TimeSpan values the command
                        // converts before) pass unchanged.
                        return value;
                }
            }
        }

        /// <summary>
        /// The DbType, where Object stands for the type of the value.
        /// </summary>
        private DbType EffectiveDbType
        {
            get
            {
                DbType dbType = DbType;
                // InferDbType never returns Object, so a single step resolves it.
                return DbType.Object == dbType ? InferDbType(m_value) : dbType;
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override void ResetDbType()
        {
            // Both fields are cleared together, so the next DbType read infers the type from the
            // value again.
            m_isTypeSet = false;
            m_dbType = DbType.String;
            OnChanged();
        }

        /// <summary>
        /// Creates a copy of the parameter.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Raises <see cref="Changed"/>.
        /// </summary>
        private void OnChanged()
        {
            // The delegate is copied to a local, so a handler removed between the null check and
            // the call cannot cause a null invocation.
            ChangedEventHandler handler = Changed;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The type a value stands for when no DbType was set; null gives String.
        /// </summary>
        private static DbType InferDbType(object value)
        {
            // Null and DBNull infer String. A single char infers StringFixedLength, which then
            // maps to SqlType Char.
            if (null == value || DBNull.Value == value || value is string || value is char[])
            {
                return DbType.String;
            }
            if (value is char)
            {
                return DbType.StringFixedLength;
            }

            // Enums report the TypeCode of their underlying type, so an int-based enum value
            // infers Int32 and converts through Convert.ToInt32.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    return DbType.Boolean;
                case TypeCode.Byte:
                    return DbType.Byte;
                case TypeCode.SByte:
                    return DbType.SByte;
                case TypeCode.Int16:
                    return DbType.Int16;
                case TypeCode.UInt16:
                    return DbType.UInt16;
                case TypeCode.Int32:
                    return DbType.Int32;
                case TypeCode.UInt32:
                    return DbType.UInt32;
                case TypeCode.Int64:
                    return DbType.Int64;
                case TypeCode.UInt64:
                    return DbType.UInt64;
                case TypeCode.Single:
                    return DbType.Single;
                case TypeCode.Double:
                    return DbType.Double;
                case TypeCode.Decimal:
                    return DbType.Decimal;
                case TypeCode.DateTime:
                    return DbType.DateTime;
            }

            // These types have TypeCode.Object, so they are tested by type after the switch.
            if (value is DateTimeOffset)
            {
                return DbType.DateTimeOffset;
            }
            if (value is byte[])
            {
                return DbType.Binary;
            }
            if (value is Guid)
            {
                return DbType.Guid;
            }
            // Gives the day-to-second interval code cast to DbType, which GetSqlType passes
            // through unchanged.
            if (value is TimeSpan || value is DSITimeSpan)
            {
                return (DbType)SqlType.Interval_Day_To_Second;
            }
            if (value is DSIMonthSpan)
            {
                return (DbType)SqlType.Interval_Year_To_Month;
            }
            // Any other object falls back to String, and ValueAsDbType then sends it as its
            // ToString text.
            return DbType.String;
        }

        /// <summary>
        /// The SQL type of a DbType; 101 to 113 are the interval types.
        /// </summary>
        private static SqlType GetSqlType(DbType dbType)
        {
            // Interval codes are checked first because the switch below has no case for them and
            // would map them to VarChar.
            if (TypeUtilities.IsIntervalType((SqlType)dbType))
            {
                return (SqlType)dbType;
            }

            // AnsiString, String, Xml and Object fall to the VarChar default, while the unsigned
            // types share the SqlType of their signed widths.
            switch (dbType)
            {
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return SqlType.Char;
                case DbType.Binary:
                    return SqlType.VarBinary;
                case DbType.Boolean:
                    return SqlType.Bit;
                case DbType.Byte:
                case DbType.SByte:
                    return SqlType.TinyInt;
                case DbType.Int16:
                case DbType.UInt16:
                    return SqlType.SmallInt;
                case DbType.Int32:
                case DbType.UInt32:
                    return SqlType.Integer;
                case DbType.Int64:
                case DbType.UInt64:
                    return SqlType.BigInt;
                case DbType.Single:
                    return SqlType.Real;
                case DbType.Double:
                    return SqlType.Double;
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return SqlType.Numeric;
                case DbType.Date:
                    return SqlType.Type_Date;
                case DbType.Time:
                    return SqlType.Type_Time;
                case DbType.DateTime:
                case DbType.DateTime2:
                    return SqlType.Type_Timestamp;
                case DbType.DateTimeOffset:
                    return SqlType.DateTimeOffset;
                case DbType.Guid:
                    return SqlType.Guid;
                default:
                    return SqlType.VarChar;
            }
        }

        /// <summary>
        /// False for the unsigned integer types, whose values hold the unsigned CLR types.
        /// </summary>
        private static bool IsSigned(DbType dbType)
        {
            // Byte counts as unsigned and SByte as signed, because of their CLR ranges.
            switch (dbType)
            {
                case DbType.Byte:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                    return false;
                default:
                    return true;
            }
        }

        #endregion
    }
}
