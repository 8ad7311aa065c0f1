namespace Renlerio.MPC.Common.Integration
{
    public enum ImportType
    {
        Root = 0,
        Child = 1,
        ChildInProgress = 2
    }

    public enum SaveType
    {
        Add = 0,
        Remove = 1,
        Update = 2,
        CommitConfigOnly = 3,
        FullCreate = Add,
        UpdateConfigOnly = CommitConfigOnly
    }

    /// <summary>
    /// Values are distinct powers of two backed by long, so features combine bitwise and the next
    /// one would be 8L. There is no Flags attribute, so ToString of a combination such as 3L prints
    /// the number.
    /// </summary>
    public enum WebIntegratorFeature : long
    {
        None = 0L,
        Recalculate = 1L,
        ConfigImport = 2L,
        ConfigForwardingPolicy = 4L
    }

    /// <summary>
    /// Numbers are explicit, so reordering members keeps their values; a new entry takes the next
    /// free number, 26.
    /// </summary>
    public enum WebPathEntry
    {
        RenlerioFolder = 0,
        ConfigFolder = 1,
        ConfigImagesFolder = 2,
        ConfigScriptsFolder = 3,
        ConfigJSControlsFolder = 4,
        ConfigServerFilesFolder = 5,
        ConfigUIFolder = 6,
        ConfigHandlersFolder = 7,
        SiteFolder = 8,
        SiteCompositingFolder = 9,
        SitePagesFolder = 10,
        SiteImagesFolder = 11,
        SiteStylesFolder = 12,
        SiteControlsFolder = 13,
        SiteScriptsFolder = 14,
        SiteConfigFolder = 15,
        SiteResourcesFolder = 16,
        SiteResourcesDocumentsFolder = 17,
        SiteResourcesImagesFolder = 18,
        SiteResourcesPagesFolder = 19,
        SiteResourcesScriptsFolder = 20,
        SiteResourcesStylesFolder = 21,
        SiteResourcesTransformsFolder = 22,
        SiteResourcesUserFolder = 23,
        ServicesFolder = 24,
        SignalR = 25,
        Scripts = ConfigScriptsFolder
    }

    public enum WebPathType
    {
        Virtual = 0,
        Physical = 1,
        RawVirtual = 2,
        File = Physical
    }

    public enum WebUserPathEntry
    {
        ThemeFolder = 0,
        StyleFolder = 1
    }
}
