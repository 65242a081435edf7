/*
 * Turns a warning from the internal layer into event data, splitting a bracketed SQL state off the
 * message text.
 */
using System;
using Melnolia.Data.Internal.ADO.Net;

namespace Melnolia.Data.MelnoliaClient
{
    public sealed class MelnoliaInfoMessageEventArgs : EventArgs
    {
        internal MelnoliaInfoMessageEventArgs(WarningEventArgs args)
        {

            ColumnNumber = (int)args.ColumnNumber;
            RowNumber = args.RowNumber;
            // A null message leaves both Message and SqlState null.
            if (args.Message != null)
            {
                try
                {
                    // For "[01000] text" the first bracket is at 6, giving SqlState "01000" and
                    // Message "text". For "[01000][3] text" the second bracketed part is dropped
                    // as well.
                    int x1 = args.Message.IndexOf("]");
                    if (x1 > 0)
                    {
                        SqlState = args.Message.Substring(1, x1 - 1);
                    }
                    if (args.Message.IndexOf("]", x1 + 1) > 0)
                    {
                        Message = args.Message.Substring(args.Message.IndexOf("]", x1 + 1) + 2);
                    }
                    else
                    {
                        Message = args.Message.Substring(x1 + 2);
                    }
                }
                catch
                {
                    // An index past the end, as with "[01000]" alone, throws and falls back to the
                    // raw text.
                    Message = args.Message;
                }
            }
        }

        public int ColumnNumber { get; private set; }

        public long RowNumber { get; private set; }

        public String Message { get; private set; }

        public String SqlState { get; private set; }
    }
}
