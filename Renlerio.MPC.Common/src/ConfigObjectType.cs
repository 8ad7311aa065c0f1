namespace Renlerio.MPC.Common
{
    /// <summary>  Values that represent ConfigObjectType. </summary>  
    public enum ConfigObjectType
    {
        /// <summary>
        ///     Unknown
        /// </summary>
        Unknown = 0,


        /// <summary>
        /// Serialized by number; Unknown (0) is what an unset value reads as.
        /// </summary>
        LineItem = 1,
        Series= 2,
        Model = 3,
        Category = 4,
        Option = 5,
        Property = 6
    }
}
