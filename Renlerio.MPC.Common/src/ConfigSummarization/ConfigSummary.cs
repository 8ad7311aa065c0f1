/*
 * Holds a tree of summarized configuration lines, each with line number, display name,
 * import-validity flag and reason, an XPath, and nested child lines.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.ConfigSummarization
{
  public sealed class ConfigSummary
  {
    public HashSet<ConfigLineSummary> ConfigLines { get; set; } = new HashSet<ConfigLineSummary>();
  }

  public sealed class ConfigLineSummary
  {
    public int LineNumber { get; set; }
    public string DisplayName { get; set; }
    public bool IsInvalidForImport { get; set; }
    public string InvalidForImportReason { get; set; }
    public string XPath { get; set; }
    public HashSet<ConfigLineSummary> NestedConfigLines { get; set; } = new HashSet<ConfigLineSummary>();
  }
}
