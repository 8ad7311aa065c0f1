/*
 * Checks that AX proxy definitions turn native service objects into MSAxEntity values and back.
 * The first test gives a minimal definition for the BOM configuration type a reply document with
 * two table records, then checks the entities read, that an edit reaches the same native record,
 * and that a new entity becomes a new native record. The second test builds two AX 2012 product
 * definitions by reflection and checks the configurable type each one gives an entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Ax2009Exp_BomConfigService;
using Renlerio.MSAx.Core.Sdk;
using Xunit;

namespace Renlerio.MSAx.Core.Tests
{
    /// <summary>
    /// A2: an entity definition without conversions of its own reads the entities of a service's
    /// reply document and writes entities back into native objects.
    /// </summary>
    public class ProxyDefinitionTests
    {
        /// <summary>
        /// Overrides only the abstract members; the conversions under test come from
        /// AxDynamicProxyDef itself.
        /// </summary>
        private sealed class BomConfigDef : AxDynamicProxyDef
        {
            public override string ClientTypeName => "Exp_BomConfigServiceClient";
            public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new[] { MSAxConfigurableType.ExpBomConfiguration };
            public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) { }
            public override Type GetEntityType(MSAxConfigurableType type, Assembly dynamicProxyAssembly) => dynamicProxyAssembly.GetType(typeof(AxdEntity_Exp_BomConfigurationTable).FullName);
        }

        [Fact]
        public void ReplyDocumentsAndEntitiesConvertBothWays()
        {
            var def = new BomConfigDef();
            // Passing the assembly of the generated service types makes GetEntityType resolve to
            // the very class the reply holds, so natives can be compared by type and by reference.
            var assembly = typeof(AxdExp_BomConfig).Assembly;
            var reply = new AxdExp_BomConfig
            {
                Exp_BomConfigurationTable = new[]
                {
                    new AxdEntity_Exp_BomConfigurationTable { ItemId = "CHAIR", ConfigId = "C-1" },
                    new AxdEntity_Exp_BomConfigurationTable { ItemId = "TABLE", ConfigId = "C-2" }
                }
            };

            var entities = def.GetEntitiesFromResponse(reply, assembly).ToList();
            Assert.Equal(new[] { "CHAIR", "TABLE" }, entities.Select(e => e.GetValue("ItemId")));
            Assert.All(entities, e => Assert.Equal(MSAxConfigurableType.ExpBomConfiguration, e.ObjectType));
            // A bare array, here reversed, is accepted in place of the reply document, and the
            // first element wins, giving TABLE.
            Assert.Equal("TABLE", def.GetFirstEntityFromResponse(Enumerable.Reverse(reply.Exp_BomConfigurationTable).ToArray(), assembly).GetValue("ItemId"));
            // A reply with no table array set yields an empty sequence, not an exception.
            Assert.Empty(def.GetEntitiesFromResponse(new AxdExp_BomConfig(), assembly));

            entities[0].SetValue("ConfigId", "C-9");
            // The entity keeps the native record it was read from, so converting it back returns
            // that same object with the new ConfigId written into it.
            Assert.Same(reply.Exp_BomConfigurationTable[0], def.GetEntityAsNativeObject(entities[0], assembly));
            Assert.Equal("C-9", reply.Exp_BomConfigurationTable[0].ConfigId);

            // A draft has no native record behind it, so a fresh
            // AxdEntity_Exp_BomConfigurationTable is built from its values.
            var draft = new MSAxEntity(MSAxConfigurableType.ExpBomConfiguration);
            draft.SetValue("ItemId", "DESK");
            var natives = (IList<object>)def.GetEntitiesAsNativeObject(new[] { draft }, assembly);
            Assert.Equal("DESK", Assert.IsType<AxdEntity_Exp_BomConfigurationTable>(natives.Single()).ItemId);
        }

        [Fact]
        public void Ax2012ProductVariantAndMasterReadFromAReplyKeepTheirType()
        {
            // The definition is not public, hence the lookup by name and the nonPublic flag; the
            // assembly argument is null.
            var def = (AxDynamicProxyDef)Activator.CreateInstance(typeof(AxDynamicProxyDef).Assembly.GetType("Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions.ProductVariantProxyDef"), true);
            var variant = new AxdEntity_Exp_BomConfigurationTable { ItemId = "DESK-V1" };

            // The reply is an anonymous object with a Product array; the entity takes the type
            // from the definition, not from the class of the native object.
            var entity = def.GetFirstEntityFromResponse(new { Product = new object[] { variant } }, null);
            Assert.Equal(MSAxConfigurableType.ProductVariants, entity.ObjectType);
            Assert.Equal("DESK-V1", entity.GetValue("ItemId"));

            var master = (AxDynamicProxyDef)Activator.CreateInstance(typeof(AxDynamicProxyDef).Assembly.GetType("Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions.ProductMasterProxyDef"), true);
            Assert.Equal(MSAxConfigurableType.ProductMaster, master.GetFirstEntityFromResponse(new { Product = new object[] { variant } }, null).ObjectType);
        }
    }
}
