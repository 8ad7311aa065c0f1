using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using HarmonyLib;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> The series page's queries over the series the constraints allow; there is no SQL Server here, so each query is taken where Data would run it. </summary>
    public class SeriesPageSectionTests
    {
        private static readonly List<string> _queries = new List<string>();

        private static bool takeQuery(DataCommand cm)
        {
            _queries.Add(cm.CommandText);
            throw new InvalidOperationException("no SQL Server");
        }

        [Fact]
        public void TheConsolidatedGroupsQueryParsesWhenNoSeriesIsAllowed()
        {
            var harmony = new Harmony(nameof(SeriesPageSectionTests));
            harmony.Patch(typeof(Data).GetMethod(nameof(Data.GetDataReader), new[] { typeof(DataCommand) }), new HarmonyMethod(typeof(SeriesPageSectionTests).GetMethod(nameof(takeQuery), BindingFlags.Static | BindingFlags.NonPublic)));
            try
            {
                // a section of a screen whose engine has no session, loading the merged groups for
                // the clause GetSeriesWhereClause answers when nothing is permitted
                var uiDefn = (UIDefn)FormatterServices.GetUninitializedObject(typeof(UIDefn));
                typeof(UIDefn).GetField("<Engine>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(uiDefn, FormatterServices.GetUninitializedObject(typeof(CompatEngine)));
                var section = FormatterServices.GetUninitializedObject(typeof(SeriesPageSection));
                typeof(UIDefnPageSectionBase).GetField("<UIDefn>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(section, uiDefn);
                var psi = FormatterServices.GetUninitializedObject(typeof(PublishSetInfo));
                typeof(PublishSetInfo).GetField("<Identifier>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(psi, new PublishSetIdentifier(7, Guid.NewGuid(), "Bikes"));
                typeof(SeriesPageSection).GetMethod("loadConsolidatedGroups", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(section, new object[] { psi, "1 = 0" });
            }
            finally
            {
                harmony.UnpatchAll(harmony.Id);
            }

            var sql = Assert.Single(_queries);
            new TSql150Parser(false).Parse(new StringReader(sql), out IList<ParseError> errors);
            Assert.Empty(errors);
        }
    }
}
