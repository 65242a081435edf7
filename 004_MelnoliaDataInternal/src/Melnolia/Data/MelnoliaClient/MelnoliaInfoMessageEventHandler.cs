/*
 * Handler signature receiving the sender and a MelnoliaInfoMessageEventArgs for informational
 * messages.
 */
namespace Melnolia.Data.MelnoliaClient
{
    public delegate void MelnoliaInfoMessageEventHandler(object sender, MelnoliaInfoMessageEventArgs e);
}
