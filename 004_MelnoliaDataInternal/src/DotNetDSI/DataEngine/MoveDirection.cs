using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Indicates how and how far to move a cursor (result set row pointer); used only for forward-only cursors.
    /// </summary>
    [ComVisible(false)]
    public enum MoveDirection
    {
        /// <summary>
        /// Moves the cursor to the first row in the cursor.
        /// </summary>
        First,
        /// <summary>
        /// Moves the cursor to the last row in the cursor.
        /// </summary>
        Last,
        /// <summary>
        /// Moves the cursor <c>offset</c> number of rows forward from the current cursor location.
        /// </summary>
        Next,
        /// <summary>
        /// Moves the cursor <c>offset</c> number of rows backward from the current cursor location.
        /// </summary>
        Prior,
        /// <summary>
        /// Moves the cursor to the row whose index is <c>offset</c> (0-based).
        /// </summary>
        Absolute,
        /// <summary>
        /// Moves to a row marked by a bookmark; forward-only cursors can't do this.
        /// </summary>
        Bookmark,
        /// <summary>
        /// Moves the cursor <c>offset</c> number of rows forward from the current cursor location.
        /// 
        /// </summary>
        Relative,
    }
}
