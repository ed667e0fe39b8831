/*
 * Turns an exception into a modal error window. Cryptshare server and client exceptions get a
 * localized text looked up by their numeric code, CustomException is shown without a message, and
 * any other exception keeps the caller's message. The window is queued on its dispatcher rather
 * than shown at once. Failures inside the try block are only logged, not rethrown, so
 * ProcessException can be called from catch blocks elsewhere.
 */
using System;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.windows;
using Cryptshare.API;
using NLog;
using LanguageDictionary = Tomers.WPF.Localization.LanguageDictionary;


namespace com.milato.cs4outlook.controllers
{
    /// <summary>
    /// Handles all incoming exceptions from all API classes
    /// </summary>
    internal class ControllerExceptionsStatic
    {
        private static ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Places all incoming exceptions in the right category
        /// </summary>
        public static void ProcessException(Exception exception, string message = null)
        {
            log.Error(exception, "INCOMING CRYPTSHARE EXCEPTION TO PROCESS");

            try
            {
                // Logs the caller's message before the branches below may replace it with a
                // translated one.
                log.Error(message, exception);
                WindowException winEx;

                // Checks whether exception type is "CryptshareServerException"
                if (exception is CryptshareServerException)
                {
                    // Example: a server exception with Code 12 looks up the key
                    // "ServerException_12" with the "Text" argument in the current language
                    // dictionary.
                    var key = "ServerException_" + (exception as CryptshareServerException).Code;
                    message = LanguageDictionary.Current.Translate<string>(key, "Text");
                    winEx = new WindowException(exception, message);
                }
                else if (exception is ClientException)
                {
                    var key = "ClientException_" + (exception as ClientException).Code;

                    message = LanguageDictionary.Current.Translate<string>(key, "Text");

                    // Code -1 would build the key "ClientException_-1", so it is replaced by the
                    // dedicated key "ClientException_minus1".
                    if ((exception as ClientException).Code == -1)
                        message = LanguageDictionary.Current.Translate<string>("ClientException_minus1", "Text");

                    winEx = new WindowException(exception, message);
                }
                else if (exception is CustomException)
                    winEx = new WindowException(exception, null);
                else
                    winEx = new WindowException(exception, message);

                // Use the "BeginInvoke" method so the window is shown later, after the current process has finished.
                winEx?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    winEx.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                // A failure while building or queuing the window ends here and is only logged, so
                // the caller never sees it.
                log.Error(ex, "ERROR WHILE PROCESSING CRYPTSHARE EXCEPTION");

            }
        }
    }
}
