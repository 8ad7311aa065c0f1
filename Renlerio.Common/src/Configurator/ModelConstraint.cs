/*
 * Describes which variants of one model are allowed and whether the base model itself counts.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;

namespace Renlerio.Common.Configurator
{
    public class ModelConstraint
    {
        /// <summary>
        /// With no variant list, variants are unconstrained and the base model is included.
        /// </summary>
        public ModelConstraint(string modelId)
        {
            ModelId = modelId;
            IncludeBaseModel = true;
            ModelVariants = new HashSet<string>();
            AreModelVariantsConstrained = false;
        }

        public ModelConstraint(string modelId, IEnumerable<string> modelVariants, bool includeBaseModel = true)
        {
            ModelId = modelId;
            IncludeBaseModel = includeBaseModel;
            // Variant names are deduplicated ignoring case, so "V1" and "v1" become one entry.
            // Constrained is true only if at least one name remains.
            ModelVariants = MoreEnumerable.ToHashSet(modelVariants, System.StringComparer.InvariantCultureIgnoreCase);
            AreModelVariantsConstrained = ModelVariants.Count() > 0;
        }

        public IReadOnlyCollection<string> ModelVariants { get; }
        
        public string ModelId { get; }

        public bool IncludeBaseModel { get; }

        public bool AreModelVariantsConstrained { get; }
    }
}
