using System;
using System.Globalization;
using System.IO;
using System.Web.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
  /// <summary>
  /// The Add New Option link renders a link comprised of an image and, if specified, text. When clicked,
  /// the specified number of new options is added to the category; with option reordering the "before"
  /// and "after" variants add them before or after this option. When the prompt user flag is specified,
  /// the user is given the choice of how many options to add up to the number specified in the option count.
  /// </summary>
  public sealed class AddNewOptionLink : VariantLinkBaseWithMarkup
  {
    public AddNewOptionLink()
        : this(null)
    {
    }

    public AddNewOptionLink(string linkVariantName)
        : base("CTL_ADDNEWOPTION", ButtonAppearance.Link, linkVariantName)
    {
      PromptUser = false;
      // A count of 1 means a single option, and no count is passed to the script function.
      OptionCount = 1;
      ClassName = "expAddNewOptionButton" + VariantSuffix;
      ImageFileName = "btnAddNewOption.png";
    }

    /// <summary>
    /// Boolean indicating whether to prompt the user for the number of options to add. If set to
    /// false, the option count is added.
    /// </summary>
    public bool PromptUser { get; set; }

    /// <summary>
    /// Number of options to add, or the most the user is prompted for.
    /// </summary>
    public int OptionCount { get; set; }

    public override string ClientActionJSFunction
    {
      get
      {
        // VariantSuffix is appended to both function names, so a suffixed script function must
        // exist on the page for each variant in use.
        var jsFunctionName = PromptUser ? "ExpAddNewOptionWithPrompt" + VariantSuffix : "ExpAddNewOption" + VariantSuffix;

        // The count is appended only when above 1, so 0, 1 and negative values all produce the
        // plain call with no count argument; for example, an OptionCount of 3 gives "return
        // ExpAddNewOption(this, event, 3)".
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
      var link = new AddNewOptionLink(linkVariantName)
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
