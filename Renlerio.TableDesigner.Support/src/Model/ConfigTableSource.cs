using System;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// Where a design table's rows come from (lookup table, SQL statement, formula…) and how they
    /// are refreshed; Text holds the source's name or statement.
    /// </summary>
    public class ConfigTableSource : ICloneable
    {
        public static ConfigTableSource None { get; } = new ConfigTableSource(ConfigTableSourceType.None, ConfigTableSourceRefreshType.None);

        public ConfigTableSourceType Type { get; private set; }
        public ConfigTableSourceRefreshType RefreshType { get; private set; }
        public string Text { get; set; }

        public ConfigTableSource(ConfigTableSourceType type, ConfigTableSourceRefreshType refreshType, string text = null)
        {
            Type = type;
            RefreshType = refreshType;
            Text = text;
        }

        /// <summary>
        /// Same type, refresh type and text (ordinal); a null argument is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConfigTableSource;
            return other != null && Type == other.Type && RefreshType == other.RefreshType
                && string.Equals(Text, other.Text, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return ((int)Type * 31 + (int)RefreshType) * 31 + (Text ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// None clones to itself so that reference checks against None keep working.
        /// </summary>
        public virtual object Clone()
        {
            return ReferenceEquals(this, None) ? this : new ConfigTableSource(Type, RefreshType, Text);
        }
    }
}
