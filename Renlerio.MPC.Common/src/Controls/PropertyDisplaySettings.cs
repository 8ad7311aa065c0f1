namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// A property's display settings, stored as JSON with the category property. List properties
    /// use ListSettings and range properties RangeSettings; the other one stays null.
    /// </summary>
    public sealed class PropertyDisplaySettings
    {
        public PropertyListDisplaySettings ListSettings { get; set; }

        public PropertyRangeDisplaySettings RangeSettings { get; set; }
    }

    /// <summary>
    /// How a list property is shown; ValueMode and UpdateServer apply to the slider only.
    /// </summary>
    public sealed class PropertyListDisplaySettings
    {
        public PropertyListDisplayMode DisplayMode { get; set; } = PropertyListDisplayMode.None;

        public PropertyRangeValueMode ValueMode { get; set; } = PropertyRangeValueMode.Current;

        public PropertyRangeUpdateServer UpdateServer { get; set; } = PropertyRangeUpdateServer.OnBlur;
    }

    /// <summary>
    /// How a range property is shown; ValueMode, UpdateServer and Step apply to the slider only.
    /// </summary>
    public sealed class PropertyRangeDisplaySettings
    {
        public PropertyRangeDisplayMode DisplayMode { get; set; } = PropertyRangeDisplayMode.None;

        public PropertyRangeValueMode ValueMode { get; set; } = PropertyRangeValueMode.Current;

        public PropertyRangeUpdateServer UpdateServer { get; set; } = PropertyRangeUpdateServer.OnBlur;

        /// <summary>
        /// The slider's step.
        /// </summary>
        public decimal Step { get; set; } = 1m;
    }
}
