/*
 * Holds the IDs chosen for a selective publish, parsed from a ';'-separated spec and written back
 * as /selective switches. IsCompileRequired reports whether lists, mappings, rules or formulas are
 * among them.
 */
using System.Linq;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class SelectivePublishOptions : PublishIdsOptions<PublishSelectiveType>
    {
        public override bool IsAllPublishIds(PublishSelectiveType type)
        {
            // HACK: DEPRECATED: Mappings can't do "all" as of 2.3; if we accidentally got /selective:mappings... and turned it to
            //  ALL, we clean up here
            if ((type == PublishSelectiveType.Mappings) && (this.IdLists.ContainsKey(type)))
            {
                // Any Mappings entry counts as all, whatever IDs it holds; other types fall
                // through to the base rule.
                return true;
            }

            return base.IsAllPublishIds(type);
        }

        public bool IsCompileRequired
        {
            get
            {
                // True when at least one of these four types is present.
                return ContainsType(PublishSelectiveType.Lists) ||
                    ContainsType(PublishSelectiveType.Mappings) ||
                    ContainsType(PublishSelectiveType.Rules) ||
                    ContainsType(PublishSelectiveType.Formulas);
            }
        }

        public static SelectivePublishOptions ParseSpec(string spec)
        {
            // Null or empty input gives null rather than an empty options object.
            if (string.IsNullOrEmpty(spec))
            {
                return null;
            }
            else
            {
                return PublishUtil.GetPublishIdSpec<SelectivePublishOptions>(spec.Split(';'));
            }
        }

        public string ToSpec()
        {
            // E.g. {Rules: [R1, R2], Lists: [ALL]} gives "/selective:Rules:R1,R2
            // /selective:Lists:ALL", in IdLists order.
            return string.Join(" ", this.IdLists.Select(x => x.Key + ":" + string.Join(",", x.Value)).Select(x => "/selective:" + x));
        }
    }
}
