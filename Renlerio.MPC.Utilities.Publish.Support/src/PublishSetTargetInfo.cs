/*
 * Pairs the target publish set identifier with the target database version string as a read-only
 * value that the contexts create.
 */
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public class PublishSetTargetInfo
    {
        private readonly PublishSetIdentifier _pubSetId;
        private readonly string _targetDbVersion;

        internal PublishSetTargetInfo(PublishSetIdentifier pubSetId, string targetDbVersion)
        {
            this._pubSetId = pubSetId;
            // The version may be null, as when a staged manifest has no targetDbVersion attribute.
            this._targetDbVersion = targetDbVersion;
        }

        public PublishSetIdentifier Ident
        {
            get { return this._pubSetId; }
        }

        public string TargetDbVersion
        {
            get { return this._targetDbVersion; }
        }
    }
}
