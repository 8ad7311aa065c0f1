/*
 * Checks the SQL that Audit.PurgeLogs builds without a database. A Harmony prefix on Audit's
 * private execCommand records each command text and returns false, which skips the original
 * method. Under the day-first de-DE culture, the cutoff must still be written in ISO form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using HarmonyLib;
using Renlerio.MPC.Common.Utility;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> The audit statements; there is no SQL Server here, so each statement is taken where Audit would run it. </summary>
    public class AuditTests
    {
        /// <summary>
        /// Static because the Harmony prefix is a static method; Assert.Single expects this test to
        /// be its only writer.
        /// </summary>
        private static readonly List<string> _commands = new List<string>();

        /// <summary>
        /// Harmony binds cmdText to the patched method's parameter of the same name.
        /// </summary>
        private static bool takeCommand(string cmdText)
        {
            _commands.Add(cmdText);
            return false;
        }

        [Fact]
        public void ThePurgeCutoffReadsTheSameUnderADayFirstCulture()
        {
            var harmony = new Harmony(nameof(AuditTests));
            harmony.Patch(typeof(Audit).GetMethod("execCommand", BindingFlags.Instance | BindingFlags.NonPublic), new HarmonyMethod(typeof(AuditTests).GetMethod(nameof(takeCommand), BindingFlags.Static | BindingFlags.NonPublic)));
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new Audit("Server=db;Database=Bikes").PurgeLogs(new DateTime(2024, 3, 5, 0, 0, 0, DateTimeKind.Utc));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Unpatching in finally leaves Audit unpatched for any other test.
                harmony.UnpatchAll(harmony.Id);
            }

            Assert.Equal("DELETE FROM CT_AuditHistory WHERE [Date] < '2024-03-05T00:00:00'", Assert.Single(_commands));
        }
    }
}
