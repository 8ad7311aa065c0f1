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
        All
    }

}
