/*
 * Holds an immutable triple of a publish set number and two string ids, fixed in the constructor
 * and read back through get-only properties.
 */
namespace Renlerio.TableDesigner.Support.Providers
{
    internal sealed class LookupUsage
    {
        private readonly int _publishSetId;
        private readonly string _catId;
        private readonly string _propId;

        /// <summary>
        /// Stores each argument as given with no checks, so null or empty ids pass through
        /// unchanged.
        /// </summary>
        public LookupUsage(int publishSetId, string catId, string propId)
        {
            _publishSetId = publishSetId;
            _catId = catId;
            _propId = propId;
        }

        public int PublishSetId { get { return _publishSetId; } }
        public string CatId { get { return _catId; } }
        public string PropId { get { return _propId; } }
    }
}
