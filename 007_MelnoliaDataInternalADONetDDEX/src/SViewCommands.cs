using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Data.Framework;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// A definition of the standard view commands available in the DDEX.
    /// </summary>
    [ComVisible(true)]
    public static class SViewCommands
    {
        /// <summary>
        /// The GUID of the provider command set.
        /// </summary>
        private const string guidRegistryBasedProviderCmdSet = "{9F6CBC86-95AB-46ee-9D93-441C4CDF51D6}";

        /// <summary>
        /// Create command ID.
        /// </summary>
        private const int commandIdGlobalCreateTable = 0x1001;

        /// <summary>
        /// Create command ID.
        /// </summary>
        private const int commandIdCreateTable = 0x2001;

        /// <summary>
        /// Drop command ID.
        /// </summary>
        private const int commandIdDropTable = 0x2002;

        /// <summary>
        /// Alter command ID.
        /// </summary>
        private const int commandIdAlterTable = 0x2003;

        /// <summary>
        /// Globally available Create command ID.
        /// </summary>
        public static CommandID GlobalCreateTable = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdGlobalCreateTable);

        /// <summary>
        /// Create command ID.
        /// </summary>
        public static CommandID CreateTable = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdCreateTable);

        /// <summary>
        /// Drop command ID.
        /// </summary>
        public static CommandID DropTable = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdDropTable);

        /// <summary>
        /// Alter command ID.
        /// </summary>
        public static CommandID AlterTable = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdAlterTable);
    }
}
