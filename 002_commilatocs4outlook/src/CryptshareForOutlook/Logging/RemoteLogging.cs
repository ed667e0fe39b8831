/*
 * Forwards this add-in's NLog output to the Cryptshare server when the server's logging settings
 * allow it. Configure picks the first stored user account and builds a client for it. It then
 * fetches the logging settings and records the client id, server URL and level for other code to
 * read. Only if logging is enabled and not Off does it register an NLog method-call target that
 * uploads events through that client. A failure along the way is logged as a warning and leaves
 * remote logging off, and a later upload failure makes the target remove itself from the global
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cryptshare.API;
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using CryptshareForOutlook.CryptshareClient;
using NLog;
using NLog.Targets;

namespace CryptshareForOutlook.Logging
{
    public class RemoteLogging
    {
        /// <summary>
        /// The target registration, its routing rule, its removal and the IsRemoteLoggingEnabled
        /// check all use this name, so all four must agree.
        /// </summary>
        private const string REMOTE_LOGGING_TARGET_IDENTIFIER = "RemoteLoggingTarget";

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IUserSettingsService _userSettingsService;
        private readonly IClientProvider _clientProvider;

        /// <summary>
        /// ClientId, TargetServerUrl and LogLevel stay unset until Configure receives logging
        /// settings from the server.
        /// </summary>
        internal string ClientId { get; private set; }
        internal string TargetServerUrl { get; private set; }
        internal CryptshareLogLevel LogLevel { get; private set; }

        internal bool IsRemoteLoggingEnabled
        {
            // Reads the global NLog configuration, not this instance. It is true from the moment
            // the target is added until an upload failure removes it.
            get => LogManager.Configuration.AllTargets.Any(target => target.Name == REMOTE_LOGGING_TARGET_IDENTIFIER);
        }

        internal RemoteLogging() : this(PersistentDataModelUserSettings.Instance, new ClientProvider())
        {
        }

        internal RemoteLogging(IUserSettingsService userSettingsService, IClientProvider clientProvider)
        {
            _userSettingsService = userSettingsService.AsRequired(nameof(userSettingsService));
            _clientProvider = clientProvider.AsRequired(nameof(clientProvider));
        }

        internal async Task Configure()
        {
            // Without a usable account there is no client, and Configure ends quietly with the
            // properties left unset.
            var client = TryGetDefaultUserAccountClient();
            if (client == null) return;

            LoggingSettings loggingSettings;
            try
            {
                loggingSettings = await client.GetLoggingSettingsAsync();
            }
            catch (CryptshareException e)
            {
                _logger.Warn(e, "Failed to acquire logging settings; remote logging is most probably disabled.");
                return;
            }

            // Runs before the enabled check, so the id, URL and level are recorded even when
            // remote logging stays off.
            PopulateLogSettingsForApplicationWideUse(client, loggingSettings);

            if (!loggingSettings.IsEnabled || loggingSettings.Level == LoggingLevel.Off)
            {
                _logger.Debug($"Remote logging for client '{client.ClientId}' is disabled.");
                return;
            }

            // The target keeps the client's upload method, and with it this client, for as long as
            // the target is registered.
            AddRemoteLoggingTarget(client.UploadLogsAsync, loggingSettings.Level.ToNLogLevel());

            _logger.Trace($"Remote logging for client '{client.ClientId}' enabled.");
        }

        private void PopulateLogSettingsForApplicationWideUse(IClient client, LoggingSettings loggingSettings)
        {
            ClientId = client.ClientId;
            TargetServerUrl = client.ServerUrl;
            LogLevel = LogHelper.ToCsoLogLevel(loggingSettings.Level);
        }

        private static void AddRemoteLoggingTarget(Func<ICollection<LogEntry>, Task> operation, NLog.LogLevel logLevel)
        {
            // Each log event is uploaded as its own one-element batch, carrying the mapped
            // Cryptshare level and the formatted message.
            var target = new MethodCallTarget(REMOTE_LOGGING_TARGET_IDENTIFIER, async (logEvent, parms) =>
            {
                var logEntries = new[] {new LogEntry(LogHelper.ToCryptshareLevel(logEvent.Level), logEvent.FormattedMessage)};
                try
                {
                    await operation.Invoke(logEntries);
                }
                catch (CryptshareException e)
                {
                    // We can't log to make the log service aware of this, lest we risk recursion! xD
                    LogManager.Configuration.RemoveTarget(REMOTE_LOGGING_TARGET_IDENTIFIER);
                    // Reapplies the configuration to loggers that already exist so they stop
                    // writing to the removed target. The warning after it then reaches only the
                    // remaining targets.
                    LogManager.ReconfigExistingLoggers();
                    _logger.Warn(e, "Failed to perform remote logging; target disabled.");
                }
            });

            LogManager.Configuration.AddTarget(target);
            // Routes events from the given level up to Error into the target, while Fatal lies
            // above the maximum and stays local. For example, a level of Warn sends Warn and Error
            // events.
            LogManager.Configuration.AddRule(logLevel, NLog.LogLevel.Error, REMOTE_LOGGING_TARGET_IDENTIFIER);
            LogManager.ReconfigExistingLoggers();
        }

        private IClient TryGetDefaultUserAccountClient()
        {
            // Only the first stored account is considered.
            var defautlUserAccount = _userSettingsService.UserAccounts.FirstOrDefault();
            if (defautlUserAccount == null) return null;

            // The email address, the server URL and the client store location must all be
            // non-null. If any one is missing, the method treats it as having no account.
            if (defautlUserAccount.EMailAddress is not { } emailAddress || defautlUserAccount.ServerUrl is not { } serverUrl || _userSettingsService.ClientStoreLocation is not { } storeLocation)
            {
                _logger.Warn("User account information is incomplete; assuming no user account is available.");
                return null;
            }

            try
            {
                var connection = new CS4OutlookConnection(new WebServiceUri(serverUrl));
                var client = _clientProvider.Get(emailAddress, connection, storeLocation);

                return client;
            }
            catch (CryptshareException e)
            {
                // Only CryptshareException is handled here. Other exceptions from building the
                // connection or client propagate out of Configure.
                _logger.Warn(e, "Failed to create Client from default user account; assuming no user account is available.");
                return null;
            }
        }
    }
}
