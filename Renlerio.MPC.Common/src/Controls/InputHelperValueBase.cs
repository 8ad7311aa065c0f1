using System.Collections.Generic;
using Renlerio.Core.Utility;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// An input helper attached to a property control. The client reads the helper's HTML
    /// attributes from the wrapper element and opens the helper from its button.
    /// </summary>
    public abstract class InputHelperValueBase
    {
        /// <summary>
        /// The helper kind, an <see cref="InputHelperType"/> name.
        /// </summary>
        [JsonProperty("type", Order = 0, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        public abstract IEnumerable<Pair<string, string>> GetHtmlAttributes();

        /// <summary>
        /// The button that opens this helper; the client finds the helper on the enclosing wrapper.
        /// </summary>
        public virtual string GetHelperButtonHtml()
        {
            return "<div class=xIHBtn tabindex=0 helper='" + (Type ?? string.Empty).ToLowerInvariant() + "' " +
                   "onclick='expInputHelper(event)' " +
                   "onkeypress='expHandlePropHelperKeyPress(this, event)'>" +
                   "</div>";
        }
    }

    /// <summary>
    /// Makes the input helper for a helper kind: Revert and Reset have their own classes; the
    /// other kinds are value dialogs of that type, to be given a source or url where they need one.
    /// </summary>
    public static class InputHelperValueFactory
    {
        public static InputHelperValueBase Create(InputHelperType type)
        {
            switch (type)
            {
                case InputHelperType.Revert:
                    return new InputHelperRevert();
                case InputHelperType.Reset:
                    return new InputHelperReset();
                case InputHelperType.None:
                    return null;
                default:
                    return new InputHelperValueDialog { Type = type.ToString() };
            }
        }
    }

    /// <summary>
    /// Settings of an option query opened from the UI (a toolbar link or a property's query).
    /// </summary>
    public abstract class OptionQueryValueBase
    {
        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        public abstract IEnumerable<Pair<string, string>> GetHtmlAttributes();
    }
}
