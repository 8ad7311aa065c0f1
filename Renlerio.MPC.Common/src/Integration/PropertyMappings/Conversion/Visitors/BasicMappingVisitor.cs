/*
 * Default IMappingVisitor. A header or reference element passes only if it is non-null and has at
 * least one mapping, and a mapping passes only if it is non-null. Derived visitors override these
 * methods to rewrite names or types and then call back here. Progress messages go to an optional
 * IProgress sink.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion.Visitors
{
    using System;
    using System.Linq;
    using Renlerio.MPC.Common.Utility;

    public class BasicMappingVisitor : IMappingVisitor
    {
        private readonly IProgress<ProgressMessageEventArgs> _progress;

        public BasicMappingVisitor(IProgress<ProgressMessageEventArgs> progress)
        {
            _progress = progress;
        }

        public virtual bool ValidateReferenceElement(ref ReferenceElement element)
        {
            // Mappings must not be null, since Any is called on it directly.
            return (element != null) && element.Mappings.Any();
        }

        public virtual bool ValidateHeaderElement(ref HeaderElement element)
        {
            return (element != null) && element.Mappings.Any();
        }

        public virtual bool ValidateMapping(HeaderElement element, ref OutboundPropElement mapping)
        {
            return (mapping != null);
        }

        public virtual bool ValidateMapping(ReferenceElement element, ref OutboundPropElement mapping)
        {
            return (mapping != null);
        }

        protected virtual void ReportProgress(string message, bool verbose)
        {
            this._progress?.Report(new ProgressMessageEventArgs(message, verbose));
        }

        /// <summary>
        /// Because of the null-conditional call, the message delegate is invoked only when a
        /// progress sink exists, so an expensive message is never built when nobody listens.
        /// </summary>
        protected virtual void ReportProgress(Func<string> messageFunk, bool verbose)
        {
            this._progress?.Report(new ProgressMessageEventArgs(messageFunk.Invoke(), verbose));
        }
    }
}
