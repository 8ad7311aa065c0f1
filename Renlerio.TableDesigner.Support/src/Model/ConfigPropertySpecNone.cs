/*
 * Represents the absence of a property specification as one shared instance. It has no sources and
 * yields an empty sequence for any source type. Cloning returns that same object, so reference
 * comparisons against Instance still hold after copying.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.MPC.Common;

namespace Renlerio.TableDesigner.Support.Model
{
    [DebuggerDisplay("NONE")]
    public class ConfigPropertySpecNone : ConfigPropertySpecBase
    {
        private static readonly ConfigPropertySpecNone _instance = new ConfigPropertySpecNone();

        private ConfigPropertySpecNone()
            : base(ConfigPropertySpecType.None, null)
        {
        }

        public static ConfigPropertySpecNone Instance { get { return _instance; } }
        protected override string SpecifierTextRegex { get { return null; } }

        public override bool HasSources { get { return false; } }

        public override bool HasSourcesOfType(ConfigPropertySourceType sourceType) { return false; }

        public override IEnumerable<T> GetSourcesOfType<T>(ConfigPropertySourceType sourceType)
        {
            yield break;
        }

        public override ConfigPropertySpecBase Clone()
        {
            return this;
        }
    }
}
