namespace com.milato.cs4outlook.controllers.main
{
    /// <summary>
    /// Describes a proxy setting.
    /// </summary>
    public enum ProxyTypes
    {
        /// <summary>
        /// The systemwide .NET proxy settings will be used.
        /// </summary>
        SystemProxy,

        /// <summary>
        /// No proxy should be used, even if configured systemwide.
        /// </summary>
        NoProxy,

        /// <summary>
        /// Explicitly define a proxy with address, port and credentials.
        /// </summary>
        DefinedProxy
    }
}
