/*
 * Treats two key/ModelConstraint pairs as equal by key alone, compared with AreEqual, and ignores
 * the constraints. Hashes come from the key string's own GetHashCode.
 */
using System.Collections.Generic;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configurator
{
    public class ModelDictionaryComparer : IEqualityComparer<KeyValuePair<string, ModelConstraint>>
    {
        public static ModelDictionaryComparer Instance = new ModelDictionaryComparer();

        public bool Equals(KeyValuePair<string, ModelConstraint> x, KeyValuePair<string, ModelConstraint> y)
        {
            return x.Key.AreEqual(y.Key);
        }

        public int GetHashCode(KeyValuePair<string, ModelConstraint> obj)
        {
            return obj.Key.GetHashCode();
        }
    }
}
