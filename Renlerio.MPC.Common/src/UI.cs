/*
 * Builds typed UI messages, each holding text, optional rule data and a list of items, where an
 * item pairs a client identifier target with format text and an optional new value. The public
 * UIMessage constructors first run the private one, which sets defaults, and then add one item or
 * a sequence of items. Add, AddRange and Remove all screen out null, so Items never holds a null
 * entry. TypeAbbr turns the message type into a three-letter code for JSON. The UIMessageItem
 * constructors build Target through ClientIdentifier.New and either keep the text as given or wrap
 * a string through getFormatString, and the subclasses fix the target type or also keep the rule
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Rules;

namespace Renlerio.MPC.Common
{
    public class UIMessage
    {
        /// <summary>
        /// Runs the private constructor first and then Add, so passing no item gives an empty list
        /// rather than a null entry.
        /// </summary>
        public UIMessage(UIMessageType type, string text, UIMessageItem item = null, bool autoFix = false, bool? ruleState = null, string ruleId = null) : this(type, text, autoFix, ruleState, ruleId)
        {
            Add(item);
        }

        /// <summary>
        /// The items sequence may be null or may contain nulls, because AddRange skips both.
        /// </summary>
        public UIMessage(UIMessageType type, string text, IEnumerable<UIMessageItem> items, bool autoFix = false, bool? ruleState = null, string ruleId = null) : this(type, text, autoFix, ruleState, ruleId)
        {
            AddRange(items);
        }

        private UIMessage(UIMessageType type, string text, bool autoFix, bool? ruleState, string ruleId)
        {
            Type = type;
            Displayed = false;
            // A null text is stored as empty, so Text is never null.
            Text = text ?? string.Empty;
            RuleId = ruleId;
            RuleAutoFix = autoFix;
            RuleState = ruleState;
        }

        #region Member Fields

        /// <summary>
        /// Items returns this list itself, so enumerating it reflects any later Add or Remove
        /// calls.
        /// </summary>
        private readonly List<UIMessageItem> _items = new List<UIMessageItem>();

        #endregion

        #region Member Properties

        public UIMessageType Type { get; }

        /// <summary>
        /// Indicate that the message has been displayed in the UI
        /// so that the message is not continously shown.
        /// </summary>
        public bool Displayed { get; set; }

        public string Text { get; }

        public string RuleId { get; }

        public bool RuleAutoFix { get; }

        /// <summary>
        /// Null unless a rule state was passed to a constructor.
        /// </summary>
        public bool? RuleState { get; }

        public IEnumerable<UIMessageItem> Items => _items;

        #endregion

        #region Public Methods

        public void Add(UIMessageItem item)
        {
            if (item != null)
            {
                _items.Add(item);
            }
        }

        public void AddRange(IEnumerable<UIMessageItem> items)
        {
            if (items != null)
            {
                // Filters the sequence, so for example [a, null, b] adds only a and b, in that
                // order.
                _items.AddRange(items.Where(i => i != null));
            }
        }

        public bool Remove(UIMessageItem item)
        {
            // Returns false for null without touching the list. Otherwise it reports whether
            // List.Remove found a match and removed the first one.
            return item != null && _items.Remove(item);
        }

        #endregion

        #region Translators

        #region JSON

        /// <summary>
        /// For example, a MissingItem type gives "gen", the same code as General, and any enum
        /// value not listed here gives "unk".
        /// </summary>
        public string TypeAbbr
        {
            get
            {
                switch (Type)
                {
                    case UIMessageType.Add:
                        return "add";
                    case UIMessageType.Deadlock:
                        return "dlk";
                    case UIMessageType.Delete:
                        return "del";
                    case UIMessageType.Exclude:
                        return "exc";
                    case UIMessageType.Error:
                        return "err";
                    case UIMessageType.General:
                    case UIMessageType.MissingItem:
                        return "gen";
                    case UIMessageType.Require:
                        return "req";
                    case UIMessageType.SuggestAdd:
                        return "sug";
                    case UIMessageType.SuggestRemove:
                        return "rem";
                    case UIMessageType.DeferredRule:
                        return "def";
                    case UIMessageType.SetPropValue:
                        return "set";
                    case UIMessageType.ParseError:
                        return "par";
                    default:
                        return "unk";
                }
            }
        }

        #endregion

        #endregion
    }

    public class UIMessageItem
    {
        #region Constructors

        public UIMessageItem(IClientIdentifier target, string text)
        {
            // The string is wrapped through getFormatString, so a null text becomes an empty
            // format string.
            Text = getFormatString(text);
            Target = target;
        }

        public UIMessageItem(IClientIdentifier target, FormatString text)
        {
            Text = text;
            Target = target;
        }

        public UIMessageItem(ConfigObjectType type, string text,
            string id = null, string clientId = null, string parentClientId = null, string tabId = null)
        {
            Text = getFormatString(text);
            // All of the id parts default to null, so a caller can build a target from the type
            // alone.
            Target = ClientIdentifier.New(type, id, clientId, parentClientId, tabId);
        }

        public UIMessageItem(ConfigObjectType type, FormatString text,
            string id = null, string clientId = null, string parentClientId = null, string tabId = null)
        {
            Text = text;
            Target = ClientIdentifier.New(type, id, clientId, parentClientId, tabId);
        }

        public UIMessageItem(IUIElement element)
        {
            Text = getFormatString(element.Description);
            Target = ClientIdentifier.New(element);
        }

        public UIMessageItem(IRuleTarget target)
        {
            Text = getFormatString(target.Description);
            Target = ClientIdentifier.New(target);
        }

        public UIMessageItem(ISelection sel)
        {
            Text = getFormatString(sel.Description);
            // The null is cast to IUserCategory to pick the selection-and-category overload of
            // ClientIdentifier.New without giving a category.
            Target = ClientIdentifier.New(sel, (IUserCategory)null);
        }

        public UIMessageItem(UserProperty prop, Selection sel)
        {
            Text = getFormatString(prop.Label);
            Target = ClientIdentifier.New(prop, sel);
        }

        public UIMessageItem(UserProperty prop, Selection sel, FormatString text, string newValue)
        {
            Text = text;
            Target = ClientIdentifier.New(prop, sel);
            NewValue = newValue;
        }

        public UIMessageItem(UserProperty prop, UserCategory cat, Selection sel, string newValue)
        {
            Text = getFormatString(prop.Label);
            // The cast to IUserCategory selects the property, category and selection overload.
            Target = ClientIdentifier.New(prop, (IUserCategory)cat, sel);
            NewValue = newValue;
        }

        #endregion

        /// <summary>
        /// Replaces null with an empty string before calling FormatString.New, so each
        /// string-taking constructor passes non-null input.
        /// </summary>
        private static FormatString getFormatString(string text)
        {
            return FormatString.New(text ?? string.Empty);
        }

        #region Member Properties

        public IClientIdentifier Target { get; }
        public FormatString Text { get; }
        /// <summary>
        /// Set only by the two constructors that take newValue, and null for every other
        /// constructor.
        /// </summary>
        public string NewValue { get; }

        #endregion
    }

    public class UIMessageMissingItem : UIMessageItem
    {
        /// <summary>
        /// Uses the Unknown type with no id parts, so the target carries only the type.
        /// </summary>
        public UIMessageMissingItem(string text) : base(ConfigObjectType.Unknown, text)
        {
        }
    }

    public class UIMessageParseErrorItem : UIMessageItem
    {
        public UIMessageParseErrorItem(string text) : base(ConfigObjectType.Unknown, text)
        {
        }
    }

    public class UIMessageSuggestItem : UIMessageItem
    {
        #region Constructors

        public UIMessageSuggestItem(IRuleTarget target) : base(target)
        {
            // Keeps the original rule target alongside the identifier Target that the base
            // constructor builds from it.
            RuleTarget = target;
        }

        #endregion

        #region Member Properties

        public IRuleTarget RuleTarget { get; }

        #endregion
    }
}
