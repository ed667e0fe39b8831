/*
 * Opens a Cryptshare web service connection for the Outlook add-in by giving the base class the
 * service URI, fixed product identifiers, the add-in version and 20.
 */
using Cryptshare.API;
using com.milato.cs4outlook.custom.helpers;

namespace com.milato.cs4outlook.custom.main
{
    class CS4OutlookConnection :
        CryptshareConnection
    {
        private const string PRODUCT_ID = "YOUR_PRODUCT_ID";
        internal static readonly string PRODUCT_KEY = "client.Outlook";

        public CS4OutlookConnection(WebServiceUri cswebserviceuri) : base(cswebserviceuri, CS4OutlookConnection.PRODUCT_ID, CS4OutlookConnection.PRODUCT_KEY, VersionInfo.Addin, 20)
        {

        }
    }
}
