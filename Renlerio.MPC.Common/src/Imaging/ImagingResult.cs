/*
 * Holds rendering output as a tree: a result holds composition entries, and each entry holds
 * content entries with image data and bounds. The image variant writes only the first content's
 * bytes and takes its content type from that content's format. The JSON variant serializes the
 * whole tree. Disposal cascades from the result to its compositions and then to their contents.
 * The Base64 converter serializes stream data as a base64 string and reads it back into a memory
 * stream.
 */
using System.Collections.Generic;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Text;

namespace Renlerio.MPC.Common.Imaging
{
    public abstract class ImagingResult : IDisposable
    {
        public void Dispose()
        {
            foreach (var composition in Compositions)
            {
                composition.Dispose();
            }
        }

        public abstract void WriteToStream(Stream stream);

        #region JSON Properties

        /// <summary>
        /// This is the fallback type, which both subclasses override.
        /// </summary>
        [JsonIgnore]
        public virtual string ContentType => "text/plain";

        [JsonProperty("compositions")]
        public IList<ImagingCompositionResult> Compositions { get; }

        #endregion

        #region Constructors

        protected ImagingResult()
        {
            Compositions = new List<ImagingCompositionResult>();
        }

        #endregion

        #region Methods

        public ImagingCompositionResult AddComposition(Composition composition,
            IDictionary<string, string> dynamicParameters)
        {
            var compResult = new ImagingCompositionResult(composition, dynamicParameters);
            this.Compositions.Add(compResult);
            return compResult;
        }

        #endregion
    }

    [JsonObject("result")]
    public sealed class ImagingImageResult : ImagingResult
    {
        /// <summary>
        /// Only the first content of the first composition is written; with none, nothing is
        /// written. The data is rewound first, so the result can be written more than once.
        /// </summary>
        public override void WriteToStream(Stream stream)
        {
            var firstContent = getFirstContent();

            if (firstContent == null)
            {
                return;
            }

            firstContent.Data.Seek(0, SeekOrigin.Begin);
            firstContent.Data.CopyTo(stream);
        }

        private ImagingContentResult getFirstContent()
        {
            if (Compositions.Count == 0)
            {
                return null;
            }

            var firstCompContent = Compositions[0];

            if (firstCompContent.Contents.Count == 0)
            {
                return null;
            }

            return firstCompContent.Contents[0];
        }

        [JsonIgnore]
        public override string ContentType
        {
            get
            {
                // For example, a first content in Bmp format gives "image/bmp". With no content at
                // all, the value is just "image/".
                string contentType = "image/";
                var firstContent = getFirstContent();
                contentType += firstContent?.Format.ToString().ToLower();
                return contentType;
            }
        }
    }

    [JsonObject("result")]
    public sealed class ImagingJsonResult : ImagingResult
    {
        public override void WriteToStream(Stream stream)
        {
            // The writer is flushed but not disposed, because disposing it would close the target
            // stream.
            var writer = new StreamWriter(stream, Encoding.UTF8);
            writer.Write(JsonConvert.SerializeObject(this));
            writer.Flush();
        }

        [JsonIgnore]
        public override string ContentType => "application/json";
    }

    [JsonObject("composition")]
    public class ImagingCompositionResult : IDisposable
	{
		#region JSON Properties

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("contents")]
		public IList<ImagingContentResult> Contents { get; }

        [JsonProperty("variables")]
        public IDictionary<string, string> Variables { get; }
		#endregion

		public void Dispose()
		{
            foreach (var cont in this.Contents)
            {
                cont.Dispose();
            }
        }

		#region Constructors

		/// <summary>
		/// Variables stays null when no parameters are given. Otherwise it holds only the keys that
		/// name a composition resource. Evaluatable resources are evaluated, so the reported value
		/// is the one after scripting; a null result is stored as a null string.
		/// </summary>
		public ImagingCompositionResult(Composition composition, IDictionary<string, string> dynamicParameters)
        {
            this.Name = composition.Name;

            if (dynamicParameters != null)
			{
			    this.Variables = new Dictionary<string, string>();
			    foreach (var kvp in dynamicParameters)
			    {
			        if (!composition.TryGetResource(kvp.Key, out var res))
                        continue;

			        if (res is IEvaluatable e)
			            res = e.Evaluate();

			        this.Variables.Add(kvp.Key,
			            res != null ? res.ToString() : null);
			    }
            }

			Contents = new List<ImagingContentResult>();
		}

		#endregion

		#region Methods

		public ImagingContentResult AddContent(string id, string cropId, DeviceImageFormat format, Stream stream, int x, int y, int width, int height)
		{
			var content = new ImagingContentResult(id, cropId, format, stream, x, y, width, height);
			Contents.Add(content);
			return content;
		}

		public ImagingContentResult AddContent(string id, string cropId, DeviceImageFormat format)
		{
			var content = new ImagingContentResult(id, cropId, format);
			Contents.Add(content);
			return content;
		}

		#endregion
	}

	/// <summary>
	/// Writes a stream's entire contents as one base64 string and reads such a string back into a
	/// new MemoryStream. CanConvert matches only the exact Stream type, not subclasses such as
	/// MemoryStream.
	/// </summary>
	public class StreamToBase64Converter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var stream = (Stream) value;
			// The buffer is sized to the full length, so the stream is expected to be at position
			// 0. It is rewound afterwards when seekable, so later readers see it unchanged.
			var outBytes = new byte[stream.Length];

			stream.Read(outBytes, 0, outBytes.Length);

			if (stream.CanSeek)
			{
				stream.Seek(0, SeekOrigin.Begin);
			}

			writer.WriteValue(Convert.ToBase64String(outBytes));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var stringValue = reader.Value?.ToString();

			// A null JSON value deserializes to a null stream.
			if (stringValue == null)
			{
				return null;
			}

			var bytes = Convert.FromBase64String(stringValue);
			return new MemoryStream(bytes);
		}

		public override bool CanRead => true;

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Stream);
		}
	}
}
