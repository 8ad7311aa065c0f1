namespace Renlerio.TableDesigner.Support.Util
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Renlerio.MPC.Common.Utility;

	/// <summary>
	/// A class that defines the collection of Input parameters used in Dynamic Query functions
	/// </summary>
	public class DynamicQueryInputParameterCollection
	{
		#region Classes

		/// <summary>
		/// Represents a Dynamic Query Input Parameter, e.g. {0}
		/// </summary>
		public class InputParam : ParamBase<int>
		{
			#region Constructor(s)
			/// <see cref="ParamBase{T}.ParamBase(T, Func{T, string})"/>
			internal InputParam(int value, Func<int, String> fnParamFormatter) : base(value, fnParamFormatter) { }
			#endregion

			#region Properties
			private FormulaTokenBase _source;
			/// <summary>
			/// Fetch or set the token that this InputParam represents
			/// </summary>
			public FormulaTokenBase Source
			{
				set { _source = value; PropChanged("Source"); }
				get { return _source; }
			}
			/// <summary>
			/// Fetch or set the test value to use during preview; if Source property is set, TestValue is ignored
			/// </summary>
			public string TestValue
			{
				set { _testValue = value; PropChanged("TestValue"); }
				get { return _testValue; }
			}
			private string _testValue;
			#endregion
		}
		#endregion

		#region Events
		/// <summary>
		/// An event fired when a param's Source changes
		/// </summary>
		public event EventHandler<ParamEventArgs<int>> PropertySourceChanged;
		#endregion

		#region Fields
		readonly Func<int, string> _fnParamFormatter;
		readonly SortedSet<InputParam> _items = new SortedSet<InputParam>(new ParamComparer<int>());
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Constructs an input parameter collection
		/// </summary>
		/// <param name="fnParamFormatter">The function used to create a UI label for an input parameter</param>
		public DynamicQueryInputParameterCollection(Func<int, String> fnParamFormatter)
		{
			_fnParamFormatter = fnParamFormatter;
		}
		#endregion

		#region Members

		/// <summary>
		/// Flag all items in collection
		/// </summary>
		public void FlagAll()
		{
			foreach (var item in _items)
				item.Flagged = true;
		}

		/// <summary>
		/// Remove all parameters that are flagged
		/// </summary>
		public void RemoveFlagged()
		{
			// Only flagged items with no source are removed; a flagged item with a source is kept
			// and still listens for changes.
			foreach (var item in _items.Where(p => p.Flagged && p.Source == null))
				item.PropertyChanged -= param_PropertyChanged;
			// The same predicate as the unsubscribe loop, so exactly the detached items leave the
			// set.
			_items.RemoveWhere(p => p.Flagged && p.Source == null);
		}

		/// <summary>
		/// Remove all parameters
		/// </summary>
		public void Clear()
		{
			// Handlers on the removed items are not detached here, unlike in RemoveFlagged.
			_items.Clear();
		}

		/// <summary>
		/// Gets count of Input Parameters, including flagged and unflagged items
		/// </summary>
		public int TotalCount { get { return _items.Count; } }

		/// <summary>
		/// Gets maximum parameter index value in collection
		/// </summary>
		/// <returns>Maximum number, -1 if collection is empty</returns>
		public int GetMaxValue()
		{
			var maxVal = -1;
			// Flagged items are ignored, so the result can be -1 even when TotalCount is above
			// zero.
			foreach (var item in _items.Where(item => !item.Flagged))
			{
				if (item.Value > maxVal)
					maxVal = item.Value;
			}
			return maxVal;
		}

		/// <summary>
		/// Gets count of Input Parameters not flagged
		/// </summary>
		public int Count { get { return _items.Count(p => !p.Flagged); } }

		/// <summary>
		/// Add an input parameter
		/// </summary>
		/// <param name="value">The value to use for this input parameter</param>
		public void Add(int value)
		{
			// Adding an index that already exists unflags it instead of adding a copy, which
			// revives items flagged by FlagAll.
			var param = _items.FirstOrDefault(p => p.Value == value);
			if (param != null)
			{
				param.Flagged = false;
				return;
			}
			param = new InputParam(value, _fnParamFormatter);
			param.PropertyChanged += param_PropertyChanged; // need to listen in to FormulaTokenBase changes, "Source"
			_items.Add(param);
		}

		void param_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ("Source" == e.PropertyName)
			{
				var handler = PropertySourceChanged;
				if (handler != null)
					handler(this, new ParamEventArgs<int>((InputParam)sender));
			}
		}

		/// <summary>
		/// Set the token (source) for the input parameter
		/// </summary>
		/// <param name="value">The input parameter value (param/index)</param>
		/// <param name="source">The token to use for the value</param>
		public void SetSource(int value, FormulaTokenBase source)
		{
			// Throws InvalidOperationException if no parameter with that index exists; flagged
			// items still match.
			_items.First(p => p.Value == value).Source = source;
		}

		/// <summary>
		/// Enumerate any input parameters found
		/// </summary>
		/// <param name="includeGaps">Include empty slots in the collection, e.g. item 0 missing in a collection that includes parameter 1 and 3</param>
		/// <returns>An IEnumerable of InputParams, one for each parameter in the collection</returns>
		public IEnumerable<InputParam> EnumParams(bool includeGaps)
		{
			// When only flagged items remain, the gap path below yields an empty array because
			// GetMaxValue returns -1.
			if (_items.Count == 0)
				return new List<InputParam>(0);

			InputParam[] results;
			if (!includeGaps)
				results = _items.Where(item => !item.Flagged).OrderBy(item => item.Value).ToArray();
			else
			{
				// Array size comes from the highest unflagged index: indexes 1 and 3 give four
				// slots, with 0 and 2 filled by new placeholder params.
				results = new InputParam[GetMaxValue() + 1];
				foreach (var item in _items.Where(item => !item.Flagged))
					results[item.Value] = item;
				for (int ix = 0; ix < results.Length; ix++)
				{
					if (results[ix] == null)
						results[ix] = new InputParam(ix, _fnParamFormatter);
				}
			}
			return results;
		}

		/// <summary>
		/// Checks to see if the input parameter collection is contiguous (guaranteed ordering)
		/// </summary>
		public bool Contiguous { get { return _items.Count == 0 || Count == GetMaxValue() + 1; } }
		#endregion
	}
}
