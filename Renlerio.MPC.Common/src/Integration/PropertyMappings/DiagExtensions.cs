/*
 * Extension methods build one-line or indented debug text for mapping objects, using Diag
 * formatting helpers. The reference entity version nests the debug text of its child entities and
 * keys under an indented prefix, so nested output lines up under its labels.
 */
using System;
using Renlerio.Core.Utility.Diagnostics;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
    internal static class DiagExtensions
    {
        [Pure]
        [NotNull]
        public static string ToDebugString([NotNull] this MappedEntityModel model, [NotNull] string linePrefix = "")
        {
            // Reading DisplayName can throw, so the failure message is put into the text in its
            // place. This keeps a debug dump from breaking on one bad model.
            string displayName;
            try
            {
                displayName = model.DisplayName;
            }
            catch (Exception e)
            {
                displayName = "[DisplayName ERROR: " + e.Message + "]";
            }
            return String.Format("{0}, {1}",
                Diag.StringInfo(displayName),
                Diag.StringInfo(model.EntityTypeDescriptor));
        }

        [Pure]
        [NotNull]
        public static string ToDebugString([NotNull] this MappedReferenceEntity entity, [NotNull] string linePrefix = "")
        {
            // Nineteen spaces is the width of "ReferenceEntities: " (17 letters plus ": "), and
            // "Keys:" is padded to the same width. Nested list lines therefore start under the
            // first value.
            var i2 = linePrefix + "                   ";
            return String.Format("\r\n{0}ReferenceEntities: {1}\r\n{0}Keys:              {2}",
                linePrefix,
                Diag.ObjectListInfo(entity.ReferenceEntities, i2, o => o.ToDebugString(i2)),
                Diag.ObjectListInfo(entity.Keys, i2, o => o.ToDebugString(i2)));
        }

        [Pure]
        [NotNull]
        public static string ToDebugString(this MappedRelationshipKey relationshipKey, [NotNull] string linePrefix = "")
        {
            // Produces text such as Name: SourceAttr -> TargetAttr, with each part formatted by
            // Diag.StringInfo.
            return String.Format("{0}: {1} -> {2}",
                Diag.StringInfo(relationshipKey.Name),
                Diag.StringInfo(relationshipKey.SourceAttr),
                Diag.StringInfo(relationshipKey.TargetAttr));
        }
    }
}
