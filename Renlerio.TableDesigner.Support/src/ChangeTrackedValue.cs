/*
 * Keeps a value alongside its starting value, so IsChanged compares them while Reset and
 * SetCurrent copy one onto the other.
 */
using System;
using System.Diagnostics;

namespace Renlerio.TableDesigner.Support
{
	[DebuggerDisplay("{_initialValue} -> {_currentValue} ({typeof(T).Name})")]
	internal sealed class ChangeTrackedValue<T> : ICloneable
	{
		private T _initialValue;
		private T _currentValue;

		public bool IsClone { get; private set; }

		#region Constructors

		internal ChangeTrackedValue(T initialValue)
		{
			_initialValue = _currentValue = initialValue;
		}

		internal ChangeTrackedValue() : this(default(T))
		{
		}

		private ChangeTrackedValue(ChangeTrackedValue<T> src)
		{
			_initialValue = src._initialValue;
			_currentValue = src._currentValue;
		}

		#endregion Constructors

		/// <summary>
		/// Uses static object.Equals, so two nulls count as unchanged and value types are boxed to
		/// compare.
		/// </summary>
		public bool IsChanged => !Equals(_initialValue, _currentValue);
		public T CurrentValue
		{
			get => Get();
			set => Set(value);
		}

		public T InitialValue => _initialValue;

		#region Class Methods

		public T Get()
		{
			return _currentValue;
		}

		public void Set(T value)
		{
			_currentValue = value;
		}

		public void Reset()
		{
			_currentValue = _initialValue;
		}

		public void SetCurrent()
		{
			// Makes the current value the new baseline; IsChanged stays false until Set changes
			// it.
			_initialValue = _currentValue;
		}

		public object Clone()
		{
			return new ChangeTrackedValue<T>(this)
			{
				IsClone = true
			};
		}

		#endregion Class Methods
	}
}
