using System;
using NLog;
using Redemption;

namespace com.milato.cs4outlook.custom.redemption
{
    /// <summary>
    /// Creates the Redemption objects from the library shipped beside the add-in (no
    /// registration needed). The start-up sets where the 32- and 64-bit libraries lie.
    /// </summary>
    public static class RedemptionLoader
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static string DllLocation32Bit { get; set; }

        public static string DllLocation64Bit { get; set; }

        /// <summary>A new, not yet logged-on session of the library matching the process.</summary>
        public static RDOSession new_RDOSession()
        {
            log.Trace("Creating RDOSession from {0}", Environment.Is64BitProcess ? DllLocation64Bit : DllLocation32Bit);
            return new RDOSession();
        }
    }
}
