/*
 * Represents SQL scripts attached to a table in a publish manifest, each with a name, a point of
 * execution relative to the publish and a precedence. Script text can hold a {PUBLISHSETID}
 * placeholder that GetContentsWithPublishSetId fills in. The filter formula subclasses fix the
 * timing to after publish with precedence 5 and generate their own UPDATE text, choosing the table
 * by whether a series ID is present.
 */
using System;
using System.Diagnostics;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    [DebuggerDisplay("{Name}")]
    public class PublishManifestTableScript
    {
        string _contents;

        /// <summary>
        /// Contents is optional here, but GetContentsWithPublishSetId calls Replace on it and so
        /// needs it non-null.
        /// </summary>
        internal PublishManifestTableScript(string name, TableScriptExecutionSuccession succession, int precedence,
            string contents = null)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Succession = succession;
            Precedence = precedence;
            _contents = contents;
        }

        public string Name { get; private set; }
        public TableScriptExecutionSuccession Succession { get; private set; }
        public int Precedence { get; private set; }
        public virtual string Contents { get { return _contents; } set { _contents = value; } }

        public string GetContentsWithPublishSetId(int publishSetId)
        {
            // The ID is written with at least four digits: 7 becomes 0007 and 12345 stays 12345.
            // Every occurrence of the placeholder is replaced, case-sensitively.
            return Contents.Replace("{PUBLISHSETID}", publishSetId.ToString("0000"));
        }
    }

    [DebuggerDisplay("{Name}")]
    public abstract class PublishManifestFilterFormulaScriptBase : PublishManifestTableScript
    {
        internal PublishManifestFilterFormulaScriptBase(string name, string catId, string filterFormulaText, string seriesId)
            : base(name, TableScriptExecutionSuccession.AfterPublish, 5/* we need to ensure this executes LAST in the chain of after-publish scripts */)
        {
            SeriesId = seriesId;
            CatId = catId;
            FilterFormulaText = filterFormulaText;
        }

        public string SeriesId { get; private set; }
        public string CatId { get; private set; }
        public string FilterFormulaText { get; private set; }
    }

    [DebuggerDisplay("{Name}")]
    public sealed class PublishManifestFilterFormulaScript : PublishManifestFilterFormulaScriptBase
    {
        internal PublishManifestFilterFormulaScript(string name, string catId, string filterFormulaText, string seriesId = null)
            : base(name, catId, filterFormulaText, seriesId)
        {
        }

        public override string Contents
        {
            get
            {
                // A missing or whitespace SeriesId targets the category row, otherwise the
                // series-category row. The text names @filterFormulaText, @catId and @seriesId but
                // carries no values; those names mirror the FilterFormulaText, CatId and SeriesId
                // properties. This getter ignores the stored contents and the setter.
                return string.IsNullOrWhiteSpace(SeriesId)
                    ? "UPDATE dbo.CT_Category SET CompiledFilterFormula = @filterFormulaText " +
                      "WHERE PublishSetID = {PUBLISHSETID} AND CatID = @catId"
                    : "UPDATE dbo.CT_SeriesCat SET CompiledFilterFormula = @filterFormulaText " +
                      "WHERE PublishSetID = {PUBLISHSETID} AND SeriesID = @seriesId AND CatID = @catId";
            }
        }
    }

    [DebuggerDisplay("{Name}")]
    public sealed class PublishManifestGlobalFilterFormulaScript : PublishManifestFilterFormulaScriptBase
    {
        internal PublishManifestGlobalFilterFormulaScript(string name, string catId, string filterFormulaText, string seriesId = null)
            : base(name, catId, filterFormulaText, seriesId)
        {
        }

        public override string Contents
        {
            get
            {
                // Same choice of row as the non-global script; only the column written differs,
                // CompiledGlobalFilterFormula instead of CompiledFilterFormula.
                return string.IsNullOrWhiteSpace(SeriesId)
                    ? "UPDATE dbo.CT_Category SET CompiledGlobalFilterFormula = @filterFormulaText " +
                      "WHERE PublishSetID = {PUBLISHSETID} AND CatID = @catId"
                    : "UPDATE dbo.CT_SeriesCat SET CompiledGlobalFilterFormula = @filterFormulaText " +
                      "WHERE PublishSetID = {PUBLISHSETID} AND SeriesID = @seriesId AND CatID = @catId";
            }
        }
    }
}
