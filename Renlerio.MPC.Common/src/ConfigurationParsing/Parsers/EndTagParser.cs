using System.Xml;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
  /// <summary>Handles the specialized parsing the engine performs for an XML end tag of interest.</summary>
  public class EndTagParser
  {
    private readonly CurrentCategoryParseContext _categoryContext;
    private readonly CurrentOptionParseContext _optionContext;

    /// <summary>Creates an end-tag parser.</summary>
    public EndTagParser(CurrentCategoryParseContext categoryContext, CurrentOptionParseContext optionContext)
    {
      _optionContext = optionContext;
      _categoryContext = categoryContext;
    }

    /// <summary>Parses the end tag of an XML snippet that is reached while using the specified <see cref="XmlTextReader">reader</see>.</summary>
    public void Parse(XmlTextReader configXmlTextReader)
    {
      // Only category and option end tags change parse state; all other end tags are ignored.
      switch (configXmlTextReader.Name)
      {
        case "category":
          _categoryContext.Id = null;
          break;
        case "option":
          // Runtime property overrides are applied when the option closes, after its nested
          // properties have been parsed.
          if (_categoryContext.IsRuntimeCat && _optionContext.Selection != null)
          {
            _optionContext.Selection.UpdateRuntimeProperties(
              RuntimeCategoryOptionSet.GetPropertyOverrides(_optionContext.RuntimeId));
            _categoryContext.IsRuntimeCat = false;
            _optionContext.RuntimeId = null;
          }
          // Clearing the selection makes any quantity, price or property that follows, outside an
          // option, skip selection-level updates.
          _optionContext.Selection = null;
          break;
      }
    }
  }
}
