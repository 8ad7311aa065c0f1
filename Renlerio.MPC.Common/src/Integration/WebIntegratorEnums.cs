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
    /// free number, 28. The named members after CoreEntry are the names callers give the folders.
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
        /// <summary>
        /// Not a folder: the common start of the picker pages' paths (Picker.aspx, PickerOut.aspx).
        /// </summary>
        Picker = 26,
        /// <summary>
        /// The installation's root, under which the core libraries look up the override files a
        /// setting names by relative path (such as the AX BOM transforms).
        /// </summary>
        CoreEntry = 27,
        Scripts = ConfigScriptsFolder,
        Root = RenlerioFolder,
        Empty = RenlerioFolder,
        ConfigDir = ConfigFolder,
        Images = ConfigImagesFolder,
        ImagesPath = ConfigImagesFolder,
        UIImages = ConfigImagesFolder,
        InformationalImages = ConfigImagesFolder,
        BinPath = ConfigScriptsFolder,
        UserInterface = ConfigJSControlsFolder,
        DataPath = ConfigServerFilesFolder,
        ConfiguratorUI = ConfigUIFolder,
        ConfiguratorErrorPages = ConfigUIFolder,
        Error = ConfigUIFolder,
        UserControls = ConfigUIFolder,
        WebConfiguratorPath = ConfigUIFolder,
        BaseConfigurator = ConfigUIFolder,
        Configurator = ConfigHandlersFolder,
        PublishSet = SiteImagesFolder,
        Option = SiteImagesFolder,
        OptionImage = SiteImagesFolder,
        Styles = SiteStylesFolder,
        StylesRootFolder = SiteStylesFolder,
        Theme = SiteStylesFolder,
        Themes = SiteStylesFolder,
        System = SiteStylesFolder,
        Accordion = SiteStylesFolder,
        CustomWebControlsPath = SiteControlsFolder,
        UserDataFolder = SiteControlsFolder,
        WebResources = SiteResourcesFolder,
        ConfiguratorData = SiteResourcesPagesFolder,
        CpqScripts = SiteResourcesScriptsFolder,
        CpqStyles = SiteResourcesStylesFolder,
        UserStylesFolder = SiteResourcesStylesFolder,
        Xsl = SiteResourcesTransformsFolder,
        HostTransforms = SiteResourcesTransformsFolder,
        VaultAssetDynamicXsl = SiteResourcesTransformsFolder,
        ConfiguratorQuickViewFiles = SiteResourcesTransformsFolder,
        File100 = SiteResourcesTransformsFolder,
        Signalr = SignalR,
        WebComponents = SignalR
    }

    public enum WebPathType
    {
        Virtual = 0,
        Physical = 1,
        RawVirtual = 2,
        /// <summary>
        /// The virtual path prefixed with the request's scheme, host and port.
        /// </summary>
        Absolute = 3,
        File = Physical,
        Local = Physical,
        MapPath = Physical,
        ConfiguratorDefaultContent = Physical,
        Bin = Virtual,
        Relative = Virtual,
        ClientRelative = Virtual,
        ImagePath = Virtual,
        ConfiguratorControl = Virtual,
        VirtualNoSlash = Virtual,
        /// <summary>
        /// The path without a cookieless session id, for server-side use (Server.Transfer, route
        /// mapping).
        /// </summary>
        Reference = RawVirtual,
        Api = RawVirtual
    }

    public enum WebUserPathEntry
    {
        ThemeFolder = 0,
        StyleFolder = 1,
        Styles = StyleFolder,
        BrandStyle = StyleFolder,
        Unencrypted = StyleFolder,
        Images = StyleFolder,
        UIImages = StyleFolder,
        ClickThruImages = StyleFolder,
        UserContentImages = StyleFolder,
        UserPath = StyleFolder
    }
}
