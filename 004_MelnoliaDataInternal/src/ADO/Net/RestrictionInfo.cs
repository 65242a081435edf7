/*
 * Plain mutable value type pairing a restriction name with its default.
 */
namespace Melnolia.Data.Internal.ADO.Net
{
    public struct RestrictionInfo
    {
        public string m_Name;
        public string m_Default;
    }
}
