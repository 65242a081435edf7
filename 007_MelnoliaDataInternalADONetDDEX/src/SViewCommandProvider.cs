using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Data.Framework;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// Class to handle a command for a given command id.
    /// </summary>
    [ComVisible(true)]
    public class SViewCommandProvider : DataViewCommandProvider
    {
        /// <summary>
        /// Creates a <see cref="MenuCommand"/> with the specified id, command, and
        /// parameters.
        /// </summary>
        /// <param name="itemId">
        ///     The id of the item associated with the command.
        /// </param>
        /// <param name="commandId">
        ///     The identifier of the command being created.
        /// </param>
        /// <param name="parameters">
        ///     Additional parameters associated with the command.
        /// </param>
        /// <returns>
        ///     A <see cref="MenuCommand"/> with the specified id, command and parameters.
        /// </returns>
        protected override MenuCommand CreateCommand(int itemId, CommandID commandId, object[] parameters)
        {

            // Both the global and the per-item create command map to the same handler.
            if (commandId.Equals(SViewCommands.GlobalCreateTable) ||
                commandId.Equals(SViewCommands.CreateTable))
            {
                // Each recognised command gets a handler so the menu item exists, but the handlers
                // take no action.
                return new DataViewMenuCommand(itemId, commandId, OnExecCreateTable);
            }
            else if (commandId.Equals(SViewCommands.AlterTable))
            {
                return new DataViewMenuCommand(itemId, commandId, OnExecAlterTable);
            }
            else if (commandId.Equals(SViewCommands.DropTable))
            {
                return new DataViewMenuCommand(itemId, commandId, OnExecDropTable);
            }

            // Command IDs not listed here are left to the base provider.
            return base.CreateCommand(itemId, commandId, parameters);
        }

        /// <summary>
        /// Handler for the create table command; does nothing.
        /// </summary>
        /// <param name="sender">
        ///     The sender object.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        private void OnExecCreateTable(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handler for the alter table command; does nothing.
        /// </summary>
        /// <param name="sender">
        ///     The sender object.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        private void OnExecAlterTable(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handler for the drop table command; does nothing.
        /// </summary>
        /// <param name="sender">
        ///     The sender object.
        /// </param>
        /// <param name="e">
        ///     Event arguments.
        /// </param>
        private void OnExecDropTable(object sender, EventArgs e)
        {
        }

    }
}
