using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies the type of query execution.
    /// </summary>
    [ComVisible(false)]
    public enum CursorType : int
    {
        /// <summary>
        /// Defines a one-pass forward-moving cursor which can only fetch forward row by row.
        /// </summary>
        ForwardOnly     = 0,
    }
}
