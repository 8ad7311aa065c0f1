namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    /// <summary>
    /// Represents a single filter that can be applied to make the results on ReadMultiple more selective.
    /// </summary>
    public class MSNavEntityFilter
    {
        /// <summary>
        /// Gets or sets the name of the field on which the filter works on.
        /// </summary>
        /// <value>The name of the field on which the filter works on.</value>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the criteria (as a string).
        /// </summary>
        /// <value>The criteria (as a string).</value>
        public string Criteria { get; set; }
    }
}
