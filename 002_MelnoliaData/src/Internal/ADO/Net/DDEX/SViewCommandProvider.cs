/*
 * Supplies the data view's menu commands. The create, alter and drop table command IDs from
 * SViewCommands each get a DataViewMenuCommand with a handler defined here, and any other ID is
 * passed to the base provider.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

using Microsoft.VisualStudio.Data.Framework;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    [ComVisible(true)]
    public class SViewCommandProvider : DataViewCommandProvider
    {
        protected override MenuCommand CreateCommand(int itemId, CommandID commandId, object[] parameters)
        {
            // The global and the node-level create table IDs share one branch, so both get the
            // same command.
            if( commandId.Equals(SViewCommands.GlobalCreateTable) || commandId.Equals(SViewCommands.CreateTable) )
            {
                return new DataViewMenuCommand(itemId,
                                               commandId,
                                               delegate(object o, EventArgs e) 
                                               { 
                                                   // Feature Not Implemented / Supported
                                               });
            }
            else if( commandId.Equals(SViewCommands.AlterTable) )
            {
                return new DataViewMenuCommand(itemId,
                                               commandId,
                                               delegate(object o, EventArgs e) 
                                               { 
                                                   // Feature Not Implemented / Supported
                                               });
            }
            else if( commandId.Equals(SViewCommands.DropTable) )
            {
                return new DataViewMenuCommand(itemId,
                                               commandId,
                                               delegate(object o, EventArgs e) 
                                               { 
                                                   // Feature Not Implemented / Supported
                                               });
            }
            else
            {
                // IDs not defined in SViewCommands are created by the base
                // DataViewCommandProvider.
                return base.CreateCommand(itemId, commandId, parameters);
            }
        }
    }
}
