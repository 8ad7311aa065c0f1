using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common;

namespace Renlerio.Services.WebConfigurator.Contracts
{
    public partial class Configuration
    {
        private static readonly HashSet<UIMessageType> errorTypes = new HashSet<UIMessageType>
        {
            UIMessageType.ParseError, UIMessageType.Error, UIMessageType.Deadlock, UIMessageType.MissingItem
        };

        /// <summary>
        /// The engine's messages as the service returns them: only errors when asked, only those about the
        /// given categories (by the id or parent id of an item) when any are given, with their items' texts
        /// when includeItems is set.
        /// </summary>
        public static ConfigurationMessage[] GetMessages(CompatEngine engine, bool onlyErrors, bool includeItems, string[] categoryIds)
        {
            var categories = categoryIds != null && categoryIds.Length > 0 ? new HashSet<string>(categoryIds) : null;
            return engine.MessageSet.Messages
                .Where(m => !onlyErrors || errorTypes.Contains(m.Type))
                .Where(m => categories == null || m.Items.Any(i => i.Target != null && (categories.Contains(i.Target.Id) || categories.Contains(i.Target.ParentClientId))))
                .Select(m => new ConfigurationMessage
                {
                    Type = m.Type.ToString(),
                    Text = m.Text,
                    RuleId = m.RuleId,
                    IsError = errorTypes.Contains(m.Type),
                    Items = includeItems
                        ? m.Items.Select(i => new ConfigurationMessageItem { Id = i.Target?.Id, ClientId = i.Target?.ClientId, Text = i.Text?.ToString() }).ToArray()
                        : null
                })
                .ToArray();
        }
    }
}
