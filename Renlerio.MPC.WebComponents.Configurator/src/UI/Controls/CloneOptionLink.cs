using System;
using System.Globalization;
using System.IO;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
  /// <summary>
  /// The Clone Option link renders a link comprised of an image and, if specified, text. When clicked,
  /// the option is copied the specified number of times including the image. When the prompt user flag
  /// is specified, the user is given the choice of how many additional copy operations to perform up to
  /// the number specified in the option count.
  /// </summary>
  public sealed class CloneOptionLink : VariantLinkBaseWithMarkup
  {
    public CloneOptionLink()
        : this(null)
    {
    }

    public CloneOptionLink(string linkVariantName)
        : base("CTL_CLONEOPTION", ButtonAppearance.Link, linkVariantName)
    {
      PromptUser = false;
      // A count of 1 means a single copy, and no count is passed to the script function.
      OptionCount = 1;
      ClassName = "expCloneOptionButton" + VariantSuffix;
      ImageFileName = "btnCloneOption.png";
    }

    /// <summary>
    /// Boolean indicating whether to prompt the user for the number of copies. If set to false,
    /// it will simply copy once.
    /// </summary>
    public bool PromptUser { get; set; }

    /// <summary>
    /// Number of copies to prompt the user for.
    /// </summary>
    public int OptionCount { get; set; }

    public override string ClientActionJSFunction
    {
      get
      {
        // VariantSuffix is appended to both function names, so a suffixed script function must
        // exist on the page for each variant in use.
        var jsFunctionName = PromptUser ? "ExpCloneOptionWithPrompt" + VariantSuffix : "ExpCloneOption" + VariantSuffix;

        // The count is appended only when above 1, so 0, 1 and negative values all produce the
        // plain call with no count argument; for example, an OptionCount of 3 gives "return
        // ExpCloneOption(this, event, 3)".
        var extraParameters = OptionCount > 1 ? ", " + OptionCount.ToString(CultureInfo.InvariantCulture) : string.Empty;

        // The leading "return" hands the script function's result back to the click handler, so
        // that result can decide whether the browser follows the link.
        return string.Format("return {0}(this, event{1})", jsFunctionName, extraParameters);
      }
    }

    public static string BuildLink(ButtonAppearance appearance,
                                                                    string text,
                                                                    bool promptUser,
                                                                    int optionCount,
                                                                    string markup)
    {
      return BuildLink(appearance, text, promptUser, optionCount, markup, null);
    }

    public static string BuildLink(ButtonAppearance appearance,
                                                                    string text,
                                                                    bool promptUser,
                                                                    int optionCount,
                                                                    string markup,
                                                                    string linkVariantName)
    {
      var link = new CloneOptionLink(linkVariantName)
                          {
                              Appearance = appearance,
                              PromptUser = promptUser,
                              OptionCount = optionCount,
                              Markup = markup
                          };

      // A null text leaves the Text value set by the constructor and base class in place.
      if (text != null) link.Text = text;

      var stringBuilder = new System.Text.StringBuilder();
      // The invariant culture keeps any number written during rendering independent of the
      // server's regional settings.
      using (var stringWriter = new StringWriter(stringBuilder, CultureInfo.InvariantCulture))
      {
        using (var htmlTextWriter = new HtmlTextWriter(stringWriter))
        {
          // The writers are disposed before ToString so the markup they wrote is flushed into the
          // builder first.
          link.Render(htmlTextWriter);
        }
      }

      return stringBuilder.ToString();
    }
  }
}
