/*
 * Contract that yields an IClient for an email address, connection and store path.
 */
using Cryptshare.API;

namespace CryptshareForOutlook.CryptshareClient
{
    internal interface IClientProvider
    {
        IClient Get(string userEmailAddress, CryptshareConnection connection, string storePath);
    }
}
