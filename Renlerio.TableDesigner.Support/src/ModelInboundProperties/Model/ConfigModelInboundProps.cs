/*
 * Names one model's inbound property set for tree-view listing: it holds only the given id, always
 * reports itself as not a price list, and pads its display name.
 */
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Model {

    public class ConfigModelInboundProps : IEditableTable, ITreeViewTable {
        private const string _nameLeftPadding = "     ";

        public ConfigModelInboundProps(string name) {
            Id = name;
        }

        public string Id { get; }

        public bool IsPriceList => false;

        /// <summary>
        /// Five leading spaces, so an id of "M1" shows as "     M1".
        /// </summary>
        public string TableDisplayName => _nameLeftPadding + this.Id;
    }
}
