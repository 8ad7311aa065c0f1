/*
 * Turns enum members into display records for UI binding. Each record's text and sort order come
 * from the member's EnumDisplayAttribute, which is read by reflection from the field named by the
 * value's ToString. The generic path stores the attribute inside BindableEnumValue<T> and skips
 * members without one unless includeAll is set. The Type-based paths build non-generic records and
 * fall back to the member name and numeric value. Every list is sorted by Order, then by Text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.Core.Utility
{
	public sealed class BindableEnumValue<T> where T : struct
	{
		private readonly EnumDisplayAttribute _displayAttribute;

		public BindableEnumValue(EnumDisplayAttribute displayAttribute, T value)
		{
			_displayAttribute = displayAttribute;
			this.Value = value;
		}

		public T Value { get; }

		public string Text => _displayAttribute.DisplayName;

		public int Order => _displayAttribute.DisplayOrder;
	}

	public sealed class BindableEnumValue
	{
		public BindableEnumValue(Enum value, string text, int order)
		{
			this.Value = value;
			this.Text = text;
			this.Order = order;
		}

		public Enum Value { get; }

		public string Text { get; }

		public int Order { get; }
	}

	public static class BindableEnumHelper
	{
		/// <summary>
		/// Filtering by usedValues (Contains) happens before the attribute lookup, and the sort
		/// runs lazily when the result is enumerated.
		/// </summary>
		public static IEnumerable<BindableEnumValue<T>> GetEnumValues<T>(bool includeAll = false, IList<T> usedValues = null) where T : struct => getEnumValues<T>(typeof(T), includeAll, usedValues).OrderBy(v => v.Order).ThenBy(v => v.Text);

		/// <summary>
		/// A member without the attribute still appears; for example, a member Red = 3 gets Text
		/// "Red" and Order 3.
		/// </summary>
		public static IEnumerable<BindableEnumValue> GetEnumValues(Type enumType) => getEnumValues(enumType).Select(v => new {v, attrib = getEnumDisplay(v)}).Select(a => new BindableEnumValue(a.v, a.attrib?.DisplayName ?? a.v.ToString(), a.attrib?.DisplayOrder ?? Convert.ToInt32(a.v))).OrderBy(x => x.Order).ThenBy(x => x.Text);

		/// <summary>
		/// Entries in values may be member names (parsed) or numbers (converted). Duplicates are
		/// kept, and results follow the same sort as the other overloads.
		/// </summary>
		public static IEnumerable<BindableEnumValue> GetEnumValues(Type enumType, IList<object> values) => getEnumValues(enumType, values).Select(v => new {v, attrib = getEnumDisplay(v)}).Select(a => new BindableEnumValue(a.v, a.attrib?.DisplayName ?? a.v.ToString(), a.attrib?.DisplayOrder ?? Convert.ToInt32(a.v))).OrderBy(x => x.Order).ThenBy(x => x.Text);

		public static string GetEnumDisplayString<T>(T value) where T : struct
		{
			var attrib = getEnumDisplay<T>(value);
			// Returns an empty string for a member without the attribute, unlike GetEnumValues,
			// which falls back to the name.
			return attrib?.DisplayName ?? string.Empty;
		}

		private static IEnumerable<Enum> getEnumValues(Type enumType)
		{
			foreach (Enum v in Enum.GetValues(enumType))
				yield return v;
		}

		private static IEnumerable<Enum> getEnumValues(Type enumType, IList<object> values)
		{
			foreach (var v in values)
				yield return (Enum)(v is string ? Enum.Parse(enumType, (string)v) : Enum.ToObject(enumType, v));
		}

		private static IEnumerable<BindableEnumValue<T>> getEnumValues<T>(Type enumType, bool includeAll = false, IList<T> usedValues = null) where T : struct
		{
			foreach (T v in Enum.GetValues(enumType))
			{
				if (usedValues != null && !usedValues.Contains(v))
					continue;

				var d = getEnumDisplay<T>(v);
				if (d != null)
					yield return new BindableEnumValue<T>(d, v);
				else if (includeAll)
					yield return new BindableEnumValue<T>(new EnumDisplayAttribute(v.ToString(), Convert.ToInt32(v)), v);
			}
		}

		private static EnumDisplayAttribute getEnumDisplay<T>(T sourceType)
		{
			// A flags combination or an undefined value has a ToString that names no field, so
			// GetField gives null and no attribute is found.
			var fi = sourceType.GetType().GetField(sourceType.ToString());
			if (null == fi)
				return null;

			var attribs = fi.GetCustomAttributes(typeof(EnumDisplayAttribute), false) as EnumDisplayAttribute[];
			// AllowMultiple is false, so there is at most one attribute and the first is taken.
			return attribs == null || attribs.Length == 0 ? null : attribs[0];
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class EnumDisplayAttribute : Attribute
	{
		private readonly string _displayName;
		private readonly int _displayOrder;

		public EnumDisplayAttribute(string displayName, int displayOrder = 0)
		{
			_displayName = displayName;
			_displayOrder = displayOrder;
		}

		public string DisplayName => _displayName;

		public int DisplayOrder => _displayOrder;
	}
}
