using Melnolia.Data.Internal.DotNetDSI.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// Represents a connection parameter and stores its status and parameters.
    /// </summary>
    [ComVisible(false)]
    public class ConnectionSetting
    {
        #region Member Fields

        /// <summary>
        /// Starts as an empty list so that Values is never null, even though the setter would
        /// reject an empty list.
        /// </summary>
        private IList<Object> m_Values = new List<Object>();

        #endregion

        /////////////////////////////
        // Constructors
        /////////////////////////////
        #region Constructors

        /// <summary>
        /// Creates a connection setting object.
        /// </summary>
        /// <param name="status">
        /// The setting's status.
        /// </param>
        public ConnectionSetting(ConnectionSettingStatus status)
        {
            this.Status = status;
            // Defaults to an empty label rather than null.
            this.Label = "";
        }
        #endregion

        #region Properties
        
        /// <summary>
        /// The name as it should appear in the DSN configuration dialog
        /// </summary>
        public String Label
        {
            get;
            set;
        }

        /// <summary>
        /// The status of the parameter.
        /// </summary>
        public ConnectionSettingStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// The list of values associated with the connection setting. 
        /// </summary>
        public IList<Object> Values
        {
            get
            {
                return this.m_Values;
            }
            set
            {
                Utilities.NullCheck("value", value);

                // An empty list, a list with more than one value for a Processed setting, or a
                // list with any null element is rejected, and the old list is kept.
                if (value.Count == 0)
                {
                    throw ExceptionBuilder.CreateException(Resources.CONN_SETTINGS_EMPTY);
                }
                else if (this.IsProcessed() && 1 != value.Count)
                {
                    throw ExceptionBuilder.CreateException(Resources.CONN_SETTINGS_PROCMULTIPLE);
                }

                foreach (object obj in value)
                {
                    if (obj == null)
                    {
                        throw ExceptionBuilder.CreateException(Resources.CONN_SETTINGS_ONENULL);
                    }
                }

                // The caller's list is stored as it is, so later changes the caller makes to it
                // skip these checks.
                this.m_Values = value;
            }
        }

        #endregion

        /////////////////////////////
        // Methods
        /////////////////////////////
        #region Methods

        public bool IsOptional()
        {
            return ConnectionSettingStatus.Optional == Status;
        }

        public bool IsProcessed()
        {
            return ConnectionSettingStatus.Processed == Status;
        }

        public bool IsRequired()
        {
            return ConnectionSettingStatus.Required == Status;
        }

        #endregion
    }
}
