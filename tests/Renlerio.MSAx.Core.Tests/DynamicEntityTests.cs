/*
 * Tests for DynamicEntity and MSAxEntity as wrappers over the generated AxdExp_BomConfig document
 * classes. The round-trip test reads a nested list, changes a line and adds another. It then
 * converts the entity back into the native type with
 * DynamicEntityUtil.CreateObjectFromDynamicEntity. The other tests cover modified-property
 * tracking, the two failures when adding to a list, and string-to-type conversion by
 * DynamicEntityUtil.ConvertValue and ConvertStringToType.
 */
using System;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Ax2009Exp_BomConfigService;
using Renlerio.MSAx.Core.Sdk;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A2: entities read from and written back to the native document objects of a service proxy.
    /// </summary>
    public class DynamicEntityTests
    {
        /// <summary>
        /// Builds a new document on each call, so changes made in one test never reach another; it
        /// has one line with RecId marked as specified.
        /// </summary>
        private static AxdExp_BomConfig document()
        {
            return new AxdExp_BomConfig
            {
                SenderId = "DAT",
                Exp_BomConfigurationTable = new[]
                {
                    new AxdEntity_Exp_BomConfigurationTable { ItemId = "CHAIR", ConfigId = "C-1", RecId = 5637144576, RecIdSpecified = true }
                }
            };
        }

        [Fact]
        public void NativeDocumentRoundTripsWithChangesAndNewLines()
        {
            var entity = new MSAxEntity(MSAxConfigurableType.Unknown, document());

            var lines = entity.GetMSAxDynamicValueList("Exp_BomConfigurationTable");
            Assert.Equal("CHAIR", lines.Single().GetValue("ItemId"));

            lines[0].SetValue("ConfigId", "C-2", true);
            var added = entity.AddMSAxDynamicValueToList("Exp_BomConfigurationTable", MSAxConfigurableType.Unknown);
            added.SetValue("ItemId", "TABLE");
            // RecId is given as text; the assertions below show it arrives as a long with
            // RecIdSpecified set to true.
            added.SetValue("RecId", "5637144577", true);
            // The text "create" becomes the enum member create, and actionSpecified is set so the
            // value is written.
            added.SetValue("action", "create", true);

            // ConcreteType tells the converter which native class to build; SenderId, never
            // touched through the wrapper, still has to come through.
            var native = (AxdExp_BomConfig)DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, entity.ConcreteType);

            Assert.Equal("DAT", native.SenderId);
            Assert.Equal(new[] { "CHAIR", "TABLE" }, native.Exp_BomConfigurationTable.Select(t => t.ItemId));
            Assert.Equal("C-2", native.Exp_BomConfigurationTable[0].ConfigId);
            Assert.Equal(5637144577L, native.Exp_BomConfigurationTable[1].RecId);
            Assert.True(native.Exp_BomConfigurationTable[1].RecIdSpecified);
            Assert.Equal(AxdEnum_AxdEntityAction.create, native.Exp_BomConfigurationTable[1].action);
            Assert.True(native.Exp_BomConfigurationTable[1].actionSpecified);
        }

        [Fact]
        public void ModifiedPropertiesAreTracked()
        {
            var entity = new DynamicEntity(document().Exp_BomConfigurationTable[0]);
            // A freshly wrapped object reports no modified properties, even though its fields
            // already hold values.
            Assert.Empty(entity.GetModifiedPropertyNames());

            entity.SetValue("ItemId", "DESK");

            Assert.Equal(new[] { "ItemId" }, entity.GetModifiedPropertyNames());
        }

        [Fact]
        public void AddingToAPropertyThatIsNoListFails()
        {
            var entity = new DynamicEntity(document());

            // An existing property that is not a list throws InvalidOperationException, while an
            // unknown name throws ArgumentException.
            Assert.Throws<InvalidOperationException>(() => entity.AddDynamicValueToList("SenderId"));
            Assert.Throws<ArgumentException>(() => entity.AddDynamicValueToList("NoSuchProperty"));
        }

        [Fact]
        public void ValuesAreConvertedToThePropertyType()
        {
            // The text "Update" resolves to the enum member update despite the different case.
            Assert.Equal(AxdEnum_AxdEntityAction.update, DynamicEntityUtil.ConvertValue("Update", typeof(AxdEnum_AxdEntityAction)));
            Assert.Equal(12.5m, DynamicEntityUtil.ConvertValue("12.5", typeof(decimal?)));
            // Empty text for a nullable long gives null rather than zero.
            Assert.Null(DynamicEntityUtil.ConvertValue("", typeof(long?)));
        }

        [Fact]
        public void EmptyMappedTextConvertsToTheRequestedType()
        {
            // Unlike ConvertValue with nullable targets, empty text for a non-nullable value type
            // gives its default, 0, and only the nullable bool gives null.
            Assert.Equal(0m, "".ConvertStringToType(typeof(decimal)));
            Assert.Equal(0L, "".ConvertStringToType(typeof(long)));
            Assert.Null("".ConvertStringToType(typeof(bool?)));
        }
    }
}
