/*
 * Orders tree nodes by what their Tag holds, reading the sort choices from the shared
 * PropertySelectorParameters on every comparison. Two ItemCategory tags compare by the chosen
 * category attribute and two PropertySelectorItem tags by the chosen property attribute. When
 * either tag is a string, the string rule decides, and any other pair counts as equal.
 */
using System.Collections;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class NodeSorter : IComparer
    {
        private readonly PropertySelectorParameters _parameters;

        public NodeSorter(PropertySelectorParameters parameters)
        {
            _parameters = parameters;
        }

        public int Compare(object x, object y)
        {
            var xNode = x as TreeNode;
            var yNode = y as TreeNode;

            // The as casts give null for a missing or differently typed Tag, so a category paired
            // with a property falls through to the string-tag check.
            var xCategory = xNode.Tag as ItemCategory;
            var yCategory = yNode.Tag as ItemCategory;
            if (xCategory != null && yCategory != null)
            {
                return compareCategories(xCategory, yCategory);
            }
            
            var xAttribute = xNode.Tag as PropertySelectorItem;
            var yAttribute = yNode.Tag as PropertySelectorItem;
            if (xAttribute != null && yAttribute != null)
            {
                return compareProperties(xAttribute, yAttribute);
            }

            var xNodeTag = xNode.Tag as string;
            var yNodeTag = yNode.Tag as string;
            if (xNodeTag != null || yNodeTag != null)
            {
                return compareStringTags(xNodeTag, yNodeTag);
            }

            return 0;
        }

        /// <summary>
        /// Nodes with a string tag come before nodes without one; for example, a string-tagged node
        /// against a category node gives -1 when it is x and 1 when it is y.
        /// </summary>
        private int compareStringTags(string xNodeTag, string yNodeTag)
        {
            if (xNodeTag != null && yNodeTag != null)
            {
                return string.Compare(xNodeTag, yNodeTag);
            }

            if (xNodeTag != null)
            {
                return -1;
            }

            if (yNodeTag != null)
            {
                return 1;
            }

            return 0;
        }

        private int compareCategories(ItemCategory xCategory, ItemCategory yCategory)
        {
            switch (_parameters.CategorySortAttribute)
            {
                case CategorySortAttribute.SeqNo:
                    // Subtraction gives the sign of the order: SeqNo 3 against 7 yields -4,
                    // placing x first.
                    return xCategory.SeqNo - yCategory.SeqNo;
                case CategorySortAttribute.Description:
                    return string.Compare(xCategory.DisplayName, yCategory.DisplayName);
                case CategorySortAttribute.Id:
                // Id is also the ordering for any attribute value not listed above.
                default:
                    return string.Compare(xCategory.Id, yCategory.Id);
            }
        }

        private int compareProperties(PropertySelectorItem xProperty, PropertySelectorItem yProperty)
        {
            switch (_parameters.PropertySortAttribute)
            {
                case PropertySortAttribute.SeqNo:
                    return xProperty.SeqNo - yProperty.SeqNo;
                case PropertySortAttribute.Label:
                    return string.Compare(xProperty.DisplayName, yProperty.DisplayName);
                case PropertySortAttribute.Id:
                default:
                    return string.Compare(xProperty.Id, yProperty.Id);
            }
        }
    }
}
