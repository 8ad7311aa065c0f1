using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Renlerio.MPC.Common.WebUpload
{
	/// <summary>
	/// It is both an in-memory encoding of what is in the POST from the browser on the result screen AND the JSON object that is sent to the browser on the screen
	/// 
	/// Post Data:
	/// properties[].id - (string) property id
	/// properties[].skip - (bool) flag to skip the property, even if in the sheet
	/// options[].id - [optional] (string) if present, is row specific option id that only applies while uploading the header row
	/// </summary>
	[DataContract]
	public class ResponseObject
	{
		/// <summary>
		/// Starts with empty lists so that serialization and callers never see null collections.
		/// </summary>
		public ResponseObject()
		{
			Properties = new List<PropertyResponseObject>();
			Options = new List<OptionResponseObject>();
			Messages = new List<MessageResponseObject>();
		}

		/// <summary>
		/// These member names are the JSON keys the browser reads and posts back, so renaming them
		/// breaks the client.
		/// </summary>
		[DataMember(Name = "properties")] public IList<PropertyResponseObject> Properties { get; set; }
		[DataMember(Name = "options")] public IList<OptionResponseObject> Options { get; set; }
		[DataMember(Name = "messages")] public IList<MessageResponseObject> Messages { get; set; }
		[DataMember(Name = "errorCount")] public int ErrorCount { get; set; }
		[DataMember(Name = "canImport")] public bool CanImport { get; set; }
	}

	/// <summary>
	/// {"id":"$Property_Category","name":"Category","dataType":"T","skip":false}
	/// </summary>
	[DataContract]
	[DebuggerDisplay("{Id}: {Name}")]
	public class PropertyResponseObject
	{
		public UploaderPropDataType DataTypeEnum { get; private set; }

		public PropertyResponseObject(string id, string name, UploaderPropDataType dataType, bool skip)
		{
			Id = id;
			Name = name;
			DataTypeEnum = dataType;
			Skip = skip;
		}

		[DataMember(Name = "id")] public string Id { get; set; }
		[DataMember(Name = "name")] public string Name { get; set; }
		[DataMember(Name = "dataType")]
		public string DataType
		{
			// The enum is sent as its single-character code; the setter keeps only the first
			// character, so an empty string throws.
			get { return char.ToString((char)DataTypeEnum); }
			set { DataTypeEnum = (UploaderPropDataType)value[0]; }
		}
		[DataMember(Name = "skip")] public bool Skip { get; set; }
	}

	/// <summary>
	/// {"sev":"e","msg":"Missing Option ID in the first column","src":null,"r":-1,"c":-1}
	/// </summary>
	[DataContract]
	[DebuggerDisplay("{Msg}")]
	public class MessageResponseObject
	{
		public UploaderMessageSeverity SeverityEnum { get; private set; }
		public UploaderMessageType TypeEnum { get; private set; }

		/// <summary>
		/// A row or column of -1 means the message is not tied to that position.
		/// </summary>
		public MessageResponseObject(UploaderMessageSeverity severity, UploaderMessageType type, string msg, string src = null, int r = -1, int c = -1)
		{
			SeverityEnum = severity;
			TypeEnum = type;
			Msg = msg;
			Src = src;
			R = r;
			C = c;
		}

		[DataMember(Name = "sev")]
		public string Severity
		{
			// Severity and type go over the wire as one character each, as in "e" for the error in
			// the example above.
			get { return char.ToString((char)SeverityEnum); }
			set { SeverityEnum = (UploaderMessageSeverity)value[0]; }
		}

		[DataMember(Name = "type")]
		public string Type
		{
			get { return char.ToString((char)TypeEnum); }
			set { TypeEnum = (UploaderMessageType)value[0]; }
		}

		[DataMember(Name = "msg")] public string Msg { get; set; }
		[DataMember(Name = "src")] public string Src { get; set; }
		[DataMember(Name = "r")] public int R { get; set; }
		[DataMember(Name = "c")] public int C { get; set; }
	}

	/// <summary>
	/// {"id":"OPT-1","vals":["12",null,"Red"]}
	/// One uploaded option; its property values follow the order of Properties, null where the
	/// sheet left a value out.
	/// </summary>
	[DataContract]
	[DebuggerDisplay("{Id}")]
	public class OptionResponseObject
	{
		public OptionResponseObject(string id, IList<string> propValues = null)
		{
			Id = id;
			PropValues = propValues;
		}

		[DataMember(Name = "id")] public string Id { get; set; }
		[DataMember(Name = "vals")] public IList<string> PropValues { get; set; }
	}

	/// <summary>
	/// Holds the category, properties and options kept between upload requests.
	/// </summary>
	public sealed class WebUploaderCacheState
	{
		public UserCategory Category { get; set; }
		public IList<PropertyResponseObject> Properties { get; set; }
		public IList<OptionResponseObject> Options { get; set; }
	}
}
