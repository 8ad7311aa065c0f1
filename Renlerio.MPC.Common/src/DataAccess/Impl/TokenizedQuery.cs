/*
 * Replaces the table tokens that the RegLib.RegToken_Table pattern finds in a SQL query with
 * database object names. Each name is built for this model's publish set and the current data
 * context's database. ContainsTokens tests whether a string holds any such token.
 */
using Renlerio.MPC.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Common.DataAccess;
using RegLib = Renlerio.RegexLib.Common.Query;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.DataAccess.Impl
{
  public class TokenizedQuery
  {
    private readonly ModelIdentifier _model;

    public TokenizedQuery(ModelIdentifier model) { _model = model; }

    public string ReplaceQueryTokens(string query)
    {
      string result = query;

      RegLib.RegToken_Table rgx_tbl = new RegLib.RegToken_Table();
      var matches = rgx_tbl.Matches(query);
      if (matches.Count > 0)
      {
        foreach (System.Text.RegularExpressions.Match match in matches)
        {
          // A successful UIN group selects the "Table" object kind, and every other match names a
          // "View".
          string obj = match.Groups["UIN"] != null && match.Groups["UIN"].Success ? "Table" : "View";
          string type = match.Groups["TYPE"].Value;
          string name = match.Groups["NAME"].Value;

          string table = MPC.Common.Utility.DbTableNameUtil.GetName(type.ToEnumValue(TableType.List), DataContext.Current.DatabaseName, _model.PublishSetId, name, obj);
          // Matches come from the unmodified query, and Replace swaps every occurrence of the
          // token text, so a token that repeats later is already gone when its own match comes up.
          result = result.Replace(match.Value, table);
        }
      }

      return result;
    }

    public static bool ContainsTokens(string query)
    {
      return !string.IsNullOrWhiteSpace(query) && (new RegLib.RegToken_Table()).IsMatch(query);
    }
  }
}
