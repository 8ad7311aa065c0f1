/*
 * Generic base for typed configuration element collections. The base
 * ConfigurationElementCollection identifies entries by the key a subclass returns from GetKey, and
 * builds new entries with T's parameterless constructor. The public members wrap its protected
 * Base methods with typed access.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Renlerio.Common.Configuration
{
	public abstract class ConfigElementCollection<T> : ConfigurationElementCollection where T : ConfigurationElement, new()
	{
		protected abstract string GetKey(T element);

		public IEnumerable<T> EnumElements()
		{
			foreach (T element in this.Cast<T>())
			{
				yield return element;
			}
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new T();
		}

		protected override Object GetElementKey(ConfigurationElement element)
		{
			var meElement = (T)element;
			return GetKey(meElement);
		}

		public T this[int index]
		{
			get { return (T)BaseGet(index); }
			set
			{
				// Removing first makes the setter replace the element at that index instead of
				// inserting in front of it.
				if (BaseGet(index) != null)
					BaseRemoveAt(index);
				BaseAdd(index, value);
			}
		}

		public void Add(T element)
		{
			BaseAdd(element);
		}

		public void Remove(T element)
		{
			BaseRemove(element);
		}

		public void RemoveAt(int index)
		{
			if (index >= 0 && index < Count)
				BaseRemoveAt(index);
		}

		public void Clear()
		{
			BaseClear();
		}
	}
}
