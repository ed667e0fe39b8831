using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.custom.main;

namespace com.milato.cs4outlook.models.main
{
    /// <summary>
    /// Builds secure-transfer clients per account from the account settings and the user's client
    /// store location.
    /// </summary>
    internal class CryptshareService : ICryptshareService
    {
        private readonly IUserSettingsService _userSettingsService;

        public CryptshareService(IUserSettingsService userSettingsService)
        {
            _userSettingsService = userSettingsService;
        }

        /// <summary>
        /// Get an instance of the <see cref="Cryptshare.API.IClient"/>.
        /// It is initialized with the <see cref="AccountSettingsObj.ServerUrl"/> of the provided <see cref="AccountSettingsObj"/> object.
        /// </summary>
        public Cryptshare.API.IClient GetClient(AccountSettingsObj accountSettings)
        {
            // A new client is created on every call; the account's e-mail address identifies the
            // sender and the server URL selects the endpoint, and an invalid URL surfaces from the
            // WebServiceUri constructor.
            var cryptshareClient = new Cryptshare.API.Client(
                accountSettings.EMailAddress, 
                new CS4OutlookConnection(new Cryptshare.API.WebServiceUri(accountSettings.ServerUrl)),
                _userSettingsService.ClientStoreLocation);
            return cryptshareClient;
        }
    }
}
