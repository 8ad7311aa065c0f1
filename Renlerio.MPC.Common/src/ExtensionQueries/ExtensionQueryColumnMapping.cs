/*
 * Describes one output column of an extension query: a required Id, a display name, flags for
 * automatic mapping and picker use, the picker's data type and a default-value formula. Both
 * constructors reject a null or empty Id. The string constructor parses the default formula text
 * first, treating null as an empty string.
 */
using System;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.ExtensionQueries {
	public class ExtensionQueryColumnMapping {
		/// <summary>
		/// -1 marks the ordinal as not yet parsed; Ordinal stores the parsed Id here on first
		/// access.
		/// </summary>
		private int _columnOrdinal = -1;

		public ExtensionQueryColumnMapping(string id, string name, bool isAutoMap, string defaultForTokenString, bool isPicker, PropertyDataType pickerDataType) {
			if (string.IsNullOrEmpty(id)) {
				throw new ArgumentException("Invalid parameter for ExtensionQueryColumnMapping; NULL and EMPTY are invalid.");
			}

			Id = id;
			Name = name;
			IsAutoMap = isAutoMap;
			DefaultFor = FormulaTokenBase.Parse(defaultForTokenString ?? string.Empty);
			IsPicker = isPicker;
			PickerDataType = pickerDataType;
		}

		public ExtensionQueryColumnMapping(string id, string name, bool isAutoMap, FormulaTokenBase defaultFor, bool isPicker, PropertyDataType pickerDataType) {
			if (string.IsNullOrEmpty(id)) {
				throw new ArgumentException("Invalid parameter for ExtensionQueryColumnMapping; NULL and EMPTY are invalid.");
			}

			Id = id;
			Name = name;
			IsAutoMap = isAutoMap;
			DefaultFor = defaultFor;
			IsPicker = isPicker;
			PickerDataType = pickerDataType;
		}

		public string Id { get; private set; }

		/// <summary>
		/// converts the <see cref="Id"/> to an int, if the value of the column has been accessed already, subsequent accesses will return an
		/// automatic internal cache value instead of redundant parsing operations.
		/// </summary>
		public int Ordinal {
			// int.Parse throws when Id is not a whole number. An Id of "3" yields 3, and later
			// reads return the cached 3.
			get { return _columnOrdinal > -1 ? _columnOrdinal : _columnOrdinal = int.Parse(Id); }
		}

		public string Name { get; private set; }

		public bool IsAutoMap { get; private set; }

		public FormulaTokenBase DefaultFor { get; }

		public bool IsPicker { get; }

		public PropertyDataType PickerDataType { get; }

		/// <summary>
		/// True only for the three property ids listed, each compared with AreEqual.
		/// </summary>
		public static bool IsValidSpecialMapping(string propId) {
			return propId.AreEqual("Description") || propId.AreEqual("LongDescription") || propId.AreEqual("SubCatID");
		}
	}
}
