/*
 * Extension helpers that add a query parameter to a URI or append a relative path to it.
 */
using NLog;
using System;
using System.Web;

namespace com.milato.cs4outlook.custom.helpers
{
    public static class UriExtensions
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static Uri AddParameter(this Uri url, string paramName, string paramValue)
        {
            _logger.Trace("Adding parameters to given URI...");
            _logger.Trace("Parameter name - value: " + paramName + " - " + paramValue);

            UriBuilder uriBuilder = new UriBuilder(url.OriginalString);

            var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
            // Assigning by name replaces any existing value of that parameter instead of adding a
            // second one.
            queryParams[paramName] = paramValue;

            uriBuilder.Query = queryParams.ToString();

            return uriBuilder.Uri;
        }

        public static Uri Append(this Uri uri, string relativePath)
        {
            _logger.Trace("Adding path to URI (" + relativePath + ")...");

            Uri baseUri = uri.AbsoluteUri.EndsWith("/") ? uri : new Uri(uri.AbsoluteUri + "/");

            string relativePathFixed = relativePath.StartsWith("/") ? relativePath.Substring(1) : relativePath;

            return new Uri(baseUri, relativePathFixed);
        }
    }
}
