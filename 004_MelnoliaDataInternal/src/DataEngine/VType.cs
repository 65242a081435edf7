using System;
using System.Text;
using System.Data;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.DataEngine
{
  using Melnolia.Data.Internal.Util;
  using TypeMetadata = Melnolia.Data.Internal.DotNetDSI.DataEngine.TypeMetadata;
  using DataConverter = Melnolia.Data.Internal.DotNetDSI.DataEngine.DataConverter;


  /**
    * Instances of this class represent Melnolia data values,
    * transferred either in text or in binary format.
    */
  internal abstract class VType
  {
    /// <summary>
    /// For Application, the value is raw bytes from the server, kept as binary or text bytes by
    /// transfer format; null becomes DBNull with no bytes. For any other destination the value is a
    /// string or a native object, and UTF-8 text bytes are always built from its string form.
    /// </summary>
    internal VType(Object value, DataDestination dest, bool isBinaryTransfer)
    {
      Destination = dest;
      m_isBinaryTransfer = isBinaryTransfer;
      if (dest == DataDestination.Application)
      {
        if (value == null)
        {
          this.StringBytes = null;
          this.StringValue = null;
          this.BinaryBytes = null;
          this.NativeValue = DBNull.Value;
          return;
        }
        if (m_isBinaryTransfer)
        {
          this.BinaryBytes = (byte[])value;
        }
        else
        {
          this.StringBytes = (byte[])value;
        }
      }
      else
      {
        if (value is string)
        {
          this.StringValue = (string)value;
        }
        else
        {
          this.NativeValue = value;
          // StringValue must be set before the UTF-8 encoding below, which reads it.
          this.StringValue = CreateStringValueFromNative();
        }
        this.StringBytes = System.Text.Encoding.UTF8.GetBytes(StringValue);
      }
    }

    internal byte[] StringBytes { get; private set; }

    internal byte[] BinaryBytes { get; private set; }

    internal enum DataDestination { Melnolia, Application };

    // NativeValue holds the corresponding .NET or other application type
    internal Object NativeValue
    {
      // The native value is built once on first read and cached; a set native value, including
      // DBNull, is never rebuilt.
      get
      {
        if (m_nativeValueSet)
        {
          return this.m_nativeValue;
        }
        this.m_nativeValue = CreateNativeValue(m_isBinaryTransfer);
        m_nativeValueSet = true;
        return m_nativeValue;
      }

      private set
      {
        this.m_nativeValue = value;
        m_nativeValueSet = true;
      }
    }

    // StringValue holds the corresponding string repr. of the data value,
    // as Melnolia would present it over the wire ...
    internal String StringValue
    {
      // Built lazily and cached: from the server bytes when headed to the application, otherwise
      // from the native value.
      get
      {
        if (m_stringValueSet)
        {
          return m_stringValue;
        }
        if (Destination == DataDestination.Application)
        {
          m_stringValue = CreateStringValueFromServer(m_isBinaryTransfer);
        }
        else
        {
          m_stringValue = CreateStringValueFromNative();
        }
        m_stringValueSet = true;
        return m_stringValue;
      }
      private set
      {
        m_stringValue = value;
        m_stringValueSet = true;
      }
    }


    protected abstract Object CreateNativeValue(bool isBinaryTransfer);

    protected abstract String CreateStringValueFromServer(bool isBinaryTransfer);

    /// <summary>
    /// Default string form is the native value's ToString; this throws if NativeValue is null.
    /// </summary>
    protected virtual String CreateStringValueFromNative()
    {
      return NativeValue.ToString();
    }

    /// <summary>
    /// True only for user type 2002 asked for as Decimal.
    /// </summary>
    internal static bool IsWrapperFor(int vtype, SqlType sdkType)
    {
      // hard-coded OID of the numeric type
      return vtype == 2002 && sdkType == SqlType.Decimal;
    }

    /// <summary>
    /// The destination of the data transfer (client/SDK [string/byte] or
    /// engine [VType]).
    /// </summary>
    private DataDestination Destination;

    private bool m_isBinaryTransfer;
    // Three separate values:
    //   the native value (e.g. int),
    //   the string representation (e.g. "123"), and
    //   the value in raw bytes

    private String m_stringValue  = null;

    private bool   m_stringValueSet  = false;

    private Object m_nativeValue = null;

    private bool   m_nativeValueSet  = false;
  }
}
