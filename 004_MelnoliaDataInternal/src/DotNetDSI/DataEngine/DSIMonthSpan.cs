using System;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>
  /// Represents a year month data type value.
  /// </summary>
  /// <exclude />
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DSIMonthSpan : ICloneable
  {
    /// <summary>
    /// Setting both values through the properties lets each setter check against the current other
    /// field; setting Month = 12 before setting Year to 0 throws.
    /// </summary>
    private uint m_Year;

    private uint m_Month;

    /// <summary>
    /// Initializes a new instance of the DSIMonthSpan class.
    /// </summary>
    public DSIMonthSpan()
    {
      IsNegative = false;
    }


    /// <summary>
    /// Initializes a new instance of the DSIMonthSpan class.
    /// </summary>
    /// <param name="year">Number of years. </param>
    /// <param name="month">Number of months. </param>
    public DSIMonthSpan(uint year, uint month)
    {
      IsNegative = false;
      // Checks the pair up front, because setting Year first and then Month would validate against
      // a month that is still 0.
      Validate(year, month);
      Year = year;
      Month = month;
    }

    /// <summary>
    /// Gets or sets if this value is negative, true if it is; otherwise false.
    /// </summary>
    public Boolean IsNegative { get; set; }

    /// <summary>
    /// Gets or sets the amount of months. Valid values are 0 - 11 when the amount of years is not zero.
    /// </summary>
    public uint Month
    {
      get
      {
        return m_Month;
      }
      set
      {
        // Checked against the stored year, so a month over 11 is only allowed while Year is 0; an
        // example is 0 years and 14 months.
        Validate(m_Year, value);
        m_Month = value;
      }
    }

    /// <summary>
    /// Gets or sets the amount of years.
    /// </summary>
    public uint Year
    {
      get
      {
        return m_Year;
      }
      set
      {
        Validate(value, m_Month);
        m_Year = value;
      }
    }

    /// <summary>
    /// Gets the property value indicating if this DSIMonthSpan is zero month(s) and or year(s).
    /// </summary>
    private Boolean IsZeroInterval
    {
      get
      {
        return Month == 0 && Year == 0;
      }
    }

    /// <summary>
    /// Checks if these values are valid. 0 - 11.
    /// </summary>
    /// <param name="year">Number of years. </param>
    /// <param name="month">Number of months.</param>
    private static void Validate(uint year, long month)
    {
      // Year has no constraints.
      if (year != 0)
      {
        // Month: 0- 11
        if (month > 11 || month < 0)
        {
          throw ExceptionBuilder.CreateException(Resources.INVALID_YEARMONTH_INTERVAL_VALUE);
        }
      }
    }

    #region ICloneable Members

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public object Clone()
    {
      return MemberwiseClone();
    }

    #endregion

    /// <summary>
    /// Determines whether the specified DSIMonthSpan is equal to the current DSIMonthSpan.
    /// </summary>
    /// <param name="obj">The DSIMonthSpan to compare to the current DSIMonthSpan. </param>
    /// <returns>true if the specified DSIMonthSpan is equal to the current DSIMonthSpan; otherwise, false.</returns>
    public override bool Equals(Object obj)
    {
      DSIMonthSpan span = obj as DSIMonthSpan;
      if (span == null)
      {
        return false;
      }

      // Any zero span equals any other zero span, whatever its sign, so a negative zero equals a
      // positive zero.
      if (IsZeroInterval && span.IsZeroInterval)
      {
        return true;
      }

      // Nonzero spans are compared field by field, so 1 year 0 months does not equal 0 years 12
      // months.
      return (Month == span.Month && Year == span.Year && IsNegative == span.IsNegative);
    }

    /// <summary>
    /// Returns the hash code for this DSIMonthSpan.
    /// </summary>
    /// <returns>A 32-bit signed integer hash code.</returns>
    public override int GetHashCode()
    {
      // IsNegative is left out of the hash so that zero spans of opposite sign, which Equals
      // treats as equal, still hash alike.
      return Month.GetHashCode() + 2 * Year.GetHashCode();
    }
  }
}
