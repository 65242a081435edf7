using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.Properties;
using System.Reflection;

using Microsoft.Win32;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// General Helper Methods. 
    /// </summary>
    [ComVisible(false)]
    public static class Utilities
    {
        private static string s_BrandedRegistryKey;
        private static string s_BrandedRegistryKey32;
        private static string s_BrandedServerRegistryKey;
        private static string s_BrandedServerRegistryKey32;
        /// <summary>
        /// The registry key fields are built from this default on first lookup if
        /// SetConfigurationBranding has not been called.
        /// </summary>
        private static string s_Branding = "Renbevia";
        private static bool s_IsServer = false;

        /// <summary>
        /// Checks that the given value is not null. If it is null, then an exception is thrown.
        /// </summary>
        /// <param name="value">
        /// The value to null check.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the specified value is null.
        /// </exception>
        public static void NullCheck(Object value)
        {
            if (null == value)
            {
                KeyValuePair<int, string> kvp = ExceptionBuilder.ExtractMessage(Resources.INVALID_NULL_ARGUMENT);
                string message = kvp.Value;
                // Get stack trace for the exception
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // Get the method where the exception occurred
                MethodBase method = st.GetFrame(1).GetMethod();
                // Intentionally leaving off the parameter name
                message = message + method.DeclaringType + "." + method.Name;
                // The parameter name is not known here, so a fixed placeholder is passed in its
                // place.
                throw new ArgumentNullException("unknown", message);
            }
        }

        /// <summary>
        /// Checks that the given value is not null. If it is null, then an exception is thrown.
        /// </summary>
        /// <param name="paramName">
        /// The name of the parameter. This is used to enhance the exception message.
        /// </param>
        /// <param name="value">
        /// The value to null check.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the specified value is null.
        /// </exception>
        public static void NullCheck(String paramName, Object value)
        {
            if (null == value)
            {
                KeyValuePair<int, string> kvp = ExceptionBuilder.ExtractMessage(Resources.INVALID_NULL_ARGUMENT);
                string message = kvp.Value;
                // Get stack trace for the exception
                System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                // Get the method where the exception occurred
                MethodBase method = st.GetFrame(1).GetMethod();
                // Intentionally leaving off the parameter name
                message = message + method.DeclaringType + "." + method.Name;
                throw new ArgumentNullException(paramName, message);
            }
        }

        /// <summary>
        /// Gets the Driver's values from the registry.
        /// </summary>
        /// <param name="keyName">
        /// The name of the key to retrieve.
        /// </param>
        /// <returns>
        /// Returns the associated value with the specified key. Returns null if not found.
        /// </returns>
        public static Object GetDriverRegistryValue(string keyName)
        {
            NullCheck("keyName", keyName);
            Object obj = null;
            RegistryKey key = null;
            // Tries the native registry path first and then the Wow6432Node path, for the driver
            // or the server key as selected.
            if (null == s_BrandedRegistryKey)
            {
                SetConfigurationBranding(s_Branding);
            }
            if (!s_IsServer)
            {
                key = Registry.LocalMachine.OpenSubKey(s_BrandedRegistryKey);
                if (key == null)
                {
                    key = Registry.LocalMachine.OpenSubKey(s_BrandedRegistryKey32);
                }

            }
            else
            {
                key = Registry.LocalMachine.OpenSubKey(s_BrandedServerRegistryKey);
                if (key == null)
                {
                    key = Registry.LocalMachine.OpenSubKey(s_BrandedServerRegistryKey32);
                }
            }
            if (key != null)
            {
                // If the value name is not present under the key, GetValue returns null, so null
                // covers both a missing key and a missing value.
                obj = key.GetValue(keyName);
            }
            return obj;
        }

        /// <summary>
        /// Sets the branded configuration folder. This defaults to "Renbevia".
        /// </summary>
        /// <param name="branding">
        /// The name of the branding to use.
        /// </param>
        public static void SetConfigurationBranding(String branding)
        {
            NullCheck("branding", branding);

            s_Branding = branding;
            // For example, a branding of "Acme" gives "Software\Wow6432Node\Acme\Driver" and
            // "Software\Acme\Driver".
            s_BrandedRegistryKey32 = "Software\\Wow6432Node\\" + s_Branding + "\\Driver";
            s_BrandedRegistryKey = "Software\\" + s_Branding + "\\Driver";
            s_BrandedServerRegistryKey32 = "Software\\Wow6432Node\\" + s_Branding + "\\Server";
            s_BrandedServerRegistryKey = "Software\\" + s_Branding + "\\Server";
        }

        /// <summary>
        /// Sets the configuration branding to use the server variant.
        /// </summary>
        public static void SetIsServer()
        {
            // There is no way to clear this flag, so once it is set every later registry lookup
            // uses the Server keys.
            s_IsServer = true;
        }

        /// <summary>
        /// Retrieves the branded configuration.
        /// </summary>
        /// <returns>
        /// Returns the branding.
        /// </returns>
        public static String GetConfigurationBranding()
        {
            return s_Branding;
        }

        /// <summary>
        /// Parses the bool from a string by removing whitespace charactesr and ignoring cases.
        /// Recognized True forms includ "t", "true", "1", "yes", "y"
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <returns>Returns a boolean value.</returns>
        public static bool ParseBool(String value)
        {
            NullCheck("value", value);

            // Trimming and lowercasing make " YES " parse as true; any text not in the list,
            // including an empty string, gives false.
            String lowerTrimmedValue = value.Trim().ToLowerInvariant();

            switch (lowerTrimmedValue)
            {
                case "t":
                case "true":
                case "1":
                case "yes":
                case "y":
                    return true;
                default:
                    return false;
            }
        }

        public static DateTime UnixTimestampToDateTime(UInt32 seconds)
        {
            DateTime origin = new DateTime(1970, 1, 1);
            // The seconds are counted from 1970-01-01 treated as UTC and the result is converted
            // to local time; for example, 86400 gives 1970-01-02 00:00 UTC in local time.
            return origin.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// This method will convert the given cell bytes (a.k.a. an array) into data that can
        /// be passed by the DSII to the core driver. This will signal whether the cell bytes were
        /// truncated.
        /// </summary>
        /// <param name="cellBytes">
        /// The value stored in a cell.
        /// </param>
        /// <param name="offset">
        /// The starting position in the cell (0-based index).
        /// </param>
        /// <param name="maxSize">
        /// The maximum size to copy.
        /// </param>
        /// <param name="out_data">
        /// The data to be returned.
        /// </param>
        /// <returns>
        /// True if there is more data to be passed back.
        /// </returns>
        public static bool OutputBinary(byte[] cellBytes, long offset, long maxSize, out object out_data)
        {
            if (null == cellBytes)
            {
                out_data = null;
                return false;
            }

            long bytesInCell = cellBytes.LongLength;
            // The offset must not exceed the cell length, or the negative length makes the array
            // allocation throw.
            long remainingLen = bytesInCell - offset;

            byte[] out_bytes;
            bool sendMoreData;

            // A maxSize of -1 means no limit. For example, with 10 bytes, offset 4 and maxSize 4,
            // 4 bytes are returned and the result is true; a second call at offset 8 gets the last
            // 2 bytes and false.
            if (-1 == maxSize || remainingLen <= maxSize)
            {
                // Populate the array
                out_bytes = new byte[remainingLen];
                Array.Copy(cellBytes, offset, out_bytes, 0, remainingLen);
                sendMoreData = false;
            }
            else
            {
                // Populate the whole array
                out_bytes = new byte[maxSize];
                Array.Copy(cellBytes, offset, out_bytes, 0, maxSize);
                sendMoreData = true;
            }
            out_data = out_bytes;
            return sendMoreData;
        }

        /// <summary>
        /// This method will convert the given cell string value formatted
        /// into data that can be passed by the DSII to the core driver. This 
        /// signals whether the cell string value was truncated.
        /// </summary>
        /// <param name="cellString">
        /// The value stored in a cell.
        /// </param>
        /// <param name="offset">
        /// The starting position in the cell (0-based index).
        /// </param>
        /// <param name="maxSize">
        /// The maximum size to copy.
        /// </param>
        /// <param name="out_data">
        /// The data to be returned.
        /// </param>
        /// <returns>
        /// True if there is more data to be passed back.
        /// </returns>
        public static bool OutputChar(string cellString, long offset, long maxSize, out object out_data)
        {
            if (null == cellString)
            {
                out_data = null;
                return false;
            }

            long bytesInCell = cellString.Length;
            // Offsets and sizes are in bytes of UTF-16, so "abc" is 6 bytes long.
            long cellBytes = 2 * bytesInCell; // We're doing wide characters so 2 bytes
            long remainingLen = cellBytes - offset;

            string out_str;
            bool sendMoreData;

            // An odd byte offset rounds down to the whole character before it.
            int offsetIndex = (int)(offset / 2); // go from bytes to string index

            if (-1 == maxSize || remainingLen <= maxSize)
            {
                // Populate the string
                out_str = offsetIndex == 0 ? cellString : cellString.Substring(offsetIndex); // Make a copy starting at the offset index
                sendMoreData = false;
            }
            else
            {
                // An odd maxSize rounds down, e.g. maxSize 5 returns 2 characters (4 bytes).
                int numRemainingChars = (int)Math.Min(maxSize / 2, bytesInCell - offsetIndex);
                out_str = cellString.Substring(offsetIndex, numRemainingChars); // Make a copy of length numRemainingChars starting at the offset index
                sendMoreData = true;
            }
            out_data = out_str;
            return sendMoreData;
        }
    }
}
