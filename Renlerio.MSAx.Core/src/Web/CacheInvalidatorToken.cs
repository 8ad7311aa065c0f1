namespace Renlerio.MSAx.Core.Web
{
    /// <summary>
    /// Selects which cache to reset; All is the widest reset.
    /// </summary>
    public enum CacheInvalidatorToken
    {
        None,
        ContextProperties,
        /// <summary>
        /// InboundProperties is an alias for ContextProperties, so both tokens reset the same
        /// cache.
        /// </summary>
        InboundProperties = ContextProperties,
        MappedProperties,
        ItemCache,
        ProxyCache,
        All,
        /// <summary> The configurator's own (CPQ) caches, reset after a data publish. </summary>
        Cpq,
        /// <summary> Every AX cache, reset after a full publish. </summary>
        AllMSAx
    }

}
