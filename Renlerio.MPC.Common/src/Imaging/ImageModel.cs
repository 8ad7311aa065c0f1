/*
 * Models an image-rendering request as a three-level tree: a top query holds composition queries,
 * and each composition query holds render queries. The tree is converted to and from a compact
 * bracketed string syntax and JSON. FromHttpRequest fills a top query from the URL and then, for a
 * POST body, from XML, a form-style string or JSON. ImagingQueryBase.ParseQueryString splits the
 * string syntax so that values can hold commas and nested [..] groups, and each level's
 * ToQueryString writes it back. GetParam and StringToValue give typed values, returning the type's
 * default for missing input and for text that fails to parse as bool, number, area or enum.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Model;
using Renlerio.MPC.Common.Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using JsonWriter = Newtonsoft.Json.JsonWriter;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Renlerio.MPC.Common.Imaging
{
   /// <summary>
   /// Writes a CaseInsensitiveDictionary&lt;string&gt; as a JSON array of {"key","value"} objects.
   /// It reads back either that array form or a plain JSON object of string properties.
   /// </summary>
   public class CaseInsensitiveDictionaryConverter : JsonConverter
   {
      #region JsonConverter overrides

      /// <summary>
      /// For Variables holding Size=L the output is [{"key":"Size","value":"L"}]; entries follow
      /// the dictionary's enumeration order.
      /// </summary>
      public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
      {
         var variables = (CaseInsensitiveDictionary<string>)value;
         writer.WriteStartArray();

         foreach (var kvp in variables)
         {
            writer.WriteStartObject();
            writer.WritePropertyName("key");
            writer.WriteValue(kvp.Key);

            writer.WritePropertyName("value");
            writer.WriteValue(kvp.Value);
            writer.WriteEndObject();
         }

         writer.WriteEndArray();
      }

      /// <summary>
      /// Any other starting token, such as null, yields an empty dictionary rather than null.
      /// </summary>
      public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
      {
         var result = new CaseInsensitiveDictionary<string>();
         // array handling
         if (reader.TokenType == JsonToken.StartArray)
         {
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
               if (reader.TokenType == JsonToken.StartObject)
               {
                  // Property names are not checked: the first property's value becomes the key and
                  // the second property's value becomes the value. So {"value":"L","key":"Size"}
                  // is read as key L with value Size, and objects whose first value is null are
                  // skipped.
                  if (reader.Read() && reader.TokenType == JsonToken.PropertyName && reader.Read())
                  {
                     var key = reader.Value?.ToString();

                     if (key != null && reader.Read() && reader.TokenType == JsonToken.PropertyName && reader.Read())
                     {
                        // A JSON null value is stored as a null string.
                        var value = reader.Value?.ToString();
                        result.Add(key, value);
                     }
                  }
               }
            }
         }
         // dictionary
         else if (reader.TokenType == JsonToken.StartObject)
         {
            // In the object form only properties whose value is a JSON string are taken; numbers,
            // booleans and nulls are passed over.
            while (reader.Read() && reader.TokenType != JsonToken.EndObject)
            {
               if (reader.TokenType == JsonToken.PropertyName)
               {
                  var key = reader.Value?.ToString();

                  if (key != null && reader.Read() && reader.TokenType == JsonToken.String)
                  {
                     var value = reader.Value?.ToString();
                     result.Add(key, value);
                  }
               }
            }
         }

         return result;
      }

      public override bool CanRead => true;

      public override bool CanConvert(Type objectType)
      {
         return objectType == typeof(Stream);
      }

      #endregion
   }

   /// <summary>
   /// Carries one rendered image back to the caller with its ids, format, encoded bytes and X, Y,
   /// Width and Height values. It owns the Data stream and releases it on Dispose.
   /// </summary>
   [JsonObject("content")]
   public class ImagingContentResult : IDisposable
   {
      public ImagingContentResult(string id, string cropId, DeviceImageFormat format, Stream stream, int x, int y, int width, int height)
      {
         Id = id;
         CropId = cropId;
         Format = format;
         Data = stream;
         X = x;
         Y = y;
         Width = width;
         Height = height;
      }

      /// <summary>
      /// Leaves Data null and X, Y, Width and Height at zero. Data has a private setter, so an
      /// instance built here never gains a stream.
      /// </summary>
      public ImagingContentResult(string id, string cropId, DeviceImageFormat format)
      {
         Id = id;
         CropId = cropId;
         Format = format;
      }

      /// <summary>
      /// Nulling Data after disposing makes repeated Dispose calls harmless and leaves no closed
      /// stream in the property.
      /// </summary>
      public void Dispose()
      {
         Data?.Dispose();
         Data = null;
      }

      [JsonProperty("id")]
      public string Id { get; }

      [JsonProperty("cropId")]
      public string CropId { get; }

      [JsonProperty("data")]
      [JsonConverter(typeof(StreamToBase64Converter))]
      public Stream Data { get; private set; }

      [JsonProperty("format")]
      [JsonConverter(typeof(StringEnumConverter))]
      public DeviceImageFormat Format { get; }

      [JsonProperty("x")]
      public int X { get; set; }

      [JsonProperty("y")]
      public int Y { get; set; }

      [JsonProperty("width")]
      public int Width { get; set; }

      [JsonProperty("height")]
      public int Height { get; set; }
   }

   /// <summary>
   /// Root of a query: response format, device override, cache and publish-set flags, plus the list
   /// of composition queries. In the string form the compositions travel as the value of q, e.g.
   /// q=[n=Card],[n=Back].
   /// </summary>
   [JsonObject("query")]
   public sealed class ImagingQuery : ImagingQueryBase
   {
      public ImagingQuery()
         : this(init: true)
      {
      }

      /// <summary>
      /// With init false CompositionQueries stays null until a source fills it. A request with no
      /// query keys and no usable body therefore returns a query whose CompositionQueries is null,
      /// which IsValid rejects.
      /// </summary>
      private ImagingQuery(bool init)
      {
         if (init)
            initialize();
      }

      /// <summary>
      /// Sources are applied in order: the URL query string first, then the body by content type
      /// for a POST with a non-empty body. XML sets the Composition of the first composition query,
      /// and a form-style string re-runs initialize, replacing everything the URL set. JSON builds
      /// and returns a separate query. A failure while reading a body is logged and the query built
      /// so far is returned.
      /// </summary>
      public static ImagingQuery FromHttpRequest(HttpRequest request)
      {
         var imgQuery = new ImagingQuery(init: false);

         // initialize runs only when the URL has keys.
         if (request.QueryString.HasKeys())
         {
            imgQuery.initialize(request.QueryString);
         }
         // Other content types leave the URL-derived query unchanged.
         if (request.RequestType.AreEqual("POST") && request.ContentLength > 0)
         {
            if (request.ContentType.AreEqual("text/xml"))
            {
               using (var reqStream = request.InputStream)
               using (var bodyStream = new MemoryStream())
               {
                  reqStream.CopyTo(bodyStream);
                  // Rewinds the copy so deserialization starts at the first byte.
                  bodyStream.Position = 0;

                  try
                  {
                     // Makes sure at least one composition with one render query exists so First()
                     // has a target. If the URL already supplied compositions, the XML goes to the
                     // first of them.
                     imgQuery.InitializeDefault();
                     var query = imgQuery.CompositionQueries.First();
                     query.Composition = Composition.Deserialize(bodyStream);
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "Error deserializing Image Composition XML document.");
                  }
               }
            }
            else if (request.ContentType.AreEqual("text/plain"))
            {
               using (var reqStream = request.InputStream)
               using (var bodyStream = new MemoryStream())
               {
                  reqStream.CopyTo(bodyStream);
                  bodyStream.Position = 0;

                  try
                  {
                     byte[] buffer = new byte[bodyStream.Length];
                     bodyStream.Read(buffer, 0, (int)bodyStream.Length);
                     string stringData = Encoding.UTF8.GetString(buffer);
                     // The body uses normal URL syntax, so HttpUtility splits on & and decodes
                     // percent escapes before the bracket parsing runs on q.
                     var query = HttpUtility.ParseQueryString(stringData);
                     imgQuery.initialize(query);
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "Error deserializing Image Composition Query String from body");
                  }
               }
            }
            else if (request.ContentType.AreEqual("application/json"))
            {
               using (var reqStream = request.InputStream)
               using (var bodyStream = new MemoryStream())
               {
                  reqStream.CopyTo(bodyStream);
                  bodyStream.Position = 0;

                  try
                  {
                     byte[] buffer = new byte[bodyStream.Length];
                     bodyStream.Read(buffer, 0, (int)bodyStream.Length);
                     string stringData = Encoding.UTF8.GetString(buffer);
                     // Json.NET builds this through the public constructor, so CompositionQueries
                     // starts as an empty list that the JSON array fills.
                     var query = JsonConvert.DeserializeObject<ImagingQuery>(stringData);
                     if (query.CompositionQueries?.Count > 0)
                     {
                        foreach (var composition in query.CompositionQueries)
                        {
                           // Compositions sent as base64 in compositionData are parsed into
                           // Composition here. The stream is disposed after parsing and the
                           // property cleared, so no closed stream is kept or written out again.
                           if (composition.CompositionData != null && composition.CompositionData.CanRead)
                           {
                              using (composition.CompositionData)
                                 composition.Composition = Composition.Deserialize(composition.CompositionData);

                              composition.CompositionData = null;
                           }
                        }
                     }

                     // Returning here drops the URL-derived Format, DeviceOverride, ClearCache and
                     // PublishSetId; only the JSON body counts.
                     return query;
                  }
                  catch (Exception ex)
                  {
                     Log.WriteException(ex, "Error deserializing Image Composition Query from JSON");
                  }
               }
            }
         }

         return imgQuery;

      }

      /// <summary>
      /// Uses HttpUtility for the outer string, so &amp; separators and URL-decoding apply. A null
      /// or empty string gives an empty composition list and no other values.
      /// </summary>
      public ImagingQuery(string queryString)
      {
         NameValueCollection queryKeyValues = null;

         if (!string.IsNullOrEmpty(queryString))
         {
            queryKeyValues = HttpUtility.ParseQueryString(queryString);
         }

         initialize(queryKeyValues);
      }

      /// <summary>
      /// A missing or empty list fails. Otherwise every composition without a parsed Composition
      /// must carry a non-blank CompositionName, and the first one lacking it fails. Compositions
      /// that already hold a Composition need no name.
      /// </summary>
      public bool IsValid(out string validationMessage)
      {
         validationMessage = null;

         if (CompositionQueries == null || CompositionQueries.Count == 0)
            validationMessage = "Composition not specified.";

         if (CompositionQueries != null && CompositionQueries.Any(x => x.Composition == null))
         {
            var compositionsToLoad = CompositionQueries.Where(x => x.Composition == null);
            foreach (var c in compositionsToLoad)
            {
               if (String.IsNullOrWhiteSpace(c.CompositionName))
               {
                  validationMessage = "'CompositionName' parameter is required.";
                  break;
               }
            }
         }

         return validationMessage == null;
      }

      /// <summary>
      /// Never replaces existing entries; once a composition and a render query exist, calling it
      /// again changes nothing.
      /// </summary>
      public void InitializeDefault()
      {
         if (CompositionQueries == null)
         {
            CompositionQueries = new List<ImagingCompositionQuery>();
         }

         var comp = CompositionQueries.FirstOrDefault();
         if (comp == null)
         {
            comp = new ImagingCompositionQuery();
            CompositionQueries.Add(comp);
         }

         var render = comp.RenderQueries.FirstOrDefault();
         if (render == null)
         {
            render = new ImagingRenderQuery();
            comp.RenderQueries.Add(render);
         }
      }

      /// <summary>
      /// Always replaces CompositionQueries with a new list first, so a second call discards
      /// earlier compositions. Top-level keys are f (Format), d (DeviceOverride), clearCache and
      /// psid, plus q; missing or unparseable values become null.
      /// </summary>
      private void initialize(NameValueCollection keyValues = null)
      {
         CompositionQueries = new List<ImagingCompositionQuery>();

         if (keyValues != null)
         {
            Format = GetParam<ImageResponseFormat?>("f", keyValues);
            DeviceOverride = GetParam<ImageRenderingDevice?>("d", keyValues);
            ClearCache = GetParam<bool?>("clearCache", keyValues);
            PublishSetId = GetParam<int?>("psid", keyValues);

            ImagingCompositionQuery imgCompQuery;
            {
               string queryString = GetParam<string>("q", keyValues);

               if (!string.IsNullOrEmpty(queryString))
               {
                  // q holds one bracketed group per composition. Only groups at depth 0 become
                  // compositions; nested rq groups stay inside that text for
                  // ImagingCompositionQuery to parse.
                  var groups = queryString.SplitGroups('[', ']', StringExt.StringSplitGroupOptions.ExcludeNestedItems);
                  foreach (var group in groups)
                  {
                     if (group.Depth != 0)
                        continue;

                     var compositionKeyValues = ParseQueryString(group.Text);
                     imgCompQuery = new ImagingCompositionQuery(compositionKeyValues);
                     CompositionQueries.Add(imgCompQuery);
                  }
               }
            }
         }
      }

      [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
      public ImageResponseFormat? Format { get; set; }

      [JsonProperty("deviceOverride", NullValueHandling = NullValueHandling.Ignore)]
      public ImageRenderingDevice? DeviceOverride { get; set; }

      [JsonProperty("clearCache", NullValueHandling = NullValueHandling.Ignore)]
      public bool? ClearCache { get; set; }

      [JsonProperty("publishSetId", NullValueHandling = NullValueHandling.Ignore)]
      public int? PublishSetId { get; set; }

      [JsonProperty("configurationXml", NullValueHandling = NullValueHandling.Ignore)]
      public string ConfigurationXml { get; set; }

      [JsonProperty("compositionQueries", NullValueHandling = NullValueHandling.Ignore)]
      public IList<ImagingCompositionQuery> CompositionQueries { get; private set; }

      /// <summary>
      /// Json.NET calls ShouldSerialize methods by name convention; this one leaves
      /// compositionQueries out when the list is null or empty.
      /// </summary>
      public bool ShouldSerializeCompositionQueries()
      {
         return CompositionQueries?.Count > 0;
      }

      #region Overrides

      public override string ToString()
      {
         return ToQueryString();
      }

      /// <summary>
      /// Writes only f, d and q, joined with &amp;; ClearCache, PublishSetId and ConfigurationXml
      /// are not part of the string. Values are not URL-encoded. With one composition named Card
      /// and nothing else set, the result is q=[n=Card].
      /// </summary>
      public string ToQueryString()
      {
         var queryBuilder = new StringBuilder();

         AppendQueryKeyValue(queryBuilder, "f", Format);
         AppendQueryKeyValue(queryBuilder, "d", DeviceOverride);

         if (CompositionQueries?.Count > 0)
            AppendQueryKeyValue(queryBuilder, "q", string.Join(",", CompositionQueries));

         return queryBuilder.ToString();
      }

      /// <summary>
      /// Appends the query string to Imaging.ashx under the handlers folder, as resolved by
      /// WebPath.
      /// </summary>
      public string ToUrl()
      {
         return WebPath.GetPath(WebPathEntry.ConfigHandlersFolder, "Imaging.ashx?" + this.ToQueryString(), WebPathType.Virtual);
      }

      #endregion
   }

   [JsonObject("compositionQuery")]
   public sealed class ImagingCompositionQuery : ImagingQueryBase
   {
      public ImagingCompositionQuery()
      {
         initialize();
      }

      public ImagingCompositionQuery(NameValueCollection keyValues)
      {
         initialize(keyValues);
      }

      public ImagingCompositionQuery(string queryString)
      {
         NameValueCollection queryKeyValues = null;

         if (!string.IsNullOrEmpty(queryString))
         {
            queryKeyValues = ParseQueryString(queryString);
         }

         initialize(queryKeyValues);
      }

      /// <summary>
      /// RenderQueries and Variables are always created, even with no input, because the
      /// ShouldSerialize methods and ToQueryString use Count without null checks. Keys are n, cid,
      /// oid, sid (an int), uid and rq.
      /// </summary>
      private void initialize(NameValueCollection keyValues = null)
      {
         RenderQueries = new List<ImagingRenderQuery>();
         Variables = new CaseInsensitiveDictionary<string>();

         if (keyValues != null)
         {
            CompositionName = GetParam<string>("n", keyValues);
            CategoryId = GetParam<string>("cid", keyValues);
            OptionId = GetParam<string>("oid", keyValues);
            SelectionId = GetParam<int?>("sid", keyValues);
            UniqueId = GetParam<string>("uid", keyValues);

            string renderQueryGroup = GetParam<string>("rq", keyValues);

            if (!string.IsNullOrEmpty(renderQueryGroup))
            {
               // rq holds one bracketed group per render query, e.g. rq=[ca=0,0,100,50],[ce=Logo].
               // Each depth-0 group becomes an ImagingRenderQuery.
               var groups = renderQueryGroup.SplitGroups('[', ']', StringExt.StringSplitGroupOptions.ExcludeNestedItems);
               foreach (var group in groups)
               {
                  if (group.Depth != 0)
                     continue;

                  var renderKeyValues = ParseQueryString(group.Text);

                  var renderQuery = new ImagingRenderQuery(renderKeyValues);
                  RenderQueries.Add(renderQuery);
               }
            }

            // Variables come from the same key set, so @ names sit beside n, sid and rq in one
            // group.
            SetVariables(keyValues);
         }
      }

      [JsonProperty("compositionName", NullValueHandling = NullValueHandling.Ignore)]
      public string CompositionName { get; set; }

      /// <summary>
      /// Carries a composition document as base64 in JSON; FromHttpRequest turns it into
      /// Composition and clears it. It is omitted from the output while null.
      /// </summary>
      [JsonProperty("compositionData", DefaultValueHandling = DefaultValueHandling.Ignore)]
      [JsonConverter(typeof(StreamToBase64Converter))]
      public Stream CompositionData { get; set; }

      /// <summary>
      /// Never serialized; across JSON a composition can only travel as CompositionData.
      /// </summary>
      [JsonIgnore]
      public Composition Composition { get; set; }

      [JsonProperty("renderQueries", NullValueHandling = NullValueHandling.Ignore)]
      public IList<ImagingRenderQuery> RenderQueries { get; private set; }

      /// <summary>
      /// Omits renderQueries when the list is empty.
      /// </summary>
      public bool ShouldSerializeRenderQueries()
      {
         return RenderQueries.Count > 0;
      }

      [JsonProperty("variables", NullValueHandling = NullValueHandling.Ignore)]
      [JsonConverter(typeof(CaseInsensitiveDictionaryConverter))]
      public CaseInsensitiveDictionary<string> Variables { get; private set; }

      public bool ShouldSerializeVariables()
      {
         return Variables.Count > 0;
      }

      [JsonProperty("categoryId", NullValueHandling = NullValueHandling.Ignore)]
      public string CategoryId { get; set; }

      [JsonProperty("optionId", NullValueHandling = NullValueHandling.Ignore)]
      public string OptionId { get; set; }

      [JsonProperty("selectionId", NullValueHandling = NullValueHandling.Ignore)]
      public int? SelectionId { get; set; }

      [JsonProperty("uniqueId", NullValueHandling = NullValueHandling.Ignore)]
      public string UniqueId { get; set; }

      public void SetVariables(NameValueCollection keyValues)
      {
         Variables.Clear();

         foreach (string name in keyValues.Keys)
         {
            if (name.StartsWith("@") && name.Length > 1)
            {
               Variables.Add(name.Substring(1, name.Length - 1), keyValues[name]);
            }
         }
      }

      public void SetVariablesString(string variablesString)
      {
         Variables.Clear();

         if (!string.IsNullOrEmpty(variablesString))
         {
            var compositionKeyValues = ParseQueryString(variablesString);
            SetVariables(compositionKeyValues);
         }
      }

      public string GetVariablesString()
      {
         var queryBuilder = new StringBuilder();
         if (Variables.Count > 0)
         {
            foreach (var kvp in Variables)
            {
               AppendQueryKeyValue(queryBuilder, "@" + kvp.Key, kvp.Value, ',');
            }
         }

         return queryBuilder.ToString();
      }

      #region Overrides

      public override string ToString()
      {
         return ToQueryString();
      }

      public string ToQueryString()
      {
         var queryBuilder = new StringBuilder();

         queryBuilder.Append("[");

         AppendQueryKeyValue(queryBuilder, "n", CompositionName, ',');
         AppendQueryKeyValue(queryBuilder, "uid", UniqueId, ',');
         AppendQueryKeyValue(queryBuilder, "cid", CategoryId, ',');
         AppendQueryKeyValue(queryBuilder, "oid", OptionId, ',');
         AppendQueryKeyValue(queryBuilder, "sid", SelectionId, ',');

         if (RenderQueries.Count > 0)
            AppendQueryKeyValue(queryBuilder, "rq", string.Join(",", RenderQueries), ',');

         if (Variables.Count > 0)
         {
            var varStr = GetVariablesString();
            // varStr is empty when every variable value is empty; the check avoids a stray
            // trailing comma.
            if (varStr.Length > 0)
            {
               queryBuilder.Append(",");
               queryBuilder.Append(varStr);
            }
         }

         queryBuilder.Append("]");

         return queryBuilder.ToString();
      }

      #endregion
   }

   /// <summary>
   /// How to output one image from a composition: image format, crop by area or by element name,
   /// smart-crop switch and threshold, and an id. String keys are f, ca, ce, sc, sct and uid.
   /// </summary>
   [JsonObject("renderQuery")]
   public sealed class ImagingRenderQuery : ImagingQueryBase
   {
      public ImagingRenderQuery()
      {
         initialize();
      }

      public ImagingRenderQuery(NameValueCollection keyValues)
      {
         initialize(keyValues);
      }

      public ImagingRenderQuery(string queryString)
      {
         NameValueCollection queryKeyValues = null;

         if (!string.IsNullOrEmpty(queryString))
         {
            queryKeyValues = ParseQueryString(queryString);
         }

         initialize(queryKeyValues);
      }

      /// <summary>
      /// Without input, nullable properties stay null, SmartCrop false and SmartCropThreshold 0. ca
      /// must be four comma-separated numbers such as 10,20,300,200 or it stays null; sc accepts
      /// true, false, 1 or 0.
      /// </summary>
      private void initialize(NameValueCollection keyValues = null)
      {
         if (keyValues != null)
         {
            ImageFormat = GetParam<DeviceImageFormat?>("f", keyValues);
            CropToArea = GetParam<Area?>("ca", keyValues);
            CropToElementName = GetParam<string>("ce", keyValues);
            SmartCrop = GetParam<bool>("sc", keyValues);
            SmartCropThreshold = GetParam<double>("sct", keyValues);
            UniqueId = GetParam<string>("uid", keyValues);
         }
      }

      [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
      public DeviceImageFormat? ImageFormat { get; set; }

      [JsonConverter(typeof(AreaJsonSerializer))]
      [JsonProperty("cropToArea", NullValueHandling = NullValueHandling.Ignore)]
      public Area? CropToArea { get; set; }

      [JsonProperty("cropToElementName", NullValueHandling = NullValueHandling.Ignore)]
      public string CropToElementName { get; set; }

      [JsonProperty("smartCrop", NullValueHandling = NullValueHandling.Ignore)]
      public bool SmartCrop { get; set; }

      [JsonProperty("smartCropThreshold", NullValueHandling = NullValueHandling.Ignore)]
      public double SmartCropThreshold { get; set; }

      [JsonProperty("uniqueId", NullValueHandling = NullValueHandling.Ignore)]
      public string UniqueId { get; set; }

      #region Overrides

      public override string ToString()
      {
         return ToQueryString();
      }

      public string ToQueryString()
      {
         var queryBuilder = new StringBuilder();

         queryBuilder.Append("[");
         AppendQueryKeyValue(queryBuilder, "f", ImageFormat, ',');

         if (CropToArea.HasValue)
            AppendQueryKeyValue(queryBuilder, "ca", CropToArea.Value.ToAreaString(), ',');

         AppendQueryKeyValue(queryBuilder, "ce", CropToElementName, ',');

         // sc and sct are written only when smart cropping is on, so a threshold set while
         // SmartCrop is false is absent from the string. bool.ToString writes True, which
         // bool.TryParse reads back.
         if (SmartCrop)
         {
            AppendQueryKeyValue(queryBuilder, "sc", SmartCrop, ',');
            AppendQueryKeyValue(queryBuilder, "sct", SmartCropThreshold, ',');
         }
         AppendQueryKeyValue(queryBuilder, "uid", UniqueId, ',');
         queryBuilder.Append("]");

         return queryBuilder.ToString();
      }

      #endregion
   }

   /// <summary>
   /// Writes a crop Area as the single string from ToAreaString. Because CanRead is false, Json.NET
   /// reads cropToArea with its default handling and never calls ReadJson.
   /// </summary>
   public class AreaJsonSerializer : JsonConverter
   {
      public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
      {
         Area? area = value as Area?;
         // A null area never reaches this converter because cropToArea ignores nulls, so
         // area.Value has a value.
         writer.WriteValue(area.Value.ToAreaString());
      }

      public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
      {
         throw new NotSupportedException();
      }

      public override bool CanRead => false;

      public override bool CanConvert(Type objectType)
      {
         return objectType == typeof(Area?);
      }
   }

   /// <summary>
   /// Shared helpers for the three query levels: building key=value strings, reading typed
   /// parameters and splitting the bracket-aware comma syntax.
   /// </summary>
   public abstract class ImagingQueryBase
   {
      /// <summary>
      /// Skips null values and values whose text is empty. The separator precedes every pair except
      /// the first, where first means the builder is empty or holds only the opening [. So
      /// top-level strings use &amp; and bracketed ones use commas.
      /// </summary>
      protected void AppendQueryKeyValue(StringBuilder queryBuilder, string key, object value, char separator = '&')
      {
         if (value != null)
         {
            string stringContent = value.ToString();

            if (string.IsNullOrEmpty(stringContent))
               return;

            if (queryBuilder.Length > 0 && !(queryBuilder.Length == 1 && queryBuilder[0] == '['))
               queryBuilder.Append(separator);

            queryBuilder.Append(key);
            queryBuilder.Append("=");
            queryBuilder.Append(stringContent);
         }
      }

      /// <summary>
      /// A missing or empty key yields default(T): null for nullable types and strings, false for
      /// bool, 0 for double.
      /// </summary>
      protected T GetParam<T>(string key, NameValueCollection keyValues)
      {
         string result = keyValues[key];

         if (string.IsNullOrEmpty(result) == false)
            return StringToValue<T>(result);
         return default(T);
      }

      /// <summary>
      /// Nullable&lt;X&gt; is unwrapped to X before matching, so int? and int parse alike. Checks
      /// run in the order string, bool, int, double, Area, Color, enum; a type matching none
      /// returns default(T).
      /// </summary>
      protected T StringToValue<T>(string rawValue)
      {
         T result = default(T);

         var type = typeof(T);

         if (type.GenericTypeArguments.Length > 0)
         {
            var genArgType = type.GenericTypeArguments[0];

            if (type.IsAssignableFrom(typeof(Nullable<>).MakeGenericType(genArgType)))
               type = genArgType;
         }

         #region Type Conversion

         if (typeof(string).IsAssignableFrom(type))
            result = (T)(object)rawValue;
         else if (typeof(bool).IsAssignableFrom(type))
         {
            bool value;
            // bool.TryParse accepts true or false in any case; 1 and 0 are also taken, and
            // anything else leaves the default.
            if (bool.TryParse(rawValue, out value))
               result = (T)(object)value;
            else if (string.Equals(rawValue, "1"))
               result = (T)(object)(true);
            else if (string.Equals(rawValue, "0"))
               result = (T)(object)(false);
         }
         else if (typeof(int).IsAssignableFrom(type))
         {
            int value;
            if (int.TryParse(rawValue, out value))
               result = (T)(object)(value);
         }
         else if (typeof(double).IsAssignableFrom(type))
         {
            double value;
            if (double.TryParse(rawValue, out value))
               result = (T)(object)(value);
         }
         else if (typeof(Area).IsAssignableFrom(type))
         {
            // All four parts must parse: the loop stops at the first failure, and valuesAreDouble
            // is set only when the fourth part parses. So 10,20,300,200 gives Area(10, 20, 300,
            // 200), while 10,20,x,200 or 10,20,300 gives default(T).
            var valuesAreDouble = false;

            var values = rawValue.Split(',');
            var valueArray = new double[4];
            if (values.Length == 4)
            {
               for (int i = 0; i < values.Length; ++i)
               {
                  double value;
                  if (double.TryParse(values[i], out value))
                  {
                     if (i == values.Length - 1)
                        valuesAreDouble = true;
                  }
                  else
                     break;

                  valueArray[i] = value;
               }
            }

            if (valuesAreDouble)
               result = (T)(object)(new Area(valueArray[0], valueArray[1], valueArray[2], valueArray[3]));
         }
         else if (typeof(Color).IsAssignableFrom(type))
         {
            Color value;

            // Color.Parse runs outside any try block, so an exception it raises reaches the caller
            // of GetParam.
            value = Color.Parse(rawValue);

            result = (T)(object)value;
         }
         else if (typeof(Enum).IsAssignableFrom(type))
         {
            try
            {
               // Names match case-insensitively, and Enum.Parse also takes numeric text. An
               // unknown name is caught and gives default(T), which is null for the nullable enum
               // properties.
               var enumValue = (Enum)Enum.Parse(type, rawValue, true);
               result = (T)(object)(enumValue);
            }
            catch
            {
               result = default(T);
            }
         }

         #endregion

         return result;
      }

      /// <summary>
      /// Turns the comma syntax into a NameValueCollection. splitQueryString first cuts at each =
      /// outside brackets, so each middle piece holds a value followed by the next key. Text after
      /// the last comma becomes that key unless it parses as a number. So n=Card,sid=5,ca=0,0,10,10
      /// gives n=Card, sid=5 and ca=0,0,10,10. Values are not URL-decoded.
      /// </summary>
      protected NameValueCollection ParseQueryString(string queryString)
      {
         NameValueCollection result = new NameValueCollection();

         if (string.IsNullOrWhiteSpace(queryString))
            return result;

         var pieces = splitQueryString(queryString);
         // A string with no = outside brackets, or only a key followed by =, yields one piece and
         // an empty result.
         if (pieces.Length > 1)
         {
            string key = pieces[0];
            for (int i = 1; i < pieces.Length; ++i)
            {
               string trail = null;

               // A value ending in ] is kept whole, so a trailing group list such as
               // rq=[f=A],[ce=B] is not cut at its last comma.
               string value = pieces[i];

               // we don't want to skip cropToElementName value which can contain comma
               if (!value.EndsWith("]"))
               {
                  var indOfComma = value.LastIndexOf(',');
                  if (indOfComma > -1)
                  {
                     var cropStrIndexStr = value.Substring(indOfComma + 1, value.Length - (indOfComma + 1));
                     double cropStrIndex;
                     // A numeric tail stays in the value: 0,0,10,10 keeps its last 10 instead of
                     // treating it as a key.
                     if (!double.TryParse(cropStrIndexStr, out cropStrIndex))
                     {
                        trail = value.Substring(indOfComma + 1, value.Length - (indOfComma + 1));
                        value = value.Substring(0, indOfComma);
                     }
                  }
               }
               // NameValueCollection.Add keeps duplicates, so a repeated key comes back from the
               // indexer as its values joined by commas.
               result.Add(key, value);

               if (trail != null)
               {
                  key = trail;
                  // When the last piece ends in a non-numeric ,word, that word is added as a key
                  // with an empty value. For example, a final ce=Front,Back gives ce=Front and
                  // Back with an empty value.
                  if (i == pieces.Length - 1)
                     result.Add(key, string.Empty);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Splits at every = outside brackets and drops the = itself: n=Card,rq=[f=X],uid=7 gives n,
      /// Card,rq, [f=X],uid and 7. A trailing = adds no empty final piece.
      /// </summary>
      static internal string[] splitQueryString(string splitString)
      {
         List<string> splitValues = new List<string>();

         int lbStack = 0;
         int rbStack = 0;
         var sb = new StringBuilder();
         foreach (var dt in splitString)
         {
            if (dt == '[')
               lbStack++;
            else if (dt == ']')
               rbStack++;

            // Balance is judged by counts since the last split, not by nesting order, so an
            // unclosed [ keeps every later = inside the current piece.
            if (dt == '=' && lbStack == rbStack)
            {
               splitValues.Add(sb.ToString());
               sb.Clear();
               lbStack = 0;
               rbStack = 0;
            }
            else
               sb.Append(dt);
         }

         if (sb.Length > 0)
            splitValues.Add(sb.ToString());

         return splitValues.ToArray();
      }
   }
}
