using System;
using System.Diagnostics;
using System.IO;

namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Identity is the publish set plus the control path, compared without regard to case.
    /// </summary>
    [DebuggerDisplay("{ControlPath} ({PublishSetId}:{PublishSetName}:{PublishSetGuid})")]
    public class TemplateIdentifier : PublishSetIdentifier, ITemplateIdentifier
    {
        // Specialized constructor for creating unspecified singleton
        /// <summary>
        /// Infrastructure: Do not call.
        /// </summary>
        protected TemplateIdentifier()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="publishSetId"></param>
        /// <param name="controlPath"></param>
        public TemplateIdentifier(IPublishSetIdentifier publishSetId, string controlPath) : base(publishSetId.PublishSetId, publishSetId.PublishSetGuid, publishSetId.PublishSetName)
        {
            // The path is not validated; a null or empty path instead makes the template report
            // itself unresolved.
            ControlPath = controlPath;
        }

        /// <summary>
        /// ControlName
        /// </summary>
        public string ControlName => Path.GetFileName(ControlPath);

        /// <summary>
        /// ControlPath
        /// </summary>
        public string ControlPath { get; }

        /// <summary>
        /// Whether or not a specific publish set was selected at creation time.
        /// Only possible in scenarios where history and/or early publish sets is available.
        /// </summary>
        public override bool Unresolved => base.Unresolved || string.IsNullOrEmpty(ControlPath);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            var other = obj as TemplateIdentifier;
            return !ReferenceEquals(null, other) && Equals(other);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            // Case-insensitive hashing of the path matches the case-insensitive comparison in
            // Equals.
            if (ControlPath != null) hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(ControlPath);
            return hashCode;
        }

        public bool Equals(TemplateIdentifier other)
        {
            return base.Equals(other) && string.Equals(ControlPath, other.ControlPath, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return ControlPath;
        }

        public static bool operator ==(TemplateIdentifier a, TemplateIdentifier b)
        {
            if (ReferenceEquals(null, a) && ReferenceEquals(null, b)) return true;
            if (ReferenceEquals(null, a) || ReferenceEquals(null, b)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(TemplateIdentifier a, TemplateIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Singleton representation of an unspecified or invalid template.
        /// </summary>
        public static TemplateIdentifier Unspecified { get; } = new TemplateIdentifier();
    }
}
