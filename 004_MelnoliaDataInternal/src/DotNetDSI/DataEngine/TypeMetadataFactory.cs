using System;
using System.Runtime.InteropServices;

using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    using Int32 = System.Int32;

    /// <summary>
    /// Maps SqlType values to TypeMetadata. Values it does not know are passed to the virtual
    /// CreateCustomTypeMetadata on Instance.
    /// </summary>
    [ComVisible(false)]
    public class TypeMetadataFactory
    {
        /// <summary>
        /// An instance of the DataEngine.TypeMetadataFactory (or derived class).
        /// </summary>
        /// <remarks>
        /// All access to this instance must guarantee thread safety.
        /// </remarks>
        public static TypeMetadataFactory Instance { get; set; }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type described by the metadata</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public static TypeMetadata CreateTypeMetadata(SqlType type)
        {
            // Types not created here, and types that reach the default branch, go through
            // Instance. Instance must be set first, or the call throws.
            return CreateTypeMetadata(type, TypeMetadata.SourceType.DSII);
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type described by the metadata</param>
        /// <parm name="source">the source of the type</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public static TypeMetadata CreateTypeMetadata(SqlType type, TypeMetadata.SourceType source)
        {
            // Numeric types are built as signed. All other listed types are built unsigned.
            switch (type)
            {
                case SqlType.BigInt: // signed assumed
                case SqlType.Integer: // signed assumed
                case SqlType.SmallInt: // signed assumed
                case SqlType.TinyInt: // signed assumed
                case SqlType.Float: // signed assumed
                case SqlType.Real: // signed assumed
                case SqlType.Double: // signed assumed
                case SqlType.Numeric: // signed assumed
                case SqlType.Decimal: // signed assumed
                    {
                        return CreateTypeMetadata(type, true, source);
                    }

                case SqlType.WChar:
                case SqlType.WVarChar:
                case SqlType.WLongVarChar:
                case SqlType.Bit:
                case SqlType.Binary:
                case SqlType.VarBinary:
                case SqlType.LongVarBinary:
                case SqlType.Char:
                case SqlType.VarChar:
                case SqlType.LongVarChar:
                case SqlType.Guid:
                case SqlType.DateTime:
                case SqlType.Type_Date:
                case SqlType.Type_Time:
                case SqlType.Type_Timestamp:
                case SqlType.DateTimeOffset:

                case SqlType.Interval_Year:
                case SqlType.Interval_Year_To_Month:
                case SqlType.Interval_Month:

                case SqlType.Interval_Day:
                case SqlType.Interval_Day_To_Hour:
                case SqlType.Interval_Day_To_Minute:
                case SqlType.Interval_Day_To_Second:
                case SqlType.Interval_Hour:
                case SqlType.Interval_Hour_To_Minute:
                case SqlType.Interval_Hour_To_Second:
                case SqlType.Interval_Minute:
                case SqlType.Interval_Minute_To_Second:
                case SqlType.Interval_Second:
                    {
                        return CreateTypeMetadata(type, false, source);
                    }

                default:
                    {
                        // For an unlisted type, a null from the custom hook throws an invalid-type
                        // exception.
                        TypeMetadata typeMetadata = Instance.CreateCustomTypeMetadata((UInt16)type, source);

                        if (null == typeMetadata)
                        {
                            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
                        }

                        return typeMetadata;
                    }
            }
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type described by the metadata</param>
        /// <param name="isSigned">true if the type is signed</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public static TypeMetadata CreateTypeMetadata(SqlType type, Boolean isSigned)
        {
            return CreateTypeMetadata(type, isSigned, TypeMetadata.SourceType.DSII);
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type described by the metadata</param>
        /// <param name="isSigned">true if the type is signed</param>
        /// <parm name="source">the source of the type</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public static TypeMetadata CreateTypeMetadata(SqlType type, Boolean isSigned, TypeMetadata.SourceType source)
        {
            // DateTime is rejected below, and the Type_Time and Type_Timestamp values depend on
            // the source.
            switch (type)
            {
                case SqlType.BigInt:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_BIGINT, 0, 0, 0, isSigned, source);
                    }

                case SqlType.Binary:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_BINARY, 0, 0, 0, source);
                    }

                case SqlType.Bit:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_BIT, 0, 0, 0, source);
                    }

                case SqlType.Char:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_CHAR, 0, 0, 0, source);
                    }

                case SqlType.Decimal:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_DECIMAL, 38, 0, 38, source);
                    }

                case SqlType.Double:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_DOUBLE, 15, 0, 15, source);
                    }

                case SqlType.Float:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_FLOAT, 15, 0, 15, source);
                    }

                case SqlType.Guid:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_GUID, 36, 0, 36, source);
                    }

                case SqlType.Integer:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTEGER, 0, 0, 0, isSigned, source);
                    }

                case SqlType.Interval_Day:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_DAY, 0, 0, 2, source);
                    }

                case SqlType.Interval_Day_To_Hour:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_DAY_TO_HOUR, 0, 0, 2, source);
                    }

                case SqlType.Interval_Day_To_Minute:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_DAY_TO_MINUTE, 0, 0, 2, source);
                    }

                case SqlType.Interval_Day_To_Second:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_DAY_TO_SECOND, 6, 6, 2, source);
                    }

                case SqlType.Interval_Hour:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_HOUR, 0, 0, 2, source);
                    }

                case SqlType.Interval_Hour_To_Minute:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_HOUR_TO_MINUTE, 0, 0, 2, source);
                    }

                case SqlType.Interval_Hour_To_Second:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_HOUR_TO_SECOND, 6, 6, 2, source);
                    }

                case SqlType.Interval_Minute:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_MINUTE, 0, 0, 2, source);
                    }

                case SqlType.Interval_Minute_To_Second:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_MINUTE_TO_SECOND, 6, 6, 2, source);
                    }

                case SqlType.Interval_Month:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_MONTH, 0, 0, 2, source);
                    }

                case SqlType.Interval_Second:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_SECOND, 6, 6, 2, source);
                    }

                case SqlType.Interval_Year:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_YEAR, 0, 0, 2, source);
                    }

                case SqlType.Interval_Year_To_Month:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_INTERVAL_YEAR_TO_MONTH, 0, 0, 2, source);
                    }

                case SqlType.LongVarBinary:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_LONGVARBINARY, 0, 0, 0, source);
                    }

                case SqlType.LongVarChar:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_LONGVARCHAR, 0, 0, 0, source);
                    }

                case SqlType.Numeric:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_NUMERIC, 38, 0, 38, source);
                    }

                case SqlType.Real:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_REAL, 7, 0, 7, source);
                    }

                case SqlType.SmallInt:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_SMALLINT, 0, 0, 0, isSigned, source);
                    }

                case SqlType.TinyInt:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_TINYINT, 0, 0, 0, isSigned, source);
                    }

                case SqlType.Type_Date:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_TYPE_DATE, 8, 0, 8, source);
                    }

                case SqlType.Type_Time:
                    {
                        // Metadata that comes from the application gets different numeric values
                        // than metadata from the data source, here 7,0,0 against 0,0,0.
                        if (source == TypeMetadata.SourceType.Application)
                        {
                            return new TypeMetadata(type, TypeMetadata.TN_TYPE_TIME, 7, 0, 0, source);
                        }

                        return new TypeMetadata(type, TypeMetadata.TN_TYPE_TIME, 0, 0, 0, source);
                    }

                case SqlType.Type_Timestamp:
                    {
                        // Metadata from the application gets 7,0,0, while metadata from the data
                        // source gets 6,6,0.
                        if (source == TypeMetadata.SourceType.Application)
                        {
                            return new TypeMetadata(type, TypeMetadata.TN_TYPE_TIMESTAMP, 7, 0, 0, source);
                        }

                        return new TypeMetadata(type, TypeMetadata.TN_TYPE_TIMESTAMP, 6, 6, 0, source);
                    }

                case SqlType.DateTimeOffset:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_DATETIMEOFFSET, 6, 6, 0, source);
                    }

                case SqlType.VarBinary:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_VARBINARY, 0, 0, 0, source);
                    }

                case SqlType.VarChar:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_VARCHAR, 0, 0, 0, source);
                    }

                case SqlType.WChar:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_WCHAR, 0, 0, 0, source);
                    }

                case SqlType.WLongVarChar:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_WLONGVARCHAR, 0, 0, 0, source);
                    }

                case SqlType.WVarChar:
                    {
                        return new TypeMetadata(type, TypeMetadata.TN_WVARCHAR, 0, 0, 0, source);
                    }

                // Plain DateTime is never built here and always throws.
                case SqlType.DateTime:
                    {
                        throw ExceptionBuilder.CreateException(Resources.INVALID_SQL_DATETIME);
                    }

                default:
                    {
                        TypeMetadata typeMetadata = Instance.CreateCustomTypeMetadata((UInt16)type, isSigned, source);

                        if (null == typeMetadata)
                        {
                            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
                        }

                        return typeMetadata;
                    }
            }
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public TypeMetadata CreateTypeMetadata(Int32 type)
        {
            // Values in the Int16 range that name a SqlType member use the built-in mapping.
            // Otherwise values from 0 to 65535 go to the custom hook, so 40000 is custom. Anything
            // else, such as -5 when it is not an enum member, throws.
            if (type >= (Int16.MinValue) && type <= (Int16.MaxValue) && Enum.IsDefined(typeof (SqlType), (Int16)(type)))
            {
                return CreateTypeMetadata((SqlType)(Int16)(type), TypeMetadata.SourceType.DSII);
            }

            if (type >= (UInt16.MinValue) && type <= (UInt16.MaxValue))
            {
                TypeMetadata typeMetadata = CreateCustomTypeMetadata((UInt16)type, TypeMetadata.SourceType.DSII);

                if (null != typeMetadata)
                {
                    return typeMetadata;
                }
            }

            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <param name="source">the source of the type</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public TypeMetadata CreateTypeMetadata(Int32 type, TypeMetadata.SourceType source)
        {
            if (type >= (Int16.MinValue) && type <= (Int16.MaxValue) && Enum.IsDefined(typeof (SqlType), (Int16)(type)))
            {
                return CreateTypeMetadata((SqlType)(Int16)(type), source);
            }

            if (type >= (UInt16.MinValue) && type <= (UInt16.MaxValue))
            {
                TypeMetadata typeMetadata = CreateCustomTypeMetadata((UInt16)type, source);

                if (null != typeMetadata)
                {
                    return typeMetadata;
                }
            }

            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <param name="isSigned">true if the type is signed (if the type allows specification of unsigned)</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public TypeMetadata CreateTypeMetadata(Int32 type, Boolean isSigned)
        {
            if (type >= (Int16.MinValue) && type <= (Int16.MaxValue) && Enum.IsDefined(typeof (SqlType), (Int16)(type)))
            {
                return CreateTypeMetadata((SqlType)(Int16)(type), isSigned, TypeMetadata.SourceType.DSII);
            }

            if (type >= (UInt16.MinValue) && type <= (UInt16.MaxValue))
            {
                TypeMetadata typeMetadata = CreateCustomTypeMetadata((UInt16)type, isSigned, TypeMetadata.SourceType.DSII);

                if (null != typeMetadata)
                {
                    return typeMetadata;
                }
            }

            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
        }

        /// <summary>
        /// Returns a type metadata object for the type specified.
        /// </summary>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <param name="isSigned">true if the type is signed (if the type allows specification of unsigned)</param>
        /// <param name="source">the source of the type</param>
        /// <returns>type metadata object</returns>
        /// <exception cref="System.Exception">type is not supported</exception>
        public TypeMetadata CreateTypeMetadata(Int32 type, Boolean isSigned, TypeMetadata.SourceType source)
        {
            if (type >= (Int16.MinValue) && type <= (Int16.MaxValue) && Enum.IsDefined(typeof (SqlType), (Int16)(type)))
            {
                return CreateTypeMetadata((SqlType)(Int16)(type), isSigned, source);
            }

            if (type >= (UInt16.MinValue) && type <= (UInt16.MaxValue))
            {
                TypeMetadata typeMetadata = CreateCustomTypeMetadata((UInt16)type, isSigned, source);

                if (null != typeMetadata)
                {
                    return typeMetadata;
                }
            }

            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
        }

        /// <summary>
        /// Creates a type metadata object for the type specified.
        /// </summary>
        /// <remarks>
        /// Does nothing in the DSI Core implementation of this class.
        /// Returns null if the type passed in is not defined.
        /// </remarks>
        /// <remarks>
        /// From Documentation:
        /// Implementing DSIs should use type values of [-32768, 65535].
        /// Of this range, values of [-32768, 32767] are available for use as they map directly to SQLType enum values.
        /// Values of [32768, 65535] may not yet be defined, and may therefore be freely used by the DSI.
        /// </remarks>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <param name="source">the source of the type</param>
        /// <returns>type metadata object, or null if this function cannot create the type</returns>
        protected virtual TypeMetadata CreateCustomTypeMetadata(UInt16 type, TypeMetadata.SourceType source)
        {
            // NOTE: not reachable in DSI Core; just making sure nothing is created with this base
            return null;
        }

        /// <summary>
        /// Creates a type metadata object for the type specified.
        /// </summary>
        /// <remarks>
        /// Does nothing in the DSI Core implementation of this class.
        /// Returns null if the type passed in is not defined.
        /// </remarks>
        /// <remarks>
        /// From Documentation:
        /// Implementing DSIs should use type values of [-32768, 65535].
        /// Of this range, values of [-32768, 32767] are available for use as they map directly to SQLType enum values.
        /// Values of [32768, 65535] may not yet be defined, and may therefore be freely used by the DSI.
        /// </remarks>
        /// <param name="type">the type (or just number) described by the metadata</param>
        /// <param name="source">the source of the type</param>
        /// <param name="isSigned">true if the type is signed</param>
        /// <returns>type metadata object, or null if this function cannot create the type</returns>
        protected virtual TypeMetadata CreateCustomTypeMetadata(UInt16 type, Boolean isSigned, TypeMetadata.SourceType source)
        {
            // NOTE: not reachable in DSI Core; just making sure nothing is created with this base
            return null;
        }
    }
}
