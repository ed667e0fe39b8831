/*
 * Records, per server URL and feature, whether a server meets the minimum version the feature
 * needs, and asks the client only when no entry is cached yet.
 */
using System;
using System.Collections.Generic;
using com.milato.cs4outlook.Utils;
using Cryptshare.API;

namespace com.milato.cs4outlook
{
    public class CompatibilityService
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private const string QuickVersion = "4.3";
        private const string TransferRevocationVersion = "4.5";

        /// <summary>
        /// Example: the first call for a server with Feature.Quick checks against "4.3" and caches
        /// the result, and later calls return it. A CryptshareException returns false without
        /// caching, so the next call asks again.
        /// </summary>
        public bool IsCompatibleWithFeature(Client client, Feature feature)
        {
            Args.AsRequired(client, "client");

            var key = new KeyValuePair<string, Feature>(client.ServerUrl, feature);

            if (serverFeatureMapping.ContainsKey(key))
                return serverFeatureMapping[key];


            string requiredVersion = GetRequiredVersion(feature);
            bool compatible = false;
            try
            {
                compatible = client.CheckCompatibility(requiredVersion);
            }
            catch (CryptshareException ex)
            {
                log.Warn(ex, "Failed to contact server '" + client.ServerUrl + "' to check for feature compatibility! Assuming incompatible...");
                return false;
            }

            serverFeatureMapping.Add(key, compatible);

            return compatible;
        }

        private string GetRequiredVersion(Feature feature)
        {
            switch (feature)
            {
                case Feature.Quick:
                    return QuickVersion;
                case Feature.TransferRevocation:
                    return TransferRevocationVersion;
                default:
                    // Any feature other than Quick or TransferRevocation throws here, before the
                    // client is contacted.
                    throw new NotSupportedException("No required version is specified for the given feature.");
            }
        }

        /// <summary>
        /// Keyed by the (server URL, feature) pair; each service instance keeps its own cache.
        /// </summary>
        private IDictionary<KeyValuePair<string, Feature>, bool> serverFeatureMapping
        {
            get;
            set;
        } = new Dictionary<KeyValuePair<string, Feature>, bool>();
    }
}
