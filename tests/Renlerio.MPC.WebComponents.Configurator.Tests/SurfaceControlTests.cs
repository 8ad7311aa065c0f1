/*
 * Renders two configurator surface controls into a string writer and checks the markup they write:
 * one given several CSS classes, and one section block drawn in ghost mode with its private state
 * set by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.UI;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;
using Xunit;

namespace Renlerio.MPC.WebComponents.Configurator.Tests
{
    /// <summary>The markup the configurator surface's controls write.</summary>
    public class SurfaceControlTests
    {
        [Fact]
        public void SeveralCssClassesStayInOneClassAttribute()
        {
            var text = new StringWriter();
            // Both class names are passed as one space-separated string and must come out together
            // in a single class attribute, after the fixed id.
            new SurfaceBodyControlBase("xBody xWide").RenderBeginTag(new HtmlTextWriter(text));
            Assert.Equal("<div id=\"_body\" class=\"xBody xWide\">", text.ToString());
        }

        [Fact]
        public void AGhostedSectionIsGreyedOutInGhostMode()
        {
            // A throwaway settings file sets emptyPopupCategoryDisplayMode to Ghost, and Init must
            // succeed so that the block renders under that mode.
            string settings = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(settings, "<configuration><configSections><section name='site' type='Renlerio.Common.Configuration.Settings.SiteSection, Renlerio.Common' />" +
                "</configSections><site><userInterface emptyPopupCategoryDisplayMode='Ghost' /></site></configuration>");
            Assert.True(ExpSettings.Init<GlobalSettingsBase>(null, settings, false));
            var block = new StartSectionBlock();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // Both private properties need the instance and non-public flags; a ghosted block with
            // default page-section settings is expected to write the half-opacity style.
            typeof(StartSectionBlock).GetProperty("PageSectionSettings", flags).SetValue(block, new PageSectionSettings());
            typeof(StartSectionBlock).GetProperty("IsGhosted", flags).SetValue(block, true);
            var text = new StringWriter();
            block.RenderControl(new HtmlTextWriter(text));
            Assert.Contains("style='filter:alpha(opacity=50);opacity:.5;'", text.ToString());
        }
    }
}
