namespace Renlerio.MSAx.Core
{
    /// <summary>
    /// Simple type to allow object refresh with SourceObject property.
    /// </summary>
    /// <typeparam name="T">When T is a Dynamics SDK type assigned to the SourceObject property that property will be in scope for LineNumberBehaviorUtility, otherwise the SourceObject will not be accessible unless you reassign it as is appropriate for your usage.</typeparam>
    public abstract class LineNumberInfoSource<T> : LineNumberInfo
    {
        /// <summary>
        /// Only carried along with the line. The numbering utility never reads or writes it.
        /// </summary>
        public T SourceObject { get; set; }
    }
}
