/*
 * Adjusts NLog at runtime from the add-in's own log-level enum. An integer setting is checked
 * against CryptshareLogLevel, and the result is mapped one to one onto an NLog level. The first
 * logging rule of the active configuration is then narrowed to the range from that level up to
 * Fatal. Existing loggers are reconfigured afterwards, so loggers created earlier, such as the
 * static ones in these controllers, pick up the change.
 */
using System;
using System.Linq;
using NLog;
using NLog.Config;

namespace com.milato.cs4outlook.controllers
{
    internal class ControllerLoggingStatic
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sets log level independently from the NLog.config file
        /// </summary>
        /// <remarks>
        /// This might be needed if the NLog.config could not be found.
        /// </remarks>
        internal static void SetLogging(CryptshareLogLevel logLevel)
        {
            log.Info("Setting log level to '" + logLevel + "'...");

            try
            {
                var logLvl = MapCryptshareLogLevelToNlogLogLevel(logLevel);

                log.Debug("Setting log level (" + logLevel + ") for logging rule...");

                // Only the first rule is changed. If there are no rules, First throws, and a null
                // Configuration throws too. Both land in the catch below and are only logged.
                var rule = LogManager.Configuration.LoggingRules.First();

                // The rule is enabled from logLvl up to Fatal.
                rule.SetLoggingLevels(logLvl, NLog.LogLevel.Fatal);

                log.Debug("Reconfiguring existing logger...");
                // Without this call, loggers created before the change keep their cached levels.
                LogManager.ReconfigExistingLoggers();
            }
            catch (Exception ex)
            {
                log.Error(ex, String.Format("Failed to set the log level ({0})!", logLevel));
            }
        }

        /// <summary>
        /// Parses an integer to a verbose description
        /// </summary>
        internal static CryptshareLogLevel MapLogLevel(int logLevelNumber)
        {
            // A number matching a defined member is cast directly. An undefined number is logged
            // as a warning and falls back to Trace, the most verbose level.
            if (Enum.IsDefined(typeof(CryptshareLogLevel), logLevelNumber))
                return (CryptshareLogLevel)logLevelNumber;
            else
            {
                log.Warn(String.Format("Log level number '{0}' has no equivalent in {1}. Trace will be the fall back result!", logLevelNumber, nameof(CryptshareLogLevel)));
                return CryptshareLogLevel.Trace ;
            }
        }

        /// <summary>
        /// Maps the Cryptshare specific log levels to NLog's counterpart
        /// </summary>
        internal static NLog.LogLevel MapCryptshareLogLevelToNlogLogLevel(CryptshareLogLevel csLogLevel)
        {
            switch (csLogLevel)
            {
                case CryptshareLogLevel.Off:
                    return NLog.LogLevel.Off;
                case CryptshareLogLevel.Trace:
                    return NLog.LogLevel.Trace;
                case CryptshareLogLevel.Debug:
                    return NLog.LogLevel.Debug;
                case CryptshareLogLevel.Info:
                    return NLog.LogLevel.Info;
                case CryptshareLogLevel.Warn:
                    return NLog.LogLevel.Warn;
                case CryptshareLogLevel.Error:
                    return NLog.LogLevel.Error;
                default:
                    // Any value without a case here throws. When called from SetLogging, that
                    // exception is caught and logged before the rule is touched, so the rule stays
                    // unchanged.
                    throw new ArgumentOutOfRangeException(nameof(csLogLevel), csLogLevel, "Failed to map the log level!");
            }
        }
    }
}
