using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.TableDesigner.Support.Util
{
	/// <summary>
	/// Represents a collection of output parameters from an extension call that returns a table result
	/// </summary>
	public class ExtensionQueryOutputParameterCollection
	{
		#region Private Variables

		/// <summary>
		/// The set orders and de-duplicates items through ParamComparer, so two items it judges
		/// equal cannot both be stored.
		/// </summary>
		private readonly SortedSet<ExtQueryOutputParam> _items = new SortedSet<ExtQueryOutputParam>(new ParamComparer<string>());
		private readonly Func<string, string> _fnParamFormatter;

		#endregion Private Variables

		#region Constructors

		/// <summary>
		/// Constructs a colleciton of output params for Extension Queries using the provided formatter to create the _ aliases as well as the value property.
		/// </summary>
		/// <param name="fnParamFormatter">The formatter used to create the _ aliases as well as the value property.</param>
		public ExtensionQueryOutputParameterCollection(Func<string, string> fnParamFormatter)
		{
			_fnParamFormatter = fnParamFormatter;
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// An event is fired when a parameter in this collection gets its property changed.
		/// </summary>
		public event EventHandler<ParamEventArgs<string>> ParamPropertyChanged;
		/// <summary>
		/// An event is fired when a parameter in this collection gets its DefaultTarget property changed.
		/// </summary>
		public event EventHandler<ParamEventArgs<string>> PropertyDefaultTargetChanged;
		/// <summary>
		/// An event is fired when a parameter in this collection gets its OrdinalPosition property changed.
		/// </summary>
		public event EventHandler<ParamEventArgs<string>> PropertyOrdinalPositionChanged;

		#endregion Events

		#region Public methods

		/// <summary>
		/// Flags all items in this collection as part of an action to add or remove items.
		/// </summary>
		public void FlagAll()
		{
			foreach (var query in _items)
			{
				query.Flagged = true;
			}
		}

		/// <summary>
		/// Removes flagged items from this list.
		/// </summary>
		public void RemoveFlagged()
		{
			// Flagged items that are auto-mapped, used as a default, routed to a picker or set to
			// a non-String picker type are kept, so user settings survive a rebuild.
			foreach (var param in _items.Where(p => p.Flagged && p.DefaultFor == null && !p.IsAutoMap && !p.IsPicker && p.PickerDataType == PropertyDataType.Text))
			{
				param.PropertyChanged -= param_PropertyChanged;
			}
			_items.RemoveWhere(p => p.Flagged && p.DefaultFor == null && !p.IsAutoMap && !p.IsPicker && p.PickerDataType == PropertyDataType.Text);
		}

		/// <summary>
		/// Clears all items regardless of the flagged status.
		/// </summary>
		public void Clear()
		{
			// Handlers added in Add stay attached to the cleared items.
			_items.Clear();
		}

		/// <summary>
		/// The number of total items in this collection, regardless of flagged status.
		/// </summary>
		public int TotalCount => _items.Count;

		/// <summary>
		/// The number of items in this collection with the Flagged status of false.
		/// </summary>
		public int Count => _items.Count(p => !p.Flagged);

		/// <summary>
		/// Adds or re-flags the parameter with the specified ordinal position and value to this collection and clears its flagged status.
		/// This method should be used to build a collection of all unique output parameter names in a recursive call structure when the data is
		/// stored in some nested sub-command but these output parameters are expected to also be stored at the root action as it relates to the
		/// extension query.
		/// </summary>
		/// <param name="ordinalPosition">The position of the output column.</param>
		/// <param name="value">The value of the parameter</param>
		public void Add(int ordinalPosition, string value)
		{
			// Only flag if we find it and make in not flagged so we know we can remote these param
			// while adding params.

			var currentParam = _items.FirstOrDefault(p => p.Value == value);
			if (currentParam != null)
			{
				// Only an item left flagged by FlagAll takes the new position; once an item has
				// been un-flagged in this pass, a later Add with the same value keeps the first
				// position.
				if (currentParam.Flagged)
				{
					currentParam.OrdinalPosition = ordinalPosition;
				}
				currentParam.Flagged = false;
				return;
			}

			// A new item starts un-flagged, with no default target and no auto-map or picker
			// settings of its own.
			currentParam = new ExtQueryOutputParam(ordinalPosition, value, _fnParamFormatter);
			currentParam.PropertyChanged += param_PropertyChanged;
			_items.Add(currentParam);
		}

		private void param_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			EventHandler<ParamEventArgs<string>> evt = null;
			// Property names not listed here raise no event from the collection.
			switch (e.PropertyName)
			{
				case nameof(ExtQueryOutputParam.DefaultFor):
					evt = PropertyDefaultTargetChanged;
					break;
				case nameof(ExtQueryOutputParam.OrdinalPosition):
					evt = PropertyOrdinalPositionChanged;
					break;
				case nameof(ExtQueryOutputParam.IsAutoMap):
				case nameof(ExtQueryOutputParam.IsPicker):
				case nameof(ExtQueryOutputParam.PickerDataType):
					evt = ParamPropertyChanged;
					break;
			}
			evt?.Invoke(this, new ParamEventArgs<string>((ExtQueryOutputParam)sender));
		}

		/// <summary>
		/// Sets all flags for a parameter identified by the specified value.
		/// </summary>
		public void SetValues(string value, bool isAutoMap, FormulaTokenBase defaultForTarget, bool isPicker, PropertyDataType pickerDataType)
		{
			// First throws when no item has this value, so callers must pass a value that was
			// added.
			var param = _items.First(p => p.Value == value);
			param.IsAutoMap = isAutoMap;
			param.DefaultFor = defaultForTarget;
			param.IsPicker = isPicker;
			param.PickerDataType = pickerDataType;
		}

		/// <summary>
		/// Sets all flags for a parameter identified by the specified ordinal position.
		/// </summary>
		public void SetValues(int ordinalPosition, bool isAutoMap, FormulaTokenBase defaultForTarget, bool isPicker, PropertyDataType pickerDataType)
		{
			// Throws when no item has this ordinal position. If several share a position, only the
			// first in set order is updated.
			var param = _items.First(p => p.OrdinalPosition == ordinalPosition);
			param.IsAutoMap = isAutoMap;
			param.DefaultFor = defaultForTarget;
			param.IsPicker = isPicker;
			param.PickerDataType = pickerDataType;
		}

		/// <summary>
		/// Enumerates all the items in this collection that are NOT flagged.
		/// </summary>
		public IEnumerable<ExtQueryOutputParam> EnumParams()
		{
			if (_items.Count == 0)
			{
				return new ExtQueryOutputParam[0];
			}

			// Flagged items are hidden, and the result is ordered by OrdinalPosition rather than
			// set order. ToArray takes a snapshot, so later changes to the set do not alter it.
			return _items.Where(item => !item.Flagged).OrderBy(item => item.OrdinalPosition).ToArray();
		}

		public class ExtQueryOutputParam : ParamBase<string>
		{
			private int _ordinalPosition;
			private FormulaTokenBase _defaultFor;
			private bool _isAutoMap;
			private bool _isPicker;
			private PropertyDataType _pickerDataType;

			internal ExtQueryOutputParam(int ordinalPosition, string value, Func<string, string> fnParamFormatter) : base(value, fnParamFormatter)
			{
				_ordinalPosition = ordinalPosition;
			}

			/// <summary>
			/// The ordinal position of this output parameter.
			/// </summary>
			public int OrdinalPosition
			{
				get => _ordinalPosition;
				set
				{
					// Each setter returns early on an unchanged value so that no change event is
					// raised.
					if (value == _ordinalPosition) return;
					_ordinalPosition = value;
					PropChanged(nameof(OrdinalPosition));
				}
			}
			/// <summary>
			/// Alias for the <see cref="Value"/>
			/// </summary>
			public string Column => Value;
			/// <summary>
			/// A flag indicating if this parameter should be automapped to values in the action.
			/// </summary>
			public bool IsAutoMap
			{
				get => _isAutoMap;
				set
				{
					if (value == _isAutoMap) return;
					_isAutoMap = value;
					PropChanged(nameof(IsAutoMap));
				}
			}
			/// <summary>
			/// The target property for which this parameter is used as the default value.
			/// </summary>
			public FormulaTokenBase DefaultFor
			{
				get => _defaultFor;
				set
				{
					// Comparison is by reference, so an equal but distinct token still raises
					// DefaultFor changed.
					if (ReferenceEquals(value, _defaultFor)) return;
					_defaultFor = value;
					PropChanged(nameof(DefaultFor));
				}
			}
			/// <summary>
			/// A flag indicating if this parameter will be routed to a picker in the input data tree.
			/// </summary>
			public bool IsPicker
			{
				get => _isPicker;
				set
				{
					if (value == _isPicker) return;
					_isPicker = value;
					PropChanged(nameof(IsPicker));
				}
			}
			/// <summary>
			/// Th type of picker to use if this parameter is routed to a picker.
			/// </summary>
			public PropertyDataType PickerDataType
			{
				get => _pickerDataType;
				set
				{
					if (value == _pickerDataType) return;
					_pickerDataType = value;
					PropChanged(nameof(PickerDataType));
				}
			}
		}
		#endregion Public methods
	}
}
