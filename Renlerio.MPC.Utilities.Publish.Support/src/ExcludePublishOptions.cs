/*
 * Holds IDs to leave out of a publish. They are parsed from a ';'-separated spec through
 * PublishUtil.GetPublishIdSpec and written back as /exclude switches.
 */
using System.Linq;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class ExcludePublishOptions : PublishIdsOptions<PublishSelectiveType>
    {
        public static ExcludePublishOptions ParseSpec(string spec)
        {
            // Null or empty input yields null, not an empty options object.
            if (string.IsNullOrEmpty(spec))
            {
                return null;
            }
            else
            {
                return PublishUtil.GetPublishIdSpec<ExcludePublishOptions>(spec.Split(';'));
            }
        }

        public string ToSpec()
        {
            // Produces one switch per type, joined by spaces: {Lists: [A, B]} gives
            // "/exclude:Lists:A,B".
            return string.Join(" ", this.IdLists.Select(x => x.Key + ":" + string.Join(",", x.Value)).Select(x => "/exclude:" + x));
        }
    }
}
