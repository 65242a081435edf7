namespace Melnolia.Data.Internal.DataEngine
{
    // The internal (inside the data engine) column data types.
    internal static class VInternalType
    {
        /// <summary>
        /// Numeric codes that identify engine-internal column types.
        /// </summary>
        internal const int Set = 0;
        internal const int Numeric = 2002;
    }
}
