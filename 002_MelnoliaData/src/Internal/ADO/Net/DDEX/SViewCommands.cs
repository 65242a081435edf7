/*
 * Holds the command IDs that SViewCommandProvider matches against. All four share one command-set
 * GUID and differ only in their numeric ID. CommandID equality checks both parts, so changing
 * either one changes which commands the provider handles.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    [ComVisible(true)]
    public static class SViewCommands
    {
        private const string guidRegistryBasedProviderCmdSet = "{9F6CBC86-95AB-46ee-9D93-441C4CDF51D6}"; 
        
        /// <summary>
        /// These numbers are combined with the shared GUID below; each must stay distinct, or two
        /// commands would compare equal.
        /// </summary>
        private const int commandIdGlobalCreateTable = 0x1001;
        private const int commandIdCreateTable       = 0x2001;
        private const int commandIdDropTable         = 0x2002;
        private const int commandIdAlterTable        = 0x2003;
        
        /// <summary>
        /// Each field is built once when the class is first used, and the provider compares
        /// incoming IDs with these using Equals.
        /// </summary>
        public static CommandID GlobalCreateTable = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdGlobalCreateTable);
        public static CommandID CreateTable       = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdCreateTable);
        public static CommandID DropTable         = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdDropTable);
        public static CommandID AlterTable        = new CommandID(new Guid(guidRegistryBasedProviderCmdSet), commandIdAlterTable);
    }
}
