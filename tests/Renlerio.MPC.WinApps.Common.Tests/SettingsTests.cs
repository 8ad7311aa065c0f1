/*
 * Tests for the WinApps common settings classes. A designer font setting survives an XmlSerializer
 * round trip, and the designer working folder expands environment variables when it is read. The
 * DbAdmin script path ends in a Scripts folder. The host settings build their CRM identifier from
 * the most recent URL and organization name, clear it again, and check target directory names. The
 * working folder and the environment variable are process-wide, so a value set in one test stays
 * visible to any test run after it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Renlerio.MPC.WinApps.Common.Configuration;
using Xunit;
using FontSettings = Renlerio.MPC.WinApps.Common.Configuration.TemplateDesignerSettings.ExpertDesignerSettings.FontSettingsImpl;

namespace Renlerio.MPC.WinApps.Common.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DesignerFontSettingsRoundTripThroughXml()
        {
            // Bold and Underline are set but not Italic, so the tuple checked below expects (true,
            // false, true) for those three flags.
            FontSettings saved = FontSettings.FromFont(new Font(FontFamily.GenericMonospace, 11f, FontStyle.Bold | FontStyle.Underline));
            var xs = new XmlSerializer(typeof(FontSettings));
            var text = new StringWriter();
            xs.Serialize(text, saved);

            // The same serialized text is read back and searched, so the element check and the
            // round trip both see one output.
            var loaded = (FontSettings)xs.Deserialize(new StringReader(text.ToString()));
            Assert.Contains("<bold>true</bold>", text.ToString());
            // The name is compared with the saved name rather than a literal, because the generic
            // monospace family maps to whichever font is installed.
            Assert.Equal((saved.Name, 11f, true, false, true), (loaded.Name, loaded.Size, loaded.Bold, loaded.Italic, loaded.Underline));
        }

        [Fact]
        public void WorkingFolderExpandsVariablesOnRead()
        {
            Environment.SetEnvironmentVariable("WINAPPS_TEST_ROOT", "/srv/designer");
            // The raw %NAME% form is stored; the expected value shows the expansion happens on the
            // getter.
            TemplateDesignerSettings.WorkingFolder = "%WINAPPS_TEST_ROOT%/work";
            Assert.Equal("/srv/designer/work", TemplateDesignerSettings.WorkingFolder);
        }

        [Fact]
        public void ScriptPathDefaultsToScriptsBesideTheLibrary()
        {
            // Only the last path segment is checked, because the rest of the path depends on where
            // the library is located.
            Assert.Equal("Scripts", Path.GetFileName(DbAdminSettings.ScriptPath));
        }

        [Fact]
        public void HostSettingsKeepTheCrmConnectionAndCheckTargetNames()
        {
            HostSystemSettings settings = HostSystemSettings.CreateNew();
            settings.MSCrmSettings.MruCrmUrl = "http://crm.example.com";
            settings.MSCrmSettings.MruOrgName = "Contoso";
            var id = settings.MSCrmSettings.CrmConfiguratorIdentifier;
            Assert.Equal(("http://crm.example.com", "Contoso"), (id.CrmUrl, id.Organization.Name));

            // Assigning null to the identifier also clears the stored URL, so the two values stay
            // in step.
            settings.MSCrmSettings.CrmConfiguratorIdentifier = null;
            Assert.Null(settings.MSCrmSettings.MruCrmUrl);

            Assert.True(HostSystemSettings.ValidateTargetDirectory("Out_01"));
            // The test does not separate whether the hyphen or the lowercase start is what makes
            // "out-1" fail.
            Assert.False(HostSystemSettings.ValidateTargetDirectory("out-1"));
        }
    }
}
