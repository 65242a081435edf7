using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    ///  Provides a standard interface to access and modify standard options in DSI's properties maps.
    /// </summary>
    [ComVisible(false)]
    public static class PropertyUtilities
    {
        #region Support Flag Methods

        /// <summary>
        /// Checks if catalogs are supported by the underlying data source.
        /// </summary>
        /// <param name="connection">Connection of interest.</param>
        public static bool HasCatalogSupport(IConnection connection)
        {
            // A null connection is rejected here, before the try block, so it throws rather than
            // being reported as "no support".
            Utilities.NullCheck("connection", connection);

            try
            {
                // All three properties must agree before catalogs count as supported; any one
                // being empty or zero turns support off.
                object catalogName = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME);
                // The "as string" cast yields null for a non-string value, so a property stored
                // with another type reads as unsupported instead of throwing.
                if(string.IsNullOrEmpty(catalogName as string))
                {
                    return (false);
                }

                object catalogTerm = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_TERM);
                if (string.IsNullOrEmpty(catalogTerm as string))
                {
                    return (false);
                }

                object catalogUsage = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_USAGE);
                // The unboxing cast throws if the usage was stored as anything but uint; the catch
                // below then reports no support.
                return (0 != (uint)catalogUsage);
            }
            catch
            {
                // Missing properties count as no support.
                return (false);
            }
        }

        /// <summary>
        /// Checks if schemas are supported by the underlying data source.
        /// </summary>
        /// <param name="connection">Connection of interest.</param>
        public static bool HasSchemaSupport(IConnection connection)
        {
            Utilities.NullCheck("connection", connection);

            try
            {
                // Schema support needs both a non-empty term and a non-zero usage mask.
                object schemaTerm = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_TERM);
                if (string.IsNullOrEmpty(schemaTerm as string))
                {
                    return (false);
                }

                object schemaUsage = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_USAGE);
                // As with catalogs, a usage value boxed as another integer type fails to unbox and
                // falls to the catch.
                return (0 != (uint)schemaUsage);
            }
            catch
            {
                // Missing properties count as no support.
                return (false);
            }
        }

        /// <summary>
        /// Checks if stored procedures are supported by the underlying data source.
        /// </summary>
        /// <param name="connection">Connection of interest.</param>
        public static bool HasStoredProcedureSupport(IConnection connection)
        {
            Utilities.NullCheck("connection", connection);

            try
            {
                // Procedure support needs a non-empty term and the procedures flag equal to
                // exactly "Y"; "y" or "YES" count as unsupported.
                object procedureTerm = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURE_TERM);
                if (string.IsNullOrEmpty(procedureTerm as string))
                {
                    return (false);
                }

                object procedures = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURES);
                // With a string operand on one side, == compares string contents, so a null value
                // gives false rather than throwing.
                return ("Y" == (string)procedures);
            }
            catch
            {
                // Missing properties count as no support.
                return (false);
            }
        }

        /// <summary>
        /// Checks if read-only operations are supported by the underlying data source.
        /// </summary>
        /// <param name="connection">Connection of interest.</param>
        public static bool IsReadOnly(IConnection connection)
        {
            Utilities.NullCheck("connection", connection);

            try
            {
                // Read-only requires both access mode 1 and the data source flag "Y"; either alone
                // is not enough.
                object accessMode = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_ACCESS_MODE);
                // The mode must be stored as uint for this comparison to reach the second check;
                // other boxed types throw and return false.
                if (1u != (uint)accessMode) // SQL_MODE_READ_ONLY
                {
                    return (false);
                }

                object isReadOnly = connection.GetProperty(ConnectionPropertyKey.DSI_CONN_DATA_SOURCE_READ_ONLY);
                return ("Y" == (string)isReadOnly);
            }
            catch
            {
                // Missing properties count as no support.
                return (false);
            }
        }

        /// <summary>
        /// Enables or disables catalog support.
        /// </summary>
        /// <param name="connection">Connection on which to enable/disable catalog support.</param>
        /// <param name="isEnabled">True to enable or false to disable.</param>
        public static void SetCatalogSupport(IConnection connection, bool isEnabled)
        {
            Utilities.NullCheck("connection", connection);

            // The values written here are the ones the matching Has...Support check reads, so
            // enabling makes HasCatalogSupport true and disabling makes it false.
            if (isEnabled)
            {
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME, "Y");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_TERM, "catalog");
                // The usage is written as uint because HasCatalogSupport unboxes it as uint; any
                // other type would make it report false.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_USAGE, 31u);
            }
            else
            {
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME, "N");
                // An empty term alone is already enough for HasCatalogSupport to return false.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_TERM, "");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_USAGE, 0u);
            }
        }

        /// <summary>
        /// Enables or disables read-only operations.
        /// </summary>
        /// <param name="connection">Connection on which to enable/disable read-only operations.</param>
        /// <param name="isReadOnly">True to enable or false to disable.</param>
        public static void SetReadOnly(IConnection connection, bool isReadOnly)
        {
            Utilities.NullCheck("connection", connection);

            if (isReadOnly)
            {
                // Both values are written so that IsReadOnly, which needs mode 1u and "Y"
                // together, agrees with the flag passed in.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_ACCESS_MODE, 1u);
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_DATA_SOURCE_READ_ONLY, "Y");
            }
            else
            {
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_ACCESS_MODE, 0u);
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_DATA_SOURCE_READ_ONLY, "N");
            }
        }

        /// <summary>
        /// Enables or disables schema support.
        /// </summary>
        /// <param name="connection">Connection on which to enable/disable schema support.</param>
        /// <param name="isEnabled">True to enable or false to disable.</param>
        public static void SetSchemaSupport(IConnection connection, bool isEnabled)
        {
            Utilities.NullCheck("connection", connection);

            if (isEnabled)
            {
                // The usage is written as uint to match the unboxing in HasSchemaSupport.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_TERM, "schema");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_USAGE, 31u);
                // The maximum name length is written as a ushort; CheckAttributeType would reject
                // a later write of another type when the property map's setter applies it.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN, (ushort)256);
            }
            else
            {
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_TERM, "");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_USAGE, 0u);
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN, (ushort)0);
            }
        }

        /// <summary>
        /// Enables or disables stored procedure support.
        /// </summary>
        /// <param name="connection">Connection on which to enable/disable stored procedure support.</param>
        /// <param name="isEnabled">True to enable or false to disable.</param>
        public static void SetStoredProcedureSupport(IConnection connection, bool isEnabled)
        {
            Utilities.NullCheck("connection", connection);

            if (isEnabled)
            {
                // The values written here are the ones HasStoredProcedureSupport tests, so a later
                // check agrees with isEnabled.
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURE_TERM, "procedure");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURES, "Y");
            }
            else
            {
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURE_TERM, "");
                connection.SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURES, "N");
            }
        }

        #endregion

        #region Common Methods

        /// <summary>
        /// Checks whether an attribute with the given value and key can be added to a property map. If the property map already has a value for this key,
        /// check if the new value is of the same type as the old value. If not, throw an exception. This check is done to prevent bad behaviors from setting
        /// properties to incorrect types.
        /// </summary>
        /// <param name="key">The key of the property to add to the property map.</param>
        /// <param name="value">The value of the property to add to the property map.</param>
        /// <param name="map">The property map to check a key and value against.</param>
        [System.Diagnostics.Conditional("DEBUG")]
        public static void CheckAttributeType<KeyT, MapT>(KeyT key, object value, MapT map) where MapT : IDictionary<KeyT, object>
        {
            // The check runs only in DEBUG builds because of the Conditional attribute, and
            // callers' argument expressions are not evaluated in other builds. A first write, or a
            // null on either side, is always allowed.
            if (map.ContainsKey(key) && map[key] != null && value != null && value.GetType() != map[key].GetType())
            {
                string message = Resources.INCORRECT_PROPERTY_ATTRIBUTE_TYPE;
                throw ExceptionBuilder.CreateException(message, key.ToString(), map[key].GetType().ToString(), value.GetType().ToString());
            }
        }
        #endregion
    }
}
