/*
 * Builds connection strings with a logging switch. The constructor calls
 * SLog.SetPreloadLogging(true) and logs entry, and it stores PreloadLogging=true only when
 * SLog.Log exists. The getter reads the same key and returns false when it is absent.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data.Common;
using System.ComponentModel.DataAnnotations;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    public abstract class SConnectionStringBuilder : DbConnectionStringBuilder
    {
        protected SConnectionStringBuilder()
            : base()
        {
            SLog.SetPreloadLogging(true);
            SLog.LogFunctionEntrance();
            if (SLog.Log != null)
            {
                PreloadLogging = true;
            }
        }

        [Category("RenbeviaDotNet")]
        [Browsable(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool PreloadLogging
        {
            get
            {
                object val;
                
                // DbConnectionStringBuilder keeps values parsed from a connection string as
                // strings, so the key may hold a bool from the setter or text from parsing.
                if (TryGetValue(PRELOADLOGGING, out val))
                {
                    if(val is bool)
                    {
                        return (bool)val;
                    }
                    else
                    {
                        // Any value that is neither bool nor string reaches ParseBool as null.
                        return Utilities.ParseBool(val as string);
                    }
                }
                else
                {
                    return false;
                }
            }
            set { this[PRELOADLOGGING] = value; }
        }
        private const string PRELOADLOGGING = "PreloadLogging";
    }
}
