/*
 * Converts IsolationLevel values for connection-string property editing. It offers only
 * Unspecified, ReadCommitted and Serializable as choices, and turns text into a level through
 * TypeUtils.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Globalization;
using System.Resources;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.MelnoliaClient
{
    // Converts IsolationLevel to/from string in Connection String Builder
    internal class IsolationLevelEnumConverter : EnumConverter
    {
        public IsolationLevelEnumConverter() : base(typeof(IsolationLevel))
        {
            // Replacing the reflected enum values limits the standard list to these three members.
            Values = new StandardValuesCollection(new[] { IsolationLevel.Unspecified, IsolationLevel.ReadCommitted, IsolationLevel.Serializable });
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returning true tells editors the list is exhaustive, so typed-in levels outside it are
        /// not offered.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null value becomes an empty string rather than throwing.
                return value != null ? value.ToString() : "";
            }

            if (destinationType == typeof(IsolationLevel))
            {
                // The cast throws InvalidCastException when value is not a string.
                return TypeUtils.GetIsolationLevelFromString((string)value);
            }

            return null;
        }
    }
}
