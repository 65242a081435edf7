/*
 * Declares the delegate signatures for change, row-updated, row-updating and warning events, each
 * taking a sender and an argument object.
 */
using System;

namespace Melnolia.Data.Internal.ADO.Net
{
    public delegate void ChangedEventHandler(object sender, EventArgs e);
    public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);
    public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
    public delegate void WarningEventHandler(object sender, WarningEventArgs e);
}
