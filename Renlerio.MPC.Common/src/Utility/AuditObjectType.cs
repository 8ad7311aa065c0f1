namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Identifies the type of object that generated an <see 
    /// cref="AuditInfo"/> object.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Several types of objects exist in a configuration database and in 
    /// a configurator program. During various processes, these 
    /// objects may be modified and a corresponding audit event will be 
    /// logged.
    /// </para>
    /// <para>
    /// This enum is used with the value of <see cref="AuditInfoEventArgs.
    /// EventMessage"/> to communicate that change to the Publisher. Along 
    /// with the event, the enum is also passed as the first element of 
    /// this property.
    /// </para>
    /// </remarks>
    public enum AuditObjectType
    {
        /// <summary>
        /// Sent as the first element of the event message, so member order and values matter to
        /// anyone receiving it.
        /// </summary>
        Database,

        Series,

        Model,

        Category,

        Option,

        Property,

        Formula,

        Rule
    }
}
