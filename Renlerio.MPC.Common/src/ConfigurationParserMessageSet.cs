/*
 * Collects parser messages and, when read, turns them into header and message pairs for display.
 * The Messages getter is an iterator, so nothing is computed until it is enumerated, and the
 * error-reporting setting and string cache are read at that moment rather than when messages are
 * added. Messages are grouped by concrete type and ordered category, option, property. Each group
 * shares one header built from its count and a singular or plural noun.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Represents a collection of <see cref="ConfigurationParserMessageBase"/> items.
    /// </summary>
    public class ConfigurationParserMessageSet
    {
        /// <summary>
        /// Kept in insertion order; GroupBy preserves that order inside each group, so messages of
        /// one type come out in the order they were added.
        /// </summary>
        private readonly List<ConfigurationParserMessageBase> _messages = new List<ConfigurationParserMessageBase>();

        /// <summary>
        /// Adds the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Add(ConfigurationParserMessageBase message)
        {
            _messages.Add(message);
        }

        /// <summary>
        /// Gets an enumerable of grouped messages, sorted in the preferred order and ready to be displayed.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        public IEnumerable<(string Header, string Message)> Messages
        {
            get
            {
                // With nothing collected the sequence is empty, and neither the settings nor the
                // string cache are touched.
                if (!_messages.Any())
                {
                    yield break;
                }
                // With reporting off, details are hidden and exactly one pair is returned: a fixed
                // header string and a null message.
                if (ExpSettings.Diagnostics.Web.ErrorReportingLevel == ErrorReportingLevel.Off)
                {
                    yield return (":GEN_MSG_BADPARSEOBJECT", null);
                    yield break;
                }
                // Levels ordered below Off fall through both checks and yield nothing at all.
                if (ExpSettings.Diagnostics.Web.ErrorReportingLevel > ErrorReportingLevel.Off)
                {
                    var messageGroups = _messages
                        .GroupBy(message => message.GetType())
                        .Select(g => g);

                    var strings = StringCache.GetStrings(null, null);
                    var headerText = strings["GEN_MSG_BADPARSEHEADER"];

                    // getMessageTypeSeq fixes the group order; any type it does not know sorts
                    // last.
                    foreach (var messageGroup in messageGroups.OrderBy(g => getMessageTypeSeq(g.Key)))
                    {
                        var count = messageGroup.Count();
                        String itemType;
                        if (messageGroup.Key == typeof(BadCategoryMessage))
                        {
                            itemType = 1 == count ? "category" : "categories";
                        }
                        else if (messageGroup.Key == typeof(BadOptionMessage))
                        {
                            itemType = 1 == count ? "option" : "options";
                        }
                        else if (messageGroup.Key == typeof(BadPropertyMessage))
                        {
                            itemType = 1 == count ? "property" : "properties";
                        }
                        else
                        {
                            // An unknown message type raises a debug assertion and its group is
                            // then skipped, so it never reaches the output.
                            Debug.Fail("Unexpected parse error type: " + messageGroup.Key.Name);
                            continue;
                        }
                        
                        // For example, three option messages fill {COUNT} with 3 and {TYPE} with
                        // "options", and each of the three pairs repeats this header.
                        String header = headerText.Replace("{COUNT}", count.ToString()).Replace("{TYPE}", itemType);
                        foreach (var message in messageGroup)
                        {
                            // Each message renders its own line from the same string set, falling
                            // back to its own template when it has no explicit text.
                            yield return (Header: header, Message: message.GetItemMessage(strings));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sort key for message groups; 3 places unrecognised types after the three known ones.
        /// </summary>
        private int getMessageTypeSeq(Type type)
        {
            if (type == typeof(BadCategoryMessage))
                return 0;
            if (type == typeof(BadOptionMessage))
                return 1;
            if (type == typeof(BadPropertyMessage))
                return 2;
            return 3;
        }
    }
}
