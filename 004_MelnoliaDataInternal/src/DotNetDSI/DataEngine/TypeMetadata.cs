using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Used to represent column metadata, as well as parameter metadata for bound parameters.
    /// </summary>
    [ComVisible(false)]
    public class TypeMetadata : IEquatable<TypeMetadata>, ICloneable
    {
        //////////////////////////////
        // Constant Values
        //////////////////////////////
        #region Constant Values

        // This region contains a set of constant values which specify common types.

        internal static readonly string TN_BIGINT = "SQL_BIGINT";
        /// <summary>
        /// These names match the client SQL type names one for one, e.g. TN_BIGINT is "SQL_BIGINT".
        /// </summary>
        internal static readonly string TN_BINARY = "SQL_BINARY";
        internal static readonly string TN_BIT = "SQL_BIT";
        internal static readonly string TN_CHAR = "SQL_CHAR";
        internal static readonly string TN_DATE = "SQL_DATE";
        internal static readonly string TN_DECIMAL = "SQL_DECIMAL";
        internal static readonly string TN_DOUBLE = "SQL_DOUBLE";
        internal static readonly string TN_FLOAT = "SQL_FLOAT";
        internal static readonly string TN_GUID = "SQL_GUID";
        internal static readonly string TN_INTEGER = "SQL_INTEGER";
        internal static readonly string TN_INTERVAL_DAY = "SQL_INTERVAL_DAY";
        internal static readonly string TN_INTERVAL_DAY_TO_HOUR = "SQL_INTERVAL_DAY_TO_HOUR";
        internal static readonly string TN_INTERVAL_DAY_TO_MINUTE = "SQL_INTERVAL_DAY_TO_MINUTE";
        internal static readonly string TN_INTERVAL_DAY_TO_SECOND = "SQL_INTERVAL_DAY_TO_SECOND";
        internal static readonly string TN_INTERVAL_HOUR = "SQL_INTERVAL_HOUR";
        internal static readonly string TN_INTERVAL_HOUR_TO_MINUTE = "SQL_INTERVAL_HOUR_TO_MINUTE";
        internal static readonly string TN_INTERVAL_HOUR_TO_SECOND = "SQL_INTERVAL_HOUR_TO_SECOND";
        internal static readonly string TN_INTERVAL_MINUTE = "SQL_INTERVAL_MINUTE";
        internal static readonly string TN_INTERVAL_MINUTE_TO_SECOND = "SQL_INTERVAL_MINUTE_TO_SECOND";
        internal static readonly string TN_INTERVAL_MONTH = "SQL_INTERVAL_MONTH";
        internal static readonly string TN_INTERVAL_SECOND = "SQL_INTERVAL_SECOND";
        internal static readonly string TN_INTERVAL_YEAR = "SQL_INTERVAL_YEAR";
        internal static readonly string TN_INTERVAL_YEAR_TO_MONTH = "SQL_INTERVAL_YEAR_TO_MONTH";
        internal static readonly string TN_LONGVARBINARY = "SQL_LONGVARBINARY";
        internal static readonly string TN_LONGVARCHAR = "SQL_LONGVARCHAR";
        internal static readonly string TN_NUMERIC = "SQL_NUMERIC";
        internal static readonly string TN_REAL = "SQL_REAL";
        internal static readonly string TN_SMALLINT = "SQL_SMALLINT";
        internal static readonly string TN_TIME = "SQL_TIME";
        internal static readonly string TN_TIMESTAMP = "SQL_TIMESTAMP";
        internal static readonly string TN_TINYINT = "SQL_TINYINT";
        internal static readonly string TN_TYPE_DATE = "SQL_TYPE_DATE";
        internal static readonly string TN_TYPE_TIME = "SQL_TYPE_TIME";
        internal static readonly string TN_TYPE_TIMESTAMP = "SQL_TYPE_TIMESTAMP";
        internal static readonly string TN_DATETIMEOFFSET = "SQL_DATETIMEOFFSET";
        internal static readonly string TN_VARBINARY = "SQL_VARBINARY";
        internal static readonly string TN_VARCHAR = "SQL_VARCHAR";
        internal static readonly string TN_WCHAR = "SQL_WCHAR";
        internal static readonly string TN_WLONGVARCHAR = "SQL_WLONGVARCHAR";
        internal static readonly string TN_WVARCHAR = "SQL_WVARCHAR";

        #endregion

        /// <summary>
        /// This identifies where the TypeMetadata came from (ID of 1 means user application, 0 means DSII). The default value is 0.
        /// </summary>
        public enum SourceType
        {
            /// <summary>
            /// DSII is the first member, so it is the enum's default value.
            /// </summary>
            DSII,
            Application,
            /// <summary>
            /// The type as the server sends and receives it on the wire.
            /// </summary>
            Wire
        }

        /////////////////////////////
        // Type Maps
        /////////////////////////////
        #region Type Maps

        // Helper Maps

        // These client to TDW maps are used only when the TDW type is not explicitly specified in the type metadata. 
        // They will operate on the client's SQL type (internal C type) to lookup its corresponding TDW_SQL_TYPE value. 
        // Signed refers to the signedness of the original native data type (unsigned native integer types will be promoted).
        internal static readonly Dictionary<SqlType, TDWType> s_SignedTypeMap = new Dictionary<SqlType, TDWType>(SqlTypeComparator.Default)
                                                                  {
            { TypeConstants.SQL_BIGINT,    TDWType.SBigInt},
            { TypeConstants.SQL_BINARY,    TDWType.Binary },
            { TypeConstants.SQL_BIT,       TDWType.Bit },
            { TypeConstants.SQL_CHAR,      TDWType.Char },
            { TypeConstants.SQL_DECIMAL,   TDWType.Decimal },
            { TypeConstants.SQL_DOUBLE,    TDWType.Double },
            { TypeConstants.SQL_FLOAT,     TDWType.Float },
            { TypeConstants.SQL_GUID,      TDWType.Guid },
            { TypeConstants.SQL_INTEGER,   TDWType.SInteger },
            { TypeConstants.SQL_INTERVAL_DAY, TDWType.Interval_Day },
            { TypeConstants.SQL_INTERVAL_DAY_TO_HOUR, TDWType.Interval_Day_To_Hour },
            { TypeConstants.SQL_INTERVAL_DAY_TO_MINUTE, TDWType.Interval_Day_To_Minute },
            { TypeConstants.SQL_INTERVAL_DAY_TO_SECOND, TDWType.Interval_Day_To_Second },
            { TypeConstants.SQL_INTERVAL_HOUR, TDWType.Interval_Hour },
            { TypeConstants.SQL_INTERVAL_HOUR_TO_MINUTE, TDWType.Interval_Hour_To_Minute },
            { TypeConstants.SQL_INTERVAL_HOUR_TO_SECOND, TDWType.Interval_Hour_To_Second },
            { TypeConstants.SQL_INTERVAL_MINUTE, TDWType.Interval_Minute },
            { TypeConstants.SQL_INTERVAL_MINUTE_TO_SECOND, TDWType.Interval_Minute_To_Second },
            { TypeConstants.SQL_INTERVAL_MONTH, TDWType.Interval_Month },
            { TypeConstants.SQL_INTERVAL_SECOND, TDWType.Interval_Second },
            { TypeConstants.SQL_INTERVAL_YEAR, TDWType.Interval_Year },
            { TypeConstants.SQL_INTERVAL_YEAR_TO_MONTH, TDWType.Interval_Year_To_Month },
            { TypeConstants.SQL_LONGVARBINARY, TDWType.LongVarBinary },
            { TypeConstants.SQL_LONGVARCHAR, TDWType.LongVarChar },
            { TypeConstants.SQL_NUMERIC,   TDWType.Numeric },
            { TypeConstants.SQL_REAL,      TDWType.Real },
            { TypeConstants.SQL_SMALLINT,  TDWType.SSmallInt },
            { TypeConstants.SQL_TINYINT,   TDWType.STinyInt },
            { TypeConstants.SQL_TYPE_DATE, TDWType.Type_Date },
            { TypeConstants.SQL_TYPE_TIME, TDWType.Type_Time },
            { TypeConstants.SQL_TYPE_TIMESTAMP, TDWType.Type_Timestamp },
            { TypeConstants.SQL_DATETIMEOFFSET, TDWType.DateTimeOffset },
            { TypeConstants.SQL_VARBINARY, TDWType.VarBinary },
            { TypeConstants.SQL_VARCHAR,   TDWType.VarChar },
            { TypeConstants.SQL_WCHAR, TDWType.WChar },
            { TypeConstants.SQL_WLONGVARCHAR, TDWType.WLongVarChar },
            { TypeConstants.SQL_WVARCHAR, TDWType.WVarChar }
        };

        /// <summary>
        /// Differs from the signed map only for BIGINT, INTEGER, SMALLINT and TINYINT, which map to
        /// their unsigned engine types; every other client type maps the same way in both maps.
        /// </summary>
        internal static readonly Dictionary<SqlType, TDWType> s_UnsignedTypeMap = new Dictionary<SqlType, TDWType>(SqlTypeComparator.Default)
                                                                    {
            { TypeConstants.SQL_BIGINT,    TDWType.UBigInt},
            { TypeConstants.SQL_BINARY,    TDWType.Binary },
            { TypeConstants.SQL_BIT,       TDWType.Bit },
            { TypeConstants.SQL_CHAR,      TDWType.Char },
            { TypeConstants.SQL_DECIMAL,   TDWType.Decimal },
            { TypeConstants.SQL_DOUBLE,    TDWType.Double },
            { TypeConstants.SQL_FLOAT,     TDWType.Float },
            { TypeConstants.SQL_GUID,      TDWType.Guid },
            { TypeConstants.SQL_INTEGER,   TDWType.UInteger},
            { TypeConstants.SQL_INTERVAL_DAY, TDWType.Interval_Day },
            { TypeConstants.SQL_INTERVAL_DAY_TO_HOUR, TDWType.Interval_Day_To_Hour },
            { TypeConstants.SQL_INTERVAL_DAY_TO_MINUTE, TDWType.Interval_Day_To_Minute },
            { TypeConstants.SQL_INTERVAL_DAY_TO_SECOND, TDWType.Interval_Day_To_Second },
            { TypeConstants.SQL_INTERVAL_HOUR, TDWType.Interval_Hour },
            { TypeConstants.SQL_INTERVAL_HOUR_TO_MINUTE, TDWType.Interval_Hour_To_Minute },
            { TypeConstants.SQL_INTERVAL_HOUR_TO_SECOND, TDWType.Interval_Hour_To_Second },
            { TypeConstants.SQL_INTERVAL_MINUTE, TDWType.Interval_Minute },
            { TypeConstants.SQL_INTERVAL_MINUTE_TO_SECOND, TDWType.Interval_Minute_To_Second },
            { TypeConstants.SQL_INTERVAL_MONTH, TDWType.Interval_Month },
            { TypeConstants.SQL_INTERVAL_SECOND, TDWType.Interval_Second },
            { TypeConstants.SQL_INTERVAL_YEAR, TDWType.Interval_Year },
            { TypeConstants.SQL_INTERVAL_YEAR_TO_MONTH, TDWType.Interval_Year_To_Month },
            { TypeConstants.SQL_LONGVARBINARY, TDWType.LongVarBinary },
            { TypeConstants.SQL_LONGVARCHAR, TDWType.LongVarChar },
            { TypeConstants.SQL_NUMERIC,   TDWType.Numeric },
            { TypeConstants.SQL_REAL,      TDWType.Real },
            { TypeConstants.SQL_SMALLINT,  TDWType.USmallInt},
            { TypeConstants.SQL_TINYINT,   TDWType.UTinyInt },
            { TypeConstants.SQL_TYPE_DATE, TDWType.Type_Date },
            { TypeConstants.SQL_TYPE_TIME, TDWType.Type_Time },
            { TypeConstants.SQL_TYPE_TIMESTAMP, TDWType.Type_Timestamp },
            { TypeConstants.SQL_DATETIMEOFFSET, TDWType.DateTimeOffset },
            { TypeConstants.SQL_VARBINARY, TDWType.VarBinary },
            { TypeConstants.SQL_VARCHAR,   TDWType.VarChar },
            { TypeConstants.SQL_WCHAR, TDWType.WChar },
            { TypeConstants.SQL_WLONGVARCHAR, TDWType.WLongVarChar },
            { TypeConstants.SQL_WVARCHAR, TDWType.WVarChar }
        };

        #endregion

        /////////////////////////////
        // Member variables
        /////////////////////////////
        #region Member Variables

        private SqlType m_Type;
        /// <summary>
        /// Selects which type map InferTDWType uses, so changing it through IsSigned re-derives
        /// TDW.
        /// </summary>
        private bool m_IsSigned;

        #endregion

        ///////////////////////////// 
        // Constructors
        ///////////////////////////// 
        #region Constructors

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="type">
        /// The SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="intervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        public TypeMetadata(SqlType type, string typeName, short precision, short scale, int intervalPrecision)
            : this(type, typeName, precision, scale, intervalPrecision, false)
        {
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="type">
        /// The SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="lengthOrIntervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="source">
        /// The source of the type metadata. (DSII or application)
        /// </param>
        public TypeMetadata(SqlType type, string typeName, short precision, short scale, int lengthOrIntervalPrecision, SourceType source)
            : this(type, typeName, precision, scale, lengthOrIntervalPrecision, false, source)
        {
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="type">
        /// The SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="lengthOrIntervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="isSigned">
        /// For integer and numeric types, this flag indicates whether the value is signed or not. This value is ignored for non-numeric types.
        /// </param>
        public TypeMetadata(SqlType type, string typeName, short precision, short scale, int lengthOrIntervalPrecision, bool isSigned)
            : this(type, typeName, precision, scale, lengthOrIntervalPrecision, isSigned, SourceType.DSII)
        {
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="type">
        /// The SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="lengthOrIntervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="isSigned">
        /// For integer and numeric types, this flag indicates whether the value is signed or not. This value is ignored for non-numeric types.
        /// </param>
        /// <param name="source">
        /// The source of the type metadata. (DSII or application)
        /// </param>
        public TypeMetadata(SqlType type, string typeName, short precision, short scale, int lengthOrIntervalPrecision, bool isSigned, SourceType source)
        {
            // The type and signedness must both be set before UpdateTypeInformation runs, because
            // it infers TDW from them and throws if the type is in neither map.
            m_Type = type;
            TypeName = typeName;
            Precision = precision;
            Scale = scale;
            LengthOrIntervalPrecision = lengthOrIntervalPrecision;
            m_IsSigned = isSigned;
            // Zero marks the metadata as not user-supplied; the ushort constructors overwrite it
            // afterwards.
            UserDataType = 0;
            Source = source;
            // Runs last so every flag and TDW reflects the final field values; an unmapped type
            // throws here and no instance is created.
            UpdateTypeInformation();
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="userType">
        /// The user-supplied SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="intervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        public TypeMetadata(ushort userType, string typeName, short precision, short scale, int intervalPrecision)
            : this(userType, typeName, precision, scale, intervalPrecision, false)
        {
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="userType">
        /// The user-supplied SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="intervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="source">
        /// The source of the type metadata. (DSII or application)
        /// </param>
        public TypeMetadata(ushort userType, string typeName, short precision, short scale, int intervalPrecision, SourceType source)
            : this(userType, typeName, precision, scale, intervalPrecision, false, source)
        {
        }

        /// <summary>
        /// Constructs a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="userType">
        /// The user-supplied SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="intervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="isSigned">
        /// For integer and numeric types, this flag indicates whether the value is signed or not. This value is ignored for non-numeric types.
        /// </param>
        public TypeMetadata(ushort userType, string typeName, short precision, short scale, int intervalPrecision, bool isSigned)
            : this(userType, typeName, precision, scale, intervalPrecision, isSigned, SourceType.DSII)
        {
        }

        /// <summary>
        /// Constructors a new TypeMetadata instance for a specified type.
        /// </summary>
        /// <param name="userType">
        /// The user-supplied SQL data type.
        /// </param>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <param name="precision">
        /// The precision of the data type.
        /// </param>
        /// <param name="scale">
        /// The scale of the data type.
        /// </param>
        /// <param name="intervalPrecision">
        /// For interval types, this specifies the interval prefix length used for the interval.
        /// </param>
        /// <param name="isSigned">
        /// For integer and numeric types, this flag indicates whether the value is signed or not. This value is ignored for non-numeric types.
        /// </param>
        /// <param name="source">
        /// The source of the type metadata. (DSII or application)
        /// </param>
        public TypeMetadata(ushort userType, string typeName, short precision, short scale, int intervalPrecision, bool isSigned, SourceType source)
            : this(TypeConstants.SQL_CHAR, typeName, precision, scale, intervalPrecision, isSigned, source)
        {
            // The base type is set to SQL_CHAR only so that TDW inference succeeds; a nonzero user
            // type then takes precedence in Equals.
            UserDataType = userType;
        }

        #endregion

        //-------------------------------
        // Common Member Variables
        //-------------------------------
        #region Common Type Members

        /// <summary>
        /// For interval types, this specifies the interval prefix length used for the interval (default = 2).
        /// </summary>
        [Obsolete("Use LengthOrIntervalPrecision instead.")]
        public int IntervalPrecision
        {
            get
            {
                return LengthOrIntervalPrecision;
            }
            set
            {
                LengthOrIntervalPrecision = value;
            }
        }

        /// <summary>
        /// For interval types, this specifies the interval prefix length used for the interval (default = 2). Otherwise, this specifies the actual maximum length for a field.
        /// </summary>
        public int LengthOrIntervalPrecision
        {
            get;
            set;
        }

        /// <summary>
        /// This field indicates whether or not this is an approximate numeric type.
        /// </summary>
        public bool IsApproximateNumericType
        {
            get;
            private set;
        }

        /// <summary>
        /// This field indicates whether or not this is a binary type.
        /// </summary>
        public bool IsBinaryType 
        {
            get;
            private set; 
        }

        /// <summary>
        /// This field indicates whether or not this is a character type.
        /// </summary>
        public bool IsCharacterType 
        {
            get;
            private set;
        }

        /// <summary>
        /// This field indicates whether or not this is a character or binary type.
        /// </summary>
        public bool IsCharacterOrBinaryType
        {
            get
            {
                // Wide character types count here as well, although IsCharacterType itself is
                // false for them.
                return IsCharacterType || IsBinaryType || IsWideCharacterType;
            }
        }
        /// <summary>
        /// This field indicates whether or not this is an exact numeric type.
        /// </summary>
        public bool IsExactNumericType 
        {
            get;
            private set;
        }

        /// <summary>
        /// This field indicates whether or not this is an integer type.
        /// </summary>
        public bool IsIntegerType 
        {
            get;
            private set;
        }

        /// <summary>
        /// This field indicates whether or not this is an interval type.
        /// </summary>
        public bool IsIntervalType 
        {
            get;
            private set;
        }

        /// <summary>
        /// This flag indicates whether the value is signed or not. This value is ignored for non-numeric types.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsSigned 
        {
            get
            {
                return m_IsSigned;
            }
            set
            {
                m_IsSigned = value;
                // Re-infers TDW only; the category flags do not depend on signedness and are left
                // as they are.
                InferTDWType();
            }
        }
        
        /// <summary>
        /// This field indicates whether or not this is a Unicode type.
        /// </summary>
        public bool IsWideCharacterType 
        {
            get;
            private set;
        }

        /// <summary>
        /// The precision of the data.
        /// </summary>
        public short Precision 
        {
            get;
            set;
        }

        /// <summary>
        /// The scale of the data.
        /// </summary>
        public short Scale 
        {
            get;
            set;
        }

        /// <summary>
        /// The client type of the data.
        /// </summary>
        public SqlType Type 
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
                // Recomputes every category flag and TDW; assigning an unmapped type throws after
                // m_Type has already changed.
                UpdateTypeInformation();
            }
        }

        /// <summary>
        /// The result set type of the data.
        /// </summary>
        public TDWType TDW
        {
            get;
            // Only InferTDWType or a subclass may set this, so it stays consistent with Type and
            // IsSigned.
            protected set;
        }

        /// <summary>
        /// The client's type name.
        /// </summary>
        public string TypeName
        {
            get;
            set;
        }

        /// <summary>
        /// This is the user-provided data type. If this value is set then the Type property is ignored. This field should be set to 0 to specify a non-user-provided value.
        /// </summary>
        public ushort UserDataType
        {
            get;
            set;
        }

        /// <summary>
        /// The source of the metadata can be the DSII (default) or application.
        /// </summary>
        public SourceType Source
        {
            get;
            set;
        }

        #endregion

        //////////////////////////////
        // Methods
        //////////////////////////////
        #region Methods

        /// <summary>
        /// This method determines if the TypeMetadata objects are equal.
        /// </summary>
        /// <param name="other">
        /// The other TypeMetadata object to compare to.
        /// </param>
        /// <returns>
        /// Returns true if the other type metadata is equal to this one.
        /// </returns>
        public bool Equals(TypeMetadata other)
        {
            // Two user-supplied types are equal whenever their user type codes match, whatever
            // their other fields.
            if (this.UserDataType != 0 &&
                this.UserDataType == other.UserDataType)
            {
                return true;
            }

            // A user-supplied type never equals a non-user one, or a different user type.
            if (this.UserDataType != 0 ||
                other.UserDataType != 0)
            {
                return false;
            }

            // Precision, scale, length and name are not compared; two types with the same TDW are
            // equal.
            if (this.TDW == other.TDW)
            {
                return true;
            }

            // Types in the same family count as equal even when the TDW differs, e.g. SQL_CHAR and
            // SQL_VARCHAR are both character types.
            return (this.IsCharacterType && other.IsCharacterType) ||
                   (this.IsWideCharacterType && other.IsWideCharacterType) ||
                   (this.IsBinaryType && other.IsBinaryType);
        }

        /// <summary>
        /// The client needs to throw an exception if inference on type map does not succeed.
        /// </summary>
        private void InferTDWType()
        {
            TDWType tdwType;

            if (m_IsSigned)
            {
                if (!s_SignedTypeMap.TryGetValue(this.m_Type, out tdwType))
                {
                    throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, m_Type));
                }
            }
            else
            {
                if (!s_UnsignedTypeMap.TryGetValue(this.m_Type, out tdwType))
                {
                    throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, m_Type));
                }
            }
            this.TDW = tdwType;
        }

        /// <summary>
        /// Refreshes the derived category flags from m_Type, then TDW; call it after any change to
        /// m_Type.
        /// </summary>
        private void UpdateTypeInformation()
        {
            IsApproximateNumericType = TypeUtilities.IsApproximateNumericType(m_Type);
            IsBinaryType = TypeUtilities.IsBinaryType(m_Type);
            IsCharacterType = TypeUtilities.IsCharacterType(m_Type);
            IsExactNumericType = TypeUtilities.IsExactNumericType(m_Type);
            IsIntegerType = TypeUtilities.IsIntegerType(m_Type);
            IsIntervalType = TypeUtilities.IsIntervalType(m_Type);
            IsWideCharacterType = TypeUtilities.IsWideCharacterType(m_Type); 
            InferTDWType();
        }

        /// <summary>
        /// This method returns a clone of the current TypeMetadata object.
        /// </summary>
        /// <returns>
        /// Returns a clone of the current TypeMetadata.
        /// </returns>
        public virtual object Clone()
        {
            // Shallow copy: each field is copied, and TypeName still points to the same string,
            // which cannot change.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Creates a TypeMetadata for the specified type.
        /// </summary>
        [Obsolete("Use TypeMetadataFactory.CreateTypeMetadata instead.")]
        public static TypeMetadata CreateTypeMetadata(SqlType type)
        {
            return TypeMetadataFactory.CreateTypeMetadata(type);
        }

        /// <summary>
        /// Creates a TypeMetadata for the specified type.
        /// </summary>
        [Obsolete("Use TypeMetadataFactory.CreateTypeMetadata instead.")]
        public static TypeMetadata CreateTypeMetadata(SqlType type, SourceType source)
        {
            return TypeMetadataFactory.CreateTypeMetadata(type, source);
        }

        /// <summary>
        /// Creates a TypeMetadata for the specified type.
        /// </summary>
        [Obsolete("Use TypeMetadataFactory.CreateTypeMetadata instead.")]
        public static TypeMetadata CreateTypeMetadata(SqlType type, bool isSigned)
        {
            return TypeMetadataFactory.CreateTypeMetadata(type, isSigned);
        }

        /// <summary>
        /// Creates a TypeMetadata for the specified type.
        /// </summary>
        [Obsolete("Use TypeMetadataFactory.CreateTypeMetadata instead.")]
        public static TypeMetadata CreateTypeMetadata(SqlType type, bool isSigned, SourceType source)
        {
            return TypeMetadataFactory.CreateTypeMetadata(type, isSigned, source);
        }

        #endregion
    }

    /// <summary>
    /// Custom equality comparer for datatype.
    /// </summary>
    [ComVisible(false)]
    public class SqlTypeComparator : IEqualityComparer<SqlType>
    {
        /// <summary>
        /// The default instance.
        /// </summary>
        static readonly SqlTypeComparator s_DefaultInstance = new SqlTypeComparator();

        public static SqlTypeComparator Default
        {
            get
            {
                return s_DefaultInstance;
            }
        }

        public bool Equals(SqlType x, SqlType y)
        {
            // Compares with the SqlType equality operator, so dictionary keys match by that
            // operator rather than by reference.
            return x == y;
        }

        public int GetHashCode(SqlType obj)
        {
            // Must agree with Equals: values that compare equal have to hash alike for the type
            // maps to find them.
            return obj.GetHashCode();
        }
    }
}
