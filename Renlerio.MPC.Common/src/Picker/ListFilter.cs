/*
 * Base for the list filters. Subclasses set Valid and DataType while they are built and override
 * Accept. The base Accept marks itself invalid and rejects every value.
 */
namespace Renlerio.MPC.Common.Picker
{
    internal class ListFilter
    {
        protected ListFilterDataType DataType { get; set; }

        protected bool Valid { get; set; }

        public virtual bool Accept(string textToFilter)
        {
            Valid = false;
            return false;
        }
    }
}
