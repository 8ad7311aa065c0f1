/*
 * Immutable pair of an entity name and its display name, describing one selectable configuration
 * picker source.
 */
namespace Renlerio.MPC.Common.Picker
{
    public sealed class ConfigPickerSource
    {
        public ConfigPickerSource(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public string Name { get; }
        public string DisplayName { get; }
    }
}
