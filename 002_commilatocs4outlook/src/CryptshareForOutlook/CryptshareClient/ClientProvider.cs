/*
 * Builds a fresh Client from the given email address, connection and store path on each Get call,
 * caching nothing.
 */
using Cryptshare.API;

namespace CryptshareForOutlook.CryptshareClient
{
    internal class ClientProvider : IClientProvider
    {
        public IClient Get(string userEmailAddress, CryptshareConnection connection, string storePath)
        {
            return new Client(userEmailAddress, connection, storePath);
        }
    }
}
