/*
 * Converts logging levels between the Cryptshare API's LoggingLevel, the add-in's
 * CryptshareLogLevel and NLog's LogLevel. Each method maps Trace through Error one to one and
 * falls back to Off for any other value.
 */
using com.milato.cs4outlook.controllers;
using Cryptshare.API;

namespace CryptshareForOutlook.Logging
{
    /// <summary>
    /// Maps the server's logging levels to the add-in's and to NLog's, and back.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Any value besides Trace through Error, Off included, gives CryptshareLogLevel.Off.
        /// </summary>
        public static CryptshareLogLevel ToCsoLogLevel(LoggingLevel level)
        {
            switch (level)
            {
                case LoggingLevel.Trace: return CryptshareLogLevel.Trace;
                case LoggingLevel.Debug: return CryptshareLogLevel.Debug;
                case LoggingLevel.Info: return CryptshareLogLevel.Info;
                case LoggingLevel.Warn: return CryptshareLogLevel.Warn;
                case LoggingLevel.Error: return CryptshareLogLevel.Error;
                default: return CryptshareLogLevel.Off;
            }
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as level.ToNLogLevel().
        /// </summary>
        public static NLog.LogLevel ToNLogLevel(this LoggingLevel level)
        {
            switch (level)
            {
                case LoggingLevel.Trace: return NLog.LogLevel.Trace;
                case LoggingLevel.Debug: return NLog.LogLevel.Debug;
                case LoggingLevel.Info: return NLog.LogLevel.Info;
                case LoggingLevel.Warn: return NLog.LogLevel.Warn;
                case LoggingLevel.Error: return NLog.LogLevel.Error;
                default: return NLog.LogLevel.Off;
            }
        }

        /// <summary>NLog's Fatal goes to the server as Error, its Off as Off.</summary>
        public static LoggingLevel ToCryptshareLevel(NLog.LogLevel level)
        {
            // Checks run from Trace upwards, and the first match returns. Any level not matched
            // falls through to Off.
            if (level == NLog.LogLevel.Trace) return LoggingLevel.Trace;
            if (level == NLog.LogLevel.Debug) return LoggingLevel.Debug;
            if (level == NLog.LogLevel.Info) return LoggingLevel.Info;
            if (level == NLog.LogLevel.Warn) return LoggingLevel.Warn;
            if (level == NLog.LogLevel.Error || level == NLog.LogLevel.Fatal) return LoggingLevel.Error;
            return LoggingLevel.Off;
        }
    }
}
