/*
 * Reads the Saved line item through ConfigurationReaderFactory, edits its selections and
 * properties, writes it back with ConfigurationWriterFactory and compares versions with
 * ConfigurationDiff. Other tests cover validation, ConfigurationSet merging and reparenting,
 * runtime options, child configurations and a parser proxy. Separate Read calls give the copies
 * that are edited and compared. Indexing a configuration by category id gives a category, indexing
 * that by position gives a selection, and indexing a selection by property id gives a property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Renlerio.MPC.Common.ConfigurationParsing;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.Sdk.ConfigModel.Diff;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class ConfigModelTests
    {
        /// <summary>
        /// COLOR holds a category property Finish and a priced option RED, and ARMS's option FIXED
        /// carries an option property Width of 60. BASE has a bare option STAR5, which the diffs
        /// below show as unchanged.
        /// </summary>
        const string Saved = @"<?xml version=""1.0"" encoding=""utf-8""?>
<mpcconfiguration seriesid=""CHAIRS"" modelid=""OFFICE"" revision=""0"">
  <lineitem id=""42"" seriesid=""CHAIRS"" modelid=""OFFICE"" pricelistid=""1"" revision=""3"" createdon=""2024-05-01T10:00:00Z"">
    <modeldesc>Office chair</modeldesc>
    <unitprice>250</unitprice>
    <category id=""COLOR"">
      <property id=""Finish"">Matte</property>
      <option id=""RED""><description>Red</description><unitprice>10</unitprice><quantity>1</quantity></option>
    </category>
    <category id=""ARMS"">
      <option id=""FIXED""><property id=""Width"">60</property></option>
    </category>
    <category id=""BASE"">
      <option id=""STAR5"" />
    </category>
  </lineitem>
</mpcconfiguration>";

        [Fact]
        public void SavedConfigurationIsReadChangedWrittenAndDiffed()
        {
            // Any warnings become the failure message.
            Assert.True(ConfigurationReaderFactory.IsValid(Saved, out var warnings), warnings == null ? "" : string.Join("; ", warnings));
            var original = ConfigurationReaderFactory.Read(Saved, validate: true);
            Assert.Equal(42, original.Id);
            Assert.Equal("Red", original["COLOR"][0].Description);
            Assert.Equal("Matte", original["COLOR"].GetProperty("Finish").Value);
            Assert.Equal("60", original["ARMS"][0]["Width"].Value);

            // A second read gives an independent copy to edit, while original stays as read.
            var changed = ConfigurationReaderFactory.Read(Saved);
            // FIXED is removed before ADJUSTABLE is added, so the reread ARMS has ADJUSTABLE as
            // its first selection.
            changed["ARMS"].DeleteSelection(changed["ARMS"][0]);
            changed["ARMS"].AddSelection("ADJUSTABLE");
            changed["COLOR"].GetProperty("Finish").Value = "Gloss";
            // Fabric is a new category property, added through the option's category and tied to
            // the RED selection, so it is read back through that selection.
            changed["COLOR"][0].Option.Category.SetProperty("Fabric", "Wool", changed["COLOR"][0]);

            // The written document must itself pass validation before it is reread.
            var xml = ConfigurationWriterFactory.Write(changed, WriteConfigurationFlags.FullConfigurationDocument);
            Assert.True(ConfigurationReaderFactory.IsValid(xml, out warnings), warnings == null ? xml : string.Join("; ", warnings));
            var reread = ConfigurationReaderFactory.Read(xml);
            Assert.Equal("ADJUSTABLE", reread["ARMS"][0].Option.Id);
            Assert.Equal("Gloss", reread["COLOR"].GetProperty("Finish").Value);
            Assert.Equal("Wool", reread["COLOR"][0]["Fabric"].Value);

            // Two reads of the same text give no differences.
            Assert.False(new ConfigurationDiff(original, ConfigurationReaderFactory.Read(Saved)).IsChanged());
            var diff = new ConfigurationDiff(original, reread);
            Assert.True(diff.IsChanged());
            Assert.False(diff["BASE"].IsChanged());
            // COLOR's edits are to properties only, seen at Property scope; ARMS's replaced
            // selection is checked at Full scope.
            Assert.True(diff["COLOR"].IsChanged(IncludeScope.Property));
            Assert.True(diff["ARMS"].IsChanged(IncludeScope.Full));
        }

        [Fact]
        public void InvalidDocumentsFailValidation()
        {
            // The first document has the non-numeric id x and no category, and it fails with
            // warnings; the third, with id 1 and a category holding an option, passes.
            Assert.False(ConfigurationReaderFactory.IsValid("<lineitem id=\"x\" seriesid=\"S\" modelid=\"M\" />", out var warnings));
            Assert.NotEmpty(warnings);
            // A lineitem without id or seriesid, holding a category without id, fails.
            Assert.False(ConfigurationReaderFactory.IsValid("<mpcconfiguration><lineitem modelid=\"M\"><category /></lineitem></mpcconfiguration>", out warnings));
            Assert.True(ConfigurationReaderFactory.IsValid("<lineitem id=\"1\" seriesid=\"S\" modelid=\"M\"><category id=\"C\"><option id=\"O\" /></category></lineitem>", out warnings));
        }

        [Fact]
        public void ConfigurationsMergeIntoASet()
        {
            var set = new ConfigurationSet();
            // A set accepts both XML text and a configuration object.
            set.AddConfiguration(Saved);
            var second = ConfigurationReaderFactory.Read(Saved);
            // Id 43 keeps the second configuration distinct from the first, and the set's XML
            // keeps both in order.
            second.Id = 43;
            set.AddConfiguration(second);
            var xml = set.ToXml();
            var back = new ConfigurationSet(xml);
            Assert.Equal(new[] { "42", "43" }, back.Configurations.Select(c => c.Id.ToString()).ToArray());
        }

        [Fact]
        public void DeletingTheLastSelectionOfARuntimeOptionRemovesTheOption()
        {
            var base5 = ConfigurationReaderFactory.Read(Saved)["BASE"];
            // AddSelection returns the new selection of an option not present in Saved; deleting
            // that selection removes STAR4 entirely, not just the selection.
            base5.DeleteSelection(base5.AddSelection("STAR4", "RT1"));
            Assert.Equal(new[] { "STAR5" }, base5.Options.Select(o => o.Id).ToArray());
        }

        // a runtime category's options, noting the mode an import asks for
        private sealed class ImportMode : IRuntimeCategoryOptionSet
        {
            /// <summary>
            /// Set by the mode overload of ImportOptions so the test can read back which mode
            /// arrived; the other members return empty or default values.
            /// </summary>
            public RuntimeCategoryOptionSet.ImportOptionMode? Mode;
            public string CacheKey { get; set; }
            public IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase source, RuntimeCategoryOptionSet.ImportOptionMode mode) { Mode = mode; return new ISelection[0]; }
            public IEnumerable<ISelection> ImportOptions(ICompatEngine engine, RuntimeListCacheItemBase source, IEnumerable<string> ids) => new ISelection[0];
            public void Reset() { }
            public RuntimeCategoryOptionTracker DeletedOptions => null;
            public bool AllowAddByRule => false;
            public RuntimeListCacheItemBase CacheItem => null;
            public bool IsTrackingDeletedOptions => false;
            public string[] GetOptionValues(string optionId) => null;
        }

        [Fact]
        public void ParserProxyImportsRuntimeOptionsInTheModeAsked()
        {
            var options = new ImportMode();
            // Created without running a constructor, so only the runtime options field set below
            // is filled.
            var category = (UserCategory)FormatterServices.GetUninitializedObject(typeof(UserCategory));
            // Writes the RuntimeOptions auto-property's backing field so that
            // category.RuntimeOptions returns the ImportMode stub.
            typeof(UserCategory).GetField("<RuntimeOptions>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(category, options);

            // The proxy gets null and a null source; the test checks only that Subset reaches the
            // category's option set.
            new ConfigParserEngineProxy(null).ImportOptions(category, null, RuntimeCategoryOptionSet.ImportOptionMode.Subset);

            Assert.Equal(RuntimeCategoryOptionSet.ImportOptionMode.Subset, options.Mode);
        }

        [Fact]
        public void ReparentingAConfigurationRemovesOnlyItFromItsOldSet()
        {
            var old = new ConfigurationSet();
            old.AddConfiguration(Saved);
            var moved = ConfigurationReaderFactory.Read(Saved);
            moved.Id = 43;
            old.AddConfiguration(moved);
            // Reparent moves moved into the new set and must take only that configuration out of
            // old, leaving 42.
            new ConfigurationSet().AddConfiguration(moved, AddOp.Reparent);
            Assert.Equal(new[] { "42" }, old.Configurations.Select(c => c.Id.ToString()).ToArray());
        }

        [Fact]
        public void FullScopeSeesAChangedSelectionPropertyOfAnOption()
        {
            var changed = ConfigurationReaderFactory.Read(Saved);
            // Changes an option property of the FIXED selection from 60 to 70, a change below the
            // category's list of selections.
            changed["ARMS"][0]["Width"].Value = "70";
            var diff = new ConfigurationDiff(ConfigurationReaderFactory.Read(Saved), changed);
            // Indexing a category diff by option id gives that option's diff.
            Assert.True(diff["ARMS"]["FIXED"].IsChanged(IncludeScope.Full));
        }

        [Fact]
        public void EmptyChildConfigsOfAChildKeepsTheNextChild()
        {
            // Child 9 has an empty childconfigs element, and child 10 follows it as a sibling;
            // DESK2 refers to child 10 by childconfigid.
            var config = ConfigurationReaderFactory.Read(@"<lineitem id=""3"" seriesid=""DESKS"" modelid=""STANDING"">
  <category id=""DESK"" isconfigurable=""1""><option id=""DESK1"" childconfigid=""9"" /><option id=""DESK2"" childconfigid=""10"" /></category>
  <childconfigs>
    <lineitem id=""9"" seriesid=""LAMPS"" modelid=""ARM""><category id=""SHADE""><option id=""GREEN"" /></category><childconfigs /></lineitem>
    <lineitem id=""10"" seriesid=""LAMPS"" modelid=""ARM""><category id=""SHADE""><option id=""RED"" /></category></lineitem>
  </childconfigs>
</lineitem>");
            // The second DESK selection must resolve to child 10 with RED, showing that the empty
            // element did not absorb the next lineitem.
            Assert.Equal("RED", config["DESK"][1].ChildConfig["SHADE"][0].Option.Id);
        }
    }
}
