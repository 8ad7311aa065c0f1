using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renlerio.Salesforce.Core.Contracts
{
	/// <summary>
	/// One Salesforce record: its SObject type (<see cref="Name"/>) and its fields, keyed
	/// case-insensitively as Salesforce field names are. The record id is kept both as
	/// <see cref="Id"/> and as the "Id" field; removing the field drops it from request bodies
	/// while <see cref="Id"/> keeps it for URLs.
	/// </summary>
	[JsonConverter(typeof(SalesforceEntityJsonConverter))]
	public class SalesforceEntity : Dictionary<String, Object>
	{
		private String _id;

		public SalesforceEntity()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public SalesforceEntity(String name, String id)
			: this()
		{
			Name = name;
			Id = id;
		}

		/// <summary>The SObject type name, e.g. "Account".</summary>
		public String Name { get; set; }

		public String Id
		{
			get { return _id ?? GetString("Id", null); }
			set
			{
				_id = value;
				if (value != null) this["Id"] = value;
				else base.Remove("Id");
			}
		}

		/// <summary>A record without an id has not been created in Salesforce yet.</summary>
		public Boolean IsNew => String.IsNullOrEmpty(Id);

		/// <summary>Records read from Salesforce are read-only: saving one needs a new instance.</summary>
		public Boolean IsReadOnly { get; set; }

		public String GetString(String fieldName, String defaultValue)
		{
			Object value;
			if (!TryGetValue(fieldName, out value) || value == null) return defaultValue;
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public Double GetDouble(String fieldName, Double defaultValue)
		{
			Object value;
			if (!TryGetValue(fieldName, out value) || value == null) return defaultValue;
			Double result;
			return value is IConvertible && Double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result)
				? result
				: defaultValue;
		}

		public Boolean GetBoolean(String fieldName, Boolean defaultValue)
		{
			Object value;
			if (!TryGetValue(fieldName, out value) || value == null) return defaultValue;
			Boolean result;
			return Boolean.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out result) ? result : defaultValue;
		}

		/// <summary>Keeps only the fields the object's describe marks createable.</summary>
		public void CleanForCreate(SalesforceEntityMetadata metadata)
		{
			clean(metadata, "createable");
		}

		/// <summary>Keeps only updateable fields; the id travels in the URL, not the body.</summary>
		public void CleanForUpdate(SalesforceEntityMetadata metadata)
		{
			clean(metadata, "updateable");
		}

		private void clean(SalesforceEntityMetadata metadata, String permission)
		{
			base.Remove("Id");
			if (metadata?.fields == null) return;
			var allowed = new HashSet<String>(metadata.fields.Where(f => f.GetBoolean(permission, false)).Select(f => f.GetString("name", "")), StringComparer.OrdinalIgnoreCase);
			foreach (var key in Keys.Where(k => !allowed.Contains(k)).ToList())
			{
				base.Remove(key);
			}
		}

		public String ToDiagString()
		{
			var sb = new StringBuilder();
			if (Name != null) sb.AppendLine(Name + (Id != null ? " " + Id : ""));
			foreach (var field in this)
			{
				var nested = field.Value as SalesforceEntity;
				sb.Append("  ").Append(field.Key).Append(": ")
				  .AppendLine(nested != null ? nested.ToDiagString().Replace(Environment.NewLine, Environment.NewLine + "  ").TrimEnd() : Convert.ToString(field.Value, CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Reads a record from Salesforce JSON (the "attributes" block gives the type) and writes the
	/// fields back as a flat JSON object for create and update bodies.
	/// </summary>
	public class SalesforceEntityJsonConverter : JsonConverter
	{
		public override Boolean CanConvert(Type objectType) => typeof(SalesforceEntity).IsAssignableFrom(objectType);

		public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return null;
			return FromJObject(JObject.Load(reader));
		}

		public static SalesforceEntity FromJObject(JObject obj)
		{
			var entity = new SalesforceEntity { IsReadOnly = true };
			foreach (var prop in obj.Properties())
			{
				if (prop.Name == "attributes")
				{
					entity.Name = (String)prop.Value["type"];
					continue;
				}
				entity[prop.Name] = toValue(prop.Value);
			}
			return entity;
		}

		private static Object toValue(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return FromJObject((JObject)token);
				case JTokenType.Array:
					return token.Select(toValue).ToArray();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			foreach (var field in (SalesforceEntity)value)
			{
				writer.WritePropertyName(field.Key);
				serializer.Serialize(writer, field.Value);
			}
			writer.WriteEndObject();
		}
	}
}
