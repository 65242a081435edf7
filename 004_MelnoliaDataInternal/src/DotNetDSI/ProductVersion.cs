/*
 * Exposes the product version as one read-only static string.
 */
namespace Melnolia.Data.Internal.DotNetDSI
{
    class ProductVersion
    {
        public static readonly string VER_PRODUCTVERSION = "9.1.6.1012";
    }
}
