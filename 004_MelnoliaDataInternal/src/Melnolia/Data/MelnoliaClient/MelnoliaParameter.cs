using System;
using System.Data;
using System.Data.Common;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DataEngine;

namespace Melnolia.Data.MelnoliaClient {

/// <summary>
/// MelnoliaParameter implements the <see cref="DbParameter"/> class, which allows
/// for an individual parameter to be passed to a database call, with type safety.
/// </summary>
public sealed class MelnoliaParameter : SParameter {

    /// <summary>
    /// Installs the type metadata factory only if none is set yet, so a factory already registered
    /// stays in place.
    /// </summary>
    static MelnoliaParameter() {
        if (TypeMetadataFactory.Instance == null)
            TypeMetadataFactory.Instance = VTypeMetadataFactory.Instance;
    }

    MelnoliaType m_type;

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaParameter"/> class.
    /// </summary>
    public MelnoliaParameter() {}

    /// <summary>
    /// Constructs one parameter from another (copy constructor).
    /// </summary>
    /// <param name="vp">The original parameter.</param>
    public MelnoliaParameter(MelnoliaParameter vp) : base(vp) {
        m_type = vp.m_type;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaParameter"/> class with
    /// a given parameter name and MelnoliaType.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="type">One of the <see cref="MelnoliaType"/> values.</param>
    public MelnoliaParameter(string name, MelnoliaType type) : this(name, type, null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaParameter"/> class with
    /// a parameter name and an <c>Object</c> value.  The MelnoliaType of the
    /// parameter is inferred from the given value.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="value">An <c>Object</c> that is the value of the parameter.</param>
    public MelnoliaParameter(string name, object value) : this(name, GetMelnoliaType(value), value is DbType ? null : value ) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaParameter"/> class with
    /// a parameter name, a <see cref="MelnoliaType"/>, size, source column name, and the
    /// value of the parameter.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="type">One of the <see cref="MelnoliaType"/> values.</param>
    /// <param name="value">An <c>Object</c> that is the value of the parameter.</param>
    public MelnoliaParameter(string name, MelnoliaType type, object value) {
        // Setting Type also sets DbType, and Value is assigned after both.
        ParameterName = NormalizeParameterName(name);
        Type = type;
        Value = value;
    }

    /// <summary>
    /// Gets or sets the MelnoliaType of the parameter.
    /// </summary>
    public MelnoliaType Type {
        get {
            return m_type;
        }
        // Setting Type always overwrites DbType with its mapped value.
        set {
            m_type = value;
            DbType = DbTypeFromMelnoliaType(value);
        }
    }

    public override string ParameterName {
        get { return base.ParameterName; }
        set { base.ParameterName = NormalizeParameterName(value); }
    }

    public override object Clone() {
        return new MelnoliaParameter(this);
    }
    
    internal static string NormalizeParameterName(string name) {
        // Strips a single leading @ or : so that "@id", ":id" and "id" all name the same
        // parameter. Only one character is removed: "@@id" becomes "@id". A null name stays null.
        if (name != null && (name.StartsWith("@") || name.StartsWith(":"))) {
            name = name.Remove(0, 1);
        }
        return name;
    }

    private static DbType DbTypeFromMelnoliaType(MelnoliaType value) {
        switch (value) {
            case MelnoliaType.BigInt:
                return DbType.Int64;
            case MelnoliaType.Binary:
            case MelnoliaType.VarBinary:
            case MelnoliaType.LongVarBinary:
                return DbType.Binary;
            case MelnoliaType.Bit:
                return DbType.Boolean;
            case MelnoliaType.Char:
                return DbType.StringFixedLength;
            case MelnoliaType.LongVarChar:
            case MelnoliaType.VarChar:
                return DbType.String;
            case MelnoliaType.DateTime:
                return DbType.DateTime;
            case MelnoliaType.Date:
                return DbType.Date;
            case MelnoliaType.Double:
                return DbType.Double;
            case MelnoliaType.IntervalDay:
                // The interval types map to numeric codes outside the defined DbType members, 101
                // to 113. IsInterval-style code elsewhere must use these same numbers.
                return (DbType)103;
            case MelnoliaType.IntervalDayToHour:
                return (DbType)108;
            case MelnoliaType.IntervalDayToMinute:
                return (DbType)109;
            case MelnoliaType.IntervalDayToSecond:
                return (DbType)110;
            case MelnoliaType.IntervalHour:
                return (DbType)104;
            case MelnoliaType.IntervalHourToMinute:
                return (DbType)111;
            case MelnoliaType.IntervalHourToSecond:
                return (DbType)112;
            case MelnoliaType.IntervalMinute:
                return (DbType)105;
            case MelnoliaType.IntervalMinuteToSecond:
                return (DbType)113;
            case MelnoliaType.IntervalMonth:
                return (DbType)102;
            case MelnoliaType.IntervalSecond:
                return (DbType)106;
            case MelnoliaType.IntervalYear:
                return (DbType)101;
            case MelnoliaType.IntervalYearToMonth:
                return (DbType)107;
            case MelnoliaType.Numeric:
                return DbType.Decimal;
            case MelnoliaType.Time:
                return DbType.Time;
            // Timestamp and DateTime share DbType.DateTime, so converting the DbType back cannot
            // tell them apart.
            case MelnoliaType.Timestamp:
                return DbType.DateTime;
            case MelnoliaType.TimeTz:
            case MelnoliaType.TimestampTz:
                return DbType.DateTimeOffset;
            case MelnoliaType.Undefined:
            default:
                return DbType.Object;
        }
    }

    private static MelnoliaType GetMelnoliaType(object value) {
        // A null value gives VarChar as the default type.
        if (value == null) {
            return MelnoliaType.VarChar;
        }
        else if (value is DbType) {
            // A DbType passed as the value selects the type only; the constructor then stores a
            // null value.
            DbType dbType = (DbType)value;

            switch (dbType) {
                case DbType.AnsiString:
                case DbType.String:
                    return MelnoliaType.VarChar;
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return MelnoliaType.Char;
                case DbType.Binary:
                    return MelnoliaType.Binary;
                case DbType.Boolean:
                    return MelnoliaType.Bit;
                case DbType.Byte:
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                case DbType.SByte:
                case DbType.UInt16:
                case DbType.UInt32:
                    // UInt64 is not listed here and so falls to VarChar, whereas a boxed ulong
                    // value maps to BigInt below.
                    return MelnoliaType.BigInt;
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return MelnoliaType.Numeric;
                case DbType.Double:
                case DbType.Single:
                    return MelnoliaType.Double;
                case DbType.Date:
                    return MelnoliaType.Date;
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    // DateTimeOffset maps to DateTime here, while the reverse mapping gives
                    // TimestampTz's DbType.DateTimeOffset.
                    return MelnoliaType.DateTime;
                case DbType.Time:
                    return MelnoliaType.Time;
                default:
                    return MelnoliaType.VarChar;
            }
        }
        else if (value is byte || value is sbyte || value is short || value is ushort ||
                value is int || value is uint || value is long || value is ulong) {
            return MelnoliaType.BigInt;
        } else if (value is float || value is double) {
            return MelnoliaType.Double;
        } else if (value is decimal) {
            return MelnoliaType.Numeric;
        } else if (value is DateTime || value is DateTimeOffset) {
            return MelnoliaType.DateTime;
        } else if (value is byte[]) {
            return MelnoliaType.VarBinary;
        } else if (value is TimeSpan) {
            // TimeSpan maps to a day-to-second interval.
            return MelnoliaType.IntervalDayToSecond;
        } else if (value is bool) {
            return MelnoliaType.Bit;
        } else {
            return MelnoliaType.VarChar;
        }
    }
}
}
