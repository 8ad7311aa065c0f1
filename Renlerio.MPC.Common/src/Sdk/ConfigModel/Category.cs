/*
 * Holds one category of a configuration: its options, the ordered list of selections made against
 * those options, and the properties set on it. Options are keyed by runtime id when one is given,
 * otherwise by option id. AddSelection and DeleteSelection keep the option table and the selection
 * list in step. An option is added only together with its first selection and is dropped once its
 * last selection is deleted, and each option's selections carry a LocalSeq numbered from zero.
 * SetProperty sends a value either to the category itself or to a given selection. Explicit
 * ICategory members expose the same data through interface types.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Configurator;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class Category : ICategory
	{
		/// <summary>
		/// Keyed by the runtime id when AddSelection received one, otherwise by the option id.
		/// </summary>
		private readonly KeyedList<Option> _options;
		/// <summary>
		/// Selections in the order they were added; the integer indexers and GetSelection address
		/// this list.
		/// </summary>
		private readonly List<Selection> _selections;
		/// <summary>
		/// Ids passed to SetProperty, whether the property went to the category or to a selection;
		/// PropertyCount reports its size.
		/// </summary>
		private readonly KeySet<string> _properties;
		/// <summary>
		/// Created on the first static property, so it stays null for categories without any; every
		/// reader checks for null first.
		/// </summary>
		private KeyedList<StaticProperty> _staticProps;

		internal Category(Configuration config)
		{
			Config = config;
			// Starts as the shared empty BOM descriptor rather than null, so BomInfo can be read
			// before anything assigns it.
			BomInfo = BomInfo.Empty;
			_options = new KeyedList<Option>();
			_selections = new List<Selection>();
			_properties = new KeySet<string>();
		}

		private Option getOption(string optionId)
		{
			return !_options.TryGetValue(optionId, out Option result) ? null : result;
		}

		private StaticProperty getProperty(string propertyId)
		{
			// No static property has been assigned yet, so nothing can match.
			if (_staticProps == null) return null;
			return !_staticProps.TryGetValue(propertyId, out StaticProperty result) ? null : result;
		}

		private Selection getSelection(int index)
		{
			// Out-of-range indexes give null instead of throwing; with three selections, index 3
			// or -1 returns null.
			return index < 0 || index >= _selections.Count ? null : _selections[index];
		}

		#region ICategory properties

		IConfiguration ICategory.Config => Config;
		public string Id { get; set; }
		public string Description { get; set; }
		public int OverallSeq { get; set; }
		public bool IsConfigurable { get; set; }
		/// <summary>
		/// A category counts as runtime exactly when runtime option data has been attached.
		/// </summary>
		public bool IsRuntimeCategory => RuntimeOptionData != null;
		IBomInfo ICategory.BomInfo => BomInfo;
		public bool Hide { get; set; }
		public bool Required { get; set; }
		IRuntimeOptionData ICategory.RuntimeOptionData => RuntimeOptionData;
		IEnumerable<IOption> ICategory.Options => _options;
		IEnumerable<ISelection> ICategory.Selections => _selections;
		IEnumerable<IStaticProperty> ICategory.Properties
		{
			get
			{
				// yield break gives an empty sequence when no static property exists, so callers
				// never receive null.
				if (_staticProps == null) yield break;
				foreach (var property in _staticProps) yield return property;
			}
		}

		#endregion

		public int OptionCount => _options.Count;
		public int SelectionCount => _selections.Count;

		// ICategory methods
		bool ICategory.TryGetOption(string optionId, out IOption result)
		{
			result = getOption(optionId);
			return result != null;
		}

		IOption ICategory.GetOption(string optionId) => getOption(optionId);

		IOption ICategory.this[string optionId] => getOption(optionId);

		bool ICategory.TryGetSelection(int index, out ISelection result)
		{
			result = getSelection(index);
			return result != null;
		}

		/// <summary>
		/// Indexes the list directly, so unlike TryGetSelection an out-of-range index throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		ISelection ICategory.GetSelection(int index) => _selections[index];

		ISelection ICategory.this[int index] => _selections[index];

		/// <summary>
		/// Counts ids recorded by SetProperty for both category and selection properties, so it can
		/// differ from the number of items in Properties.
		/// </summary>
		public int PropertyCount => _properties.Count;

		bool ICategory.TryGetProperty(string propertyId, out IStaticProperty result)
		{
			result = getProperty(propertyId);
			return result != null;
		}

		IStaticProperty ICategory.GetProperty(string propertyId) => getProperty(propertyId);

		#region Direct access to category properties

		public Configuration Config { get; }

		public BomInfo BomInfo { get; set; }

		public RuntimeOptionData RuntimeOptionData { get; set; }

		public IEnumerable<Option> Options => _options;

		public IEnumerable<Selection> Selections => _selections;

		public Option GetOption(string optionId) => getOption(optionId);

		public Option this[string optionId] => getOption(optionId);

		public bool TryGetOption(string optionId, out Option result)
		{
			return _options.TryGetValue(optionId, out result);
		}

		public Selection GetSelection(int index) => getSelection(index);

		public Selection this[int index] => getSelection(index);

		public bool TryGetSelection(int index, out Selection result)
		{
			result = getSelection(index);
			return result != null;
		}

		/// <summary>
		/// Finds or creates the option for the key, then adds a new selection to it;
		/// AddSelection("A", "R1") creates an option keyed "R1" with Id "A", separate from one
		/// keyed "A".
		/// </summary>
		public Selection AddSelection(string optionId, string runtimeId = null)
		{
			// Whitespace-only ids are rejected as well as null and empty ones.
			if (string.IsNullOrWhiteSpace(optionId)) throw new System.ArgumentException("Invalid option id.", nameof(optionId));

			// The runtime id takes precedence as the key, so several runtime instances of one
			// option id stay as separate entries.
			string key = runtimeId ?? optionId;
			if (!_options.TryGetValue(key, out var option))
			{
				option = new Option(this) { Id = optionId, RuntimeId = runtimeId };
				_options.Add(key, option);
			}

			var selection = option.CreateSelection();
			// Read after CreateSelection: the option's selection count minus one, e.g. 2 when the
			// option then reports three selections.
			selection.LocalSeq = option.SelectionCount - 1;
			selection.RuntimeId = runtimeId;
			_selections.Add(selection);
			return selection;
		}

		public void DeleteSelection(Selection selection)
		{
			// No null or refence check on Seleciton.Option.Catgory.
			// The reference to ompc cannot be null as it is initialized in the contructor.
			// Selections are created only from Category/Option classes and these classes have check for null.
			// Thueffre it is safe to execute without the check.
			if (selection == null) throw new System.ArgumentException("Invalid selection.", nameof(selection));
			// Rejects a selection that is not in this category's list before any option
			// bookkeeping is touched.
			if (_selections.IndexOf(selection) == -1) throw new System.ArgumentException("Invalid selection.", nameof(selection));

			_selections.Remove(selection);
			selection.Option.DeleteSelectionInternal(selection);

			if (selection.Option.SelectionCount == 0)
			{
				// Removes by the same key AddSelection uses: the runtime id when one exists,
				// otherwise the option id.
				_options.Remove(selection.Option.RuntimeId ?? selection.Option.Id);
			}
			else
			{
				// Renumbers the option's remaining selections from zero; deleting LocalSeq 1 out
				// of 0, 1, 2 leaves 0, 1.
				int i = 0;
				foreach (var sel in selection.Option.Selections) sel.LocalSeq = i++;
			}
		}

		public PropertyBase SetProperty(string propertyId, string value, Selection selection)
		{
			// A null selection makes a category-level StaticProperty; otherwise a
			// SelectionProperty is attached to that selection.
			var property = selection == null ? (PropertyBase)AssignProperty(new StaticProperty(this) { Id = propertyId, Value = value })
				: selection.AssignProperty(new SelectionProperty(selection) { Id = propertyId, Value = value });
			_properties.Add(propertyId);
			return property;
		}

		internal StaticProperty AssignProperty(StaticProperty property)
		{
			// Lazily creates the keyed list on first use.
			if (_staticProps == null) _staticProps = new KeyedList<StaticProperty>();
			_staticProps.Add(property.Id, property);
			return property;
		}

		public bool TryGetProperty(string propertyId, out StaticProperty result)
		{
			result = getProperty(propertyId);
			return result != null;
		}

		public StaticProperty GetProperty(string propertyId) => getProperty(propertyId);

		/// <summary>
		/// Goes through the interface iterator so the null check is shared, then casts each item
		/// back to StaticProperty.
		/// </summary>
		public IEnumerable<StaticProperty> Properties => ((ICategory)this).Properties.Cast<StaticProperty>();

		#endregion
	}
}
