using System;
using System.Xml.XPath;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
	/// <summary>
	/// A simple utility class which assists in the generation of <see cref="IClientIdentifier" /> objects.
	/// </summary>
	public sealed class ClientIdentifier :
		IClientIdentifier
	{
		public ClientIdentifier() { }

		/// <summary>
		/// Creates a new client identifier for a generic element.
		/// </summary>
		/// <param name="target">A target which is used to generate the client identifier.</param>
		/// <returns>Returns a new client identifier.</returns>
		/// <exception cref="System.ArgumentException">This method does not support the specified target.</exception>
		/// <exception cref="System.Exception">Thrown if there was difficulty obtaining information from the user state.</exception>
		public static IClientIdentifier New(object target)
		{
			// Dispatches on the runtime type. The order matters when an object implements more
			// than one of these types: the first matching case wins.
			switch (target)
			{
				case IRuleTarget ruleTarget:
					return New(ruleTarget);
				case IUIElement uiElement:
					return New(uiElement);
				case XPathNavigator lineItemNav:
					return New(lineItemNav);
                case SeriesInfo series:
                    return New(series);
                case ModelInfo model:
                    return New(model);
				case ISelection sel:
					return New(sel);
				case UserProperty prop:
				{
						// A property only knows its master category id, so the category and its
						// first selection are looked up in the current user's compatibility
						// engine.
						var state = UserState.Get(true);
						var compatEngine = state.CompatEngineGraph?.CompatEngine;
						if (compatEngine == null)
						{
							throw new Exception("The Renlerio Compatibility Engine has not been initialized.");
						}
						var cat = compatEngine.CategoryOptionInfo.GetCategoryById(prop.MasterCategoryProperty.CatId);
						if (cat == null)
						{
							throw new Exception("Cannot find category '" + prop.MasterCategoryProperty.CatId + "' for property '" + prop.Id + "'.");
						}
						// The selection is taken before switching to the joined category, so it
						// still comes from the property's own category.
						var sel = cat.FirstSelection();

                        // Merged categories are shown under the category they join, so the parent
                        // id and tab come from that category.
                        if (cat.JoinBehavior == JoinBehavior.Merge && cat.JoinedToCat != null)
						{
							cat = cat.JoinedToCat;
						}
						
						return New(prop, cat, sel);
					}
			    default:
					throw new ArgumentException("Invalid target for identifier.", nameof(target));
			}
		}

		/// <summary>
		/// Creates a new client identifier.
		/// </summary>
		/// <param name="type">The object type this identifier is for.</param>
		/// <param name="id">The object's unique identifier ('non-semantic').</param>
		/// <param name="clientId">The client id of the object.</param>
		/// <param name="parentClientId">The client id of the object's parent.</param>
		/// <param name="tabId">The tab id of the object.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(
			ConfigObjectType type = ConfigObjectType.Unknown, 
			string id = null, 
			string clientId = null, 
			string parentClientId = null, 
			string tabId = null)
		{
			return new ClientIdentifier
			{
				Type = type,
				Id = id,
				ClientId = clientId,
				ParentClientId = parentClientId,
				TabId = tabId
			};
		}

		/// <summary>
		/// Creates a new client identifier for a UI element.
		/// </summary>
		/// <param name="uiElement">The UI element for which to create the identifier.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(IUIElement uiElement)
		{
			var clientIdentifier = new ClientIdentifier();

			// Any other element type leaves Type Unknown and ClientId null; only Id and TabId are
			// filled in.
			switch (uiElement)
			{
				case UserCategory _:
					clientIdentifier.Type = ConfigObjectType.Category;
					clientIdentifier.ClientId = uiElement.ClientId;
					break;
				case UserOption opt:
					clientIdentifier.Type = ConfigObjectType.Option;
					clientIdentifier.ParentClientId = opt.Category.ClientId;
					// The "000" suffix is appended to every option client id here, in the
					// rule-target overload and in the UserOption overload, so all three produce
					// the same id format.
					clientIdentifier.ClientId = opt.ClientId + "000";
					break;
			}

			clientIdentifier.Id = uiElement.Id;
			clientIdentifier.TabId = uiElement.TabId;

			return clientIdentifier;
		}

		/// <summary>
		/// Creates a new client identifier for a rule target.
		/// </summary>
		/// <param name="ruleTarget">The rule target for which to create the identifier.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(IRuleTarget ruleTarget)
		{
			var clientIdentifier = new ClientIdentifier();

			switch (ruleTarget)
			{
				case UserRuleCategory _:
					clientIdentifier.Type = ConfigObjectType.Category;
					clientIdentifier.ClientId = ruleTarget.ClientId;
					break;
				case UserRuleOption opt:
					clientIdentifier.Type = ConfigObjectType.Option;
					clientIdentifier.ParentClientId = opt.Category.ClientId;
					clientIdentifier.ClientId = opt.ClientId + "000";
					break;
			}

			clientIdentifier.Id = ruleTarget.Id;
			clientIdentifier.TabId = ruleTarget.TabId;

			return clientIdentifier;
		}

		/// <summary>
		/// Creates a new client identifier for a line item node in an xml document.
		/// </summary>
		/// <param name="lineItemNav">The line item node to create the identifier for.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(XPathNavigator lineItemNav)
		{
			// Takes the attributes with no namespace; a missing attribute gives an empty string
			// rather than null.
			return new ClientIdentifier
			{
				Type = ConfigObjectType.LineItem,
				Id = lineItemNav.GetAttribute("seriesid", string.Empty),
				ClientId = lineItemNav.GetAttribute("id", string.Empty)
			};
		}

		/// <summary>
		/// Creates a new client identifier for a series.
		/// </summary>
		/// <param name="series">The series to create the identifier for.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(SeriesInfo series)
		{
			return new ClientIdentifier
            {
                Type = ConfigObjectType.Series,
                Id = series.SeriesIdentifier.SeriesId,
				ParentClientId = series.SeriesIdentifier.PublishSetId.ToString(),
                ClientId = series.SeriesIdentifier.SeriesId
            };
		}

        /// <summary>
        /// Creates a new client identifier for a model.
        /// </summary>
        /// <param name="model">The model to create the identifier for.</param>
        /// <returns>Returns a new client identifier.</returns>
        public static IClientIdentifier New(ModelInfo model)
        {
            return new ClientIdentifier
            {
                Type = ConfigObjectType.Model,
                Id = model.ModelIdentifier.ModelId,
                ParentClientId = model.ModelIdentifier.SeriesId,
                ClientId = model.ModelIdentifier.ModelId
            };
        }

        /// <summary>
        /// Creates a new client identifier for a user category.
        /// </summary>
        /// <param name="cat">The user category to create the identifier for.</param>
        /// <param name="primaryCat">If the specified user category is a virtual copy, this should refer to the primary copy.</param>
        /// <returns>Returns a new client identifier.</returns>
        public static IClientIdentifier New(IUserCategory cat, IUserCategory primaryCat = null)
        {
            return new ClientIdentifier
            {
                Type = ConfigObjectType.Category,
                Id = cat.Id,
                ClientId = primaryCat != null ? primaryCat.ClientId : cat.ClientId,
                TabId = primaryCat != null ? primaryCat.ConfigTab.Id : cat.ConfigTab.Id
            };
        }

        /// <summary>
        /// Creates a new client identifier for a user option.
        /// </summary>
        /// <param name="opt">The user option to create the identifier for.</param>
        /// <param name="primaryCat">If the specified user option belongs to a virtual copy, this should refer to the primary category.</param>
        /// <returns>Returns a new client identifier.</returns>
        public static IClientIdentifier New(UserOption opt, IUserCategory primaryCat = null)
        {
            return new ClientIdentifier
            {
                Type = ConfigObjectType.Option,
                Id = opt.Id,
                ParentClientId = primaryCat != null ? primaryCat.ClientId : opt.Category.ClientId,
                ClientId = opt.ClientId + "000",
                TabId = primaryCat != null ? primaryCat.ConfigTab.Id : opt.Category.ConfigTab.Id
            };
        }

        /// <summary>
        /// Creates a new client identifier for a user selection.
        /// </summary>
        /// <param name="sel">The user selection to create the identifier for.</param>
        /// <param name="primaryCat">If the specified user selection's category is a virtual copy, this should refer to the primary copy.</param>
        /// <returns>Returns a new client identifier.</returns>
        public static IClientIdentifier New(ISelection sel, IUserCategory primaryCat = null)
        {
            return new ClientIdentifier
            {
                Type = ConfigObjectType.Option,
                Id = sel.Option.Id,
                ParentClientId = primaryCat != null ? primaryCat.ClientId : sel.Category.ClientId,
                ClientId = sel.ClientId ?? "",
                TabId = primaryCat != null ? primaryCat.ConfigTab.Id : sel.Category.ConfigTab.Id
            };
        }

        /// <summary>
        /// Creates a new client identifier for a user property.
        /// </summary>
        /// <param name="prop">The user property to create the identifier for.</param>
        /// <param name="cat">The user category to which the property belongs.</param>
        /// <param name="sel">The selection to which the property belongs.</param>
        /// <returns>Returns a new client identifier.</returns>
        public static IClientIdentifier New(UserProperty prop, IUserCategory cat, Selection sel)
        {
            return new ClientIdentifier
            {
                Type = ConfigObjectType.Property,
                Id = prop.Id,
                ParentClientId = cat.ClientId,
                ClientId = prop.GetControlClientId(sel),
                TabId = cat.ConfigTab.Id
            };
        }

		/// <summary>
		/// Creates a new client identifier for a user property.
		/// Useful when the property belongs to a user selection (not in a category).
		/// </summary>
		/// <param name="prop">The user property to create the identifier for.</param>
		/// <param name="sel">The user selection to which the property belongs.</param>
		/// <returns>Returns a new client identifier.</returns>
		public static IClientIdentifier New(UserProperty prop, Selection sel)
		{
			// The parent here is the selection, not a category, but the tab still comes from the
			// selection's category.
			return new ClientIdentifier
			{
				Type = ConfigObjectType.Property,
				Id = prop.Id,
				ParentClientId = sel.ClientId,
				ClientId = prop.GetControlClientId(sel),
				TabId = sel.Category.ConfigTab.Id
			};
		}

        /// <summary>
        /// The object's unique identifier ('non-semantic').
        /// </summary>
        [JsonProperty("id")]
		public string Id { get; private set; }
		/// <summary>
		/// The client id of the object.
		/// </summary>
		[JsonProperty("clientId")]
		public string ClientId { get; private set; }
		/// <summary>
		/// The client id of the object's parent.
		/// </summary>
		[JsonProperty("parentClientId")]
		public string ParentClientId { get; private set; }
		/// <summary>
		/// The tab id of the object.
		/// </summary>
		[JsonProperty("tabId")]
		public string TabId { get; private set; }
		/// <summary>
		/// The object type this identifier is for.
		/// </summary>
		[JsonProperty("type")]
		public ConfigObjectType Type { get; private set; }
	}
}
