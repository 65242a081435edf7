/*
 * Address family choice: None (0, the enum default), IPv4 or IPv6.
 */
namespace Melnolia.Data.MelnoliaClient
{
	public enum AddressFamilyPreference
	{
        None = 0,
		Ipv4 = 1,
		Ipv6 = 2
	};
}
