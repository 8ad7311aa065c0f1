using System.IO;
using System.Web.UI;
using Renlerio.MPC.WebComponents.Configurator.Controls;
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
            // The class string given to the constructor is written as one class attribute after
            // the fixed id.
            new SurfaceBodyControlBase("xBody xWide").RenderBeginTag(new HtmlTextWriter(text));
            Assert.Equal("<div id=\"_body\" class=\"xBody xWide\">", text.ToString());
        }
    }
}
