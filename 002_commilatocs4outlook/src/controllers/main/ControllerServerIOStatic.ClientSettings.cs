using System;
using System.Collections.Generic;
using System.Linq;
using Cryptshare.API;
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.controllers.main
{
    internal partial class ControllerServerIOStatic
    {
        /// <summary>
        /// The client settings the server sets for this client, by option name. A failed request
        /// gives an empty dictionary, which leaves the local settings as they are.
        /// </summary>
        public static IDictionary<string, ServerOptionValue> GetClientSettingsFromServer(Client client)
        {
            lock (_getClientSettingsLock)
            {
                log.Info("Started to get client settings from server...");
                try
                {
                    if (client == null) throw new ArgumentNullException(nameof(client));
                    return client.RequestClientSettings().ToDictionary(option => option.Key, option => new ServerOptionValue
                    {
                        Value = option.Value.Value,
                        Restriction = option.Value.Restriction,
                        Type = option.Value.Type
                    });
                }
                catch (Exception e)
                {
                    log.Warn(e, "Failed to get client settings from server!");
                    return new Dictionary<string, ServerOptionValue>();
                }
            }
        }
    }
}
