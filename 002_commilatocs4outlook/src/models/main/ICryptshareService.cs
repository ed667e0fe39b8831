/*
 * Takes an account's settings object and returns a Cryptshare API IClient for it.
 */
using Cryptshare.API;
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.models.main
{
    public interface ICryptshareService
    {
        IClient GetClient(AccountSettingsObj accountSettings);
    }
}
