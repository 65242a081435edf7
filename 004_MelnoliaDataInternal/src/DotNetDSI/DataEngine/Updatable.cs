using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies whether the column type is updatable (how the column can be updated in any form, such as in SELECT FOR UPDATE mode).
    /// </summary>
    [ComVisible(false)]
    public enum Updatable : short
    {
        /// <summary>
        /// The column is read only.
        /// </summary>
        ReadOnly        = 0,
        /// <summary>
        /// The column can be written into.
        /// </summary>
        Write           = 1,
        /// <summary>
        /// It is undefined if the column is updatable or not.
        /// </summary>
        Unknown         = 2,
    }
}
