using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>Container of datatypes in TIMESTAMP class, DayToSecond Interval class,
    /// Hour to Second Interval class described in Open Database Connectivity (ODBC)
    /// Version 3.50 TSR-TPIDD 7399/09/06</summary>
    [ComVisible(false)]
    public class DSITimeSpan : ICloneable
    {
        #region Fields

        /// <summary>The m_Day.</summary>
        private uint m_Day;

        /// <summary>The m_Hour.</summary>
        private uint m_Hour;

        /// <summary>The m_Minute.</summary>
        private uint m_Minute;

        /// <summary>The m_Second.</summary>
        private uint m_Second;

        #endregion

        #region Constructors and Destructor

        /// <summary>Initializes a new instance of the <see cref="DSITimeSpan" /> class.</summary>
        public DSITimeSpan()
        {
            // Every field starts at zero, so a default instance is a positive zero interval.
            IsNegative = false;
        }

        /// <summary>Initializes a new instance of the <see cref="DSITimeSpan" /> class.</summary>
        /// <param name="day">Day</param>
        /// <param name="hour">Hour</param>
        public DSITimeSpan(uint day, uint hour)
        {
            IsNegative = false;
            // Validation runs before any field is set, so a rejected value leaves nothing half
            // assigned.
            Validate(day, hour, 0, 0);

            m_Day = day;
            m_Hour = hour;
        }

        /// <summary>Initializes a new instance of the <see cref="DSITimeSpan" /> class.</summary>
        /// <param name="hour">Hour</param>
        /// <param name="minute">Minute</param>
        /// <param name="second">Second</param>
        /// <param name="fraction">Fraction</param>
        public DSITimeSpan(uint hour, uint minute, uint second, uint fraction)
        {
            IsNegative = false;
            // Day is passed as zero, so an hour above 23 is allowed when no day is given.
            Validate(0, hour, minute, second);

            m_Hour = hour;
            m_Minute = minute;
            m_Second = second;
            // Fraction has no range check anywhere in this class.
            Fraction = fraction;
        }

        /// <summary>Initializes a new instance of the <see cref="DSITimeSpan" /> class.</summary>
        /// <param name="day">Day</param>
        /// <param name="hour">Hour</param>
        /// <param name="minute">Minute</param>
        /// <param name="second">Second</param>
        /// <param name="fraction">Fraction</param>
        public DSITimeSpan(uint day, uint hour, uint minute, uint second, uint fraction)
        {
            IsNegative = false;

            Validate(day, hour, minute, second);

            m_Day = day;
            m_Hour = hour;
            m_Minute = minute;
            m_Second = second;
            Fraction = fraction;
        }

        #endregion

        #region Methods

        /// <summary>Creates a new object that is a copy of the current instance.</summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // A shallow copy is enough because every field is a value type.
            return MemberwiseClone();
        }

        /// <summary>Indicates whether the current <see cref="DSITimeSpan" /> is equal to another object.</summary>
        /// <param name="obj">The <see cref="System.Object"/>  to compare with the current <see cref="DSITimeSpan" />. </param>
        /// <returns>
        /// <c>true</c> if the current <see cref="DSITimeSpan" /> is equal to the other parameter; 
        /// <c>false</c> otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            DSITimeSpan other = obj as DSITimeSpan;

            if (other == null)
            {
                return false;
            }

            // Two zero intervals are equal regardless of their sign
            if (IsZeroInterval && other.IsZeroInterval)
            {
                // A negative zero and a positive zero count as the same value.
                return true;
            }

            return Day == other.Day
                && Hour == other.Hour
                && Minute == other.Minute
                && Second == other.Second
                && Fraction == other.Fraction
                && IsNegative == other.IsNegative;
        }

        /// <summary>Gets the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer hash code. </returns>
        public override int GetHashCode()
        {
            // The sign is left out so that the two zero forms, equal by Equals, also share a hash
            // code.
            return Day.GetHashCode()
                + 2 * Hour.GetHashCode()
                + 3 * Minute.GetHashCode()
                + 5 * Second.GetHashCode()
                + 7 * Fraction.GetHashCode();
        }

        /// <summary>Validates the specified day.</summary>
        /// <param name="day">The day.</param>
        /// <param name="hour">The hour.</param>
        /// <param name="minute">The minute.</param>
        /// <param name="second">The seconds.</param>
        private static void Validate(uint day, uint hour, uint minute, uint second)
        {
            // Only the leading field may exceed its normal range: 30 hours with no days passes,
            // while 1 day and 24 hours throws.
            bool hasDays = (day != 0);
            bool hasHours = hasDays || (hour != 0);
            bool hasMinutes = hasHours || (minute != 0);
            // Each check applies only when a larger field is non-zero, which keeps the leading
            // field unbounded.
            if (hasDays && (hour > 23))
            {
                throw ExceptionBuilder.CreateException(Properties.Resources.INVALID_DAYSECOND_HOUR_INTERVAL_VALUE);
            }
            if (hasHours && (minute > 59))
            {
                throw ExceptionBuilder.CreateException(Properties.Resources.INVALID_DAYSECOND_HOUR_INTERVAL_VALUE);
            }
            if (hasMinutes && (second > 59))
            {
                throw ExceptionBuilder.CreateException(Properties.Resources.INVALID_DAYSECOND_HOUR_INTERVAL_VALUE);
            }
        }
        #endregion

        #region Fields
        /// <summary>Gets or sets the Day.</summary>
        /// <value>The day.</value>
        public uint Day
        {
            get { return m_Day; }
            set
            {
                // Each setter checks the new value against the current other fields, so the order
                // of assignments matters: setting Hour to 30 first and then Day to 1 throws on the
                // Day set.
                Validate(value, m_Hour, m_Minute, m_Second);
                m_Day = value;
            }
        }

        /// <summary>Gets or sets the Fraction.</summary>
        public UInt32 Fraction { get; set; }

        /// <summary>Gets or sets the Hour.</summary>
        /// <value>The hour.</value>
        public uint Hour
        {
            get { return m_Hour; }
            set
            {
                Validate(m_Day, value, m_Minute, m_Second);
                m_Hour = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether IsNegative.</summary>
        public bool IsNegative { get; set; }

        /// <summary>Gets or sets the Minute.</summary>
        /// <value>The minute.</value>
        public uint Minute
        {
            get { return m_Minute; }
            set
            {
                Validate(m_Day, m_Hour, value, m_Second);
                m_Minute = value;
            }
        }

        /// <summary>Gets or sets the Second.</summary>
        /// <value>The seconds.</value>
        public uint Second
        {
            get { return m_Second; }
            set
            {
                Validate(m_Day, m_Hour, m_Minute, value);
                m_Second = value;
            }
        }

        /// <summary>Gets a value indicating whether all values of the timespan are zero.</summary>
        private bool IsZeroInterval
        {
            get
            {
                // A negative sign does not affect this test.
                return (Day == 0 && Hour == 0 && Minute == 0 && Second == 0 && Fraction == 0);
            }
        }

        #endregion
    }
}
