/*
 * Accepts a spreadsheet posted for one category and returns the parsed result to the browser as a
 * JSON script block. On POST, handleUpload reads the category id from the query string, loads the
 * category's upload definition XML from the database and checks it with a validator. The
 * validator's events answer its questions, collect property mappings and add messages. If the
 * definition is valid, the file bytes are read and passed to a SpreadsheetImporter, and each
 * imported row becomes an option with import and display values. The import values, properties and
 * category go into the user-state uploader cache, and the response is written as JSON. The fields
 * hold state for a single request and are set by handleUpload before any helper uses them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.UI;

using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.Common.WebUpload;

using Renlerio.MPC.WebComponents.Configurator.Controls;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{

	/// <summary>Server-side web page handling spreadsheet uploads for a category.</summary>
	public partial class WebUploader : ConfigPageBase
	{
		#region Fields

		/// <summary>
		/// These fields are filled at the start of handleUpload. The validator handlers, the
		/// add*Message helpers and the database read all depend on them.
		/// </summary>
		private CompatEngine _engine;
		private string _catId;
		private DatabaseHelper _db;
		private UserCategory _category;

		/// <summary>
		/// Holds messages created before their column position was known (C = -1). Each is paired
		/// with its source column so handleUpload can set the position after import.
		/// </summary>
		private List< Pair< ColumnDefinitionInfo, MessageResponseObject >> _messagesToUpdate;
		/// <summary>
		/// Filled by the validator's Emit_PropertyMappingDef handler and then handed to the
		/// importer. It stays null when the definition is missing.
		/// </summary>
		private List< ColumnToPropertyMappingDef > _propMappingSpecs;

		/// <summary>
		/// Every add*Message helper appends to this object, so it has to exist before validation or
		/// the file read starts.
		/// </summary>
		private ResponseObject _resp;

		#endregion Fields


		#region Methods


		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			var engine = UserState.Util.GetEngine();
			if (engine == null)
			{
				throw new Exception("The compatibility engine is not accessible or has not been initialized.");
			}

			// Turn off caching on this response, always go to the server!
			Response.Expires = -1;


			// copy-out styles for this page...

			serverContent.Controls.Add(ConfigSurfaceHelper.GetInjectableUIStyleScript());

			var request = Context.Request;

			// Only a POST runs the upload. Other requests just render the page with its styles and
			// write no JSON.
			if (request.HttpMethod == "POST")
			{
				handleUpload(Context.Request, engine);
			}
		}

		/// <summary>Handles the upload of a spreadsheet.</summary>
		/// <param name="request">The request.</param>
		/// <param name="engine">The engine.</param>
		void handleUpload(HttpRequest request, CompatEngine engine)
		{
			_engine = engine;

			_catId = request.QueryString["catId"];
			// The category is looked up in the engine by the id from the query string. It is used
			// later in diagnostics, the option check and the cache.
			_category = engine.CategoryOptionInfo.GetCategoryById(_catId);

			_db = new DatabaseHelper(engine.PublishSetId, _catId);

			_resp = new ResponseObject();

			// Output the name of file & size to the Diag window
			DiagOutputChannel.Send(1, () => $"Spreadsheet: Uploading. {_catId} ({_category.ClientId})");

			// This is null when no definition is stored or reading it failed.
			// validateUploadDefinition then adds an error message and returns false.
			var uploadDef = retrieveUploadDefinition();

			// Validate the upload definition to the category.
			var validDef = validateUploadDefinition(uploadDef);

			// Import data.

			ImportedData importedData = null;
			// When the definition is invalid, the file is never read and importedData stays null.
			// The response then carries only messages, with null options.
			if (validDef)
			{
				// read data
				var file = request.Files["spreadsheetFile"];

				var spreadshetData = readSpreadsheetData(file);

				// validate data, if there are problems we should not update the cache.
				importedData = processSpreadsheet(uploadDef, _propMappingSpecs, spreadshetData);

				// A null result means the importer threw or no data was uploaded. The reason has
				// already been added as a message.
				if (importedData != null)
				{
					DiagOutputChannel.Send(1,
						() =>
							$"Spreadsheet: Uploaded. {_catId} ({_category.ClientId})\r\n" +
							$"File: {file.FileName} ({spreadshetData.Length:#,##0} bytes)\r\n" +
							$"Rows: {importedData.Values.GetUpperBound(1)+1}");
				}
				else
				{
					DiagOutputChannel.Send(1, () => $"Spreadsheet: Upload unsuccessful. {_catId} ({_category.ClientId})");
				}
			}

			if (importedData?.OrderedColumnMappings != null)
			{
				// The option-id column is left out, as are null mapping slots, so the response
				// lists only real property columns.
				_resp.Properties = 
					(from m in importedData.OrderedColumnMappings
						where m != null
						   && m.DefinedMapping.TargetProperty.IsOptionId == false
					 select new PropertyResponseObject(
							m.DefinedMapping.TargetProperty.PropId,
							m.DefinedMapping.TargetProperty.ResolvedPropLabel,
							m.DefinedMapping.TargetProperty.ClientDataType,
							m.DefinedMapping.SkippedButShown
						 )
					).ToList();
			}

			OptionResponseObject[] importOptions = null;
			OptionResponseObject[] displayOptions = null;

			// The two arrays hold one entry per imported row. importOptions keeps raw import
			// strings for the cache, and displayOptions keeps formatted values for the browser.
			if (importedData != null)
			{
				// Determine options for each row. The resolver function helps make the core method a little more unit testable.
				importOptions  = new OptionResponseObject[importedData.OptionCount];
				displayOptions = new OptionResponseObject[importedData.OptionCount];

				var catDefaultOptionId = uploadDef.DefaultOptionId;
				getOptions(importedData,
					catDefaultOptionId,
					importOptions, displayOptions,
					id =>
					{
						// An id counts as valid only if it resolves to an option in this same
						// category. A lookup exception is logged and treated as unresolved, so one
						// bad id yields a warning rather than stopping the upload.
						try
						{
							var option = engine.CategoryOptionInfo.GetOptionById(id);
							return option != null && option.Category.Id == _category.Id;
						}
						catch (Exception exp)
						{
							Log.WriteException(exp, $"Unable to resolve option ({id ?? "NULL"} during spreadsheet evaluation.");
							return false;
						}
					});
			}

			//
			// Add the upload options to the response.
			//

			_resp.Options = displayOptions;

			// _messagesToUpdate is set only when the definition passed validation.
			if (_messagesToUpdate != null)
			{
				// Resolve the columns mapped to each property...
				if (importedData?.OrderedColumnMappings != null)
				{
					foreach (var pair in _messagesToUpdate)
					{
						// The index found in OrderedColumnMappings is the column position used by
						// the browser. A message is updated only if its column was actually mapped
						// and it still holds the -1 placeholder.
						var colIndex = importedData.OrderedColumnMappings.FindIndex(m =>
														 m != null
													  && m.DefinedMapping.SourceColumnDef.SourceColumn == pair.First.SourceColumn);

						if (colIndex >= 0)
						{
							var msgResp = pair.Second;
							if (msgResp.C == -1)
							{
								msgResp.C = colIndex;
							}
						}
					}
				}
			}

			// Warnings and errors both count toward ErrorCount, but only Error severity blocks the
			// import. For example, one warning plus two information messages gives ErrorCount 1
			// and CanImport true.
			_resp.ErrorCount = _resp.Messages.Count(m => m.SeverityEnum != UploaderMessageSeverity.Information);
			_resp.CanImport  = _resp.Messages.All(m => m.SeverityEnum != UploaderMessageSeverity.Error);

			// Cache the upload configuration so it can be re-used later when we actually start configuring...

			var userState = UserState.Get(createSession: true);

			// The factory runs when a new uploader cache must be created. The cache keeps import
			// values, not display values, for the later configuration step.
			var cache = userState.GetWebUploaderCache(WebUploaderCacheAction.InitializeRequired,
				() => new WebUploaderCache()
			);

			cache.State.Category   = _category;
			cache.State.Properties = _resp.Properties;
			// An empty array is stored when nothing was imported, so the cache never holds null
			// options.
			cache.State.Options    = importOptions ?? new OptionResponseObject[0];

			// Send the result out in JSON format to the browser.
			writeJson(_resp, "JsonResponse");
		}

		/// <summary>Retrieves the upload definition for the current publish set and category.</summary>
		/// <returns>Returns the associated upload definition or null if no configuration was defined.</returns>
		private UploadDefinition retrieveUploadDefinition()
		{
			UploadDefinition result = null;

			// Any failure while reading or parsing is logged and turned into a null result. A
			// blank or whitespace-only XML string is also treated as no definition.
			try
			{
				var xmlDef = _db.ReadUploadDefXml();

				if (string.IsNullOrWhiteSpace(xmlDef) == false)
				{
					result = UploadDefinition.FromXml(xmlDef);
				}
			}
			catch (Exception exp)
			{
				Log.WriteException(exp, $"Error reading web upload definition for category {_catId}.");
			}

			return result;
		}

		/// <summary>Validates the upload definition.</summary>
		/// <param name="uploadDef">The upload definition.</param>
		/// <returns>Returns true if it's valid, otherwise false.</returns>
		// ReSharper disable once InconsistentNaming
		private bool validateUploadDefinition(UploadDefinition uploadDef)
		{
			// A null definition adds an error message and returns false without building a
			// validator. Otherwise the result is whatever validator.Validate returns.
			var result = true;

			if (uploadDef == null)
			{
				addMessage(UploaderMessageSeverity.Error, UploaderMessageType.Generic,
					string.Format(
						StringCache.GetString("WUP_ERR_NODEF"),
						_catId));
				result = false;
			}

			if (result)
			{
				// Both lists are created before the handlers are attached, because the handlers
				// append to them while Validate runs.
				_messagesToUpdate = new List<Pair<ColumnDefinitionInfo, MessageResponseObject>>();

				_propMappingSpecs = new List<ColumnToPropertyMappingDef>();

				// Setup a validation object...
				var validator = uploadDef.GetValidator();

				validator.Need_AnyModelHasMultipleOptions += (sender, args) =>
				{
					// The validator learns here whether the category offers more than one
					// available option.
					args.Need_AnyModelHasMultipleOptions = _engine.CategoryOptionInfo.AvailableOptionCount(_catId) > 1;
				};

				validator.Need_CategoryIsMultiOption += (sender, args) =>
				{
					args.Need_IsMultiOption = _category.IsMultiOption;
				};

				validator.Need_CatPropInfo += (sender, args) =>
				{
					TargetCatPropInfo tcpInfo = null;

					try
					{
						// Lookup failures are logged and reported to the validator as "property
						// not found", not as exceptions.
						tcpInfo = TargetCatPropInfo.FromCompatEngine(_catId, args.TargetPropId, _engine);
					}
					catch (Exception exp)
					{
						Log.WriteException(exp, $"Unable to look up property {args.TargetPropId} in category {_catId}.");
						tcpInfo = null;
					}

					var found = tcpInfo != null;

					args.Need_IsCatPropFound = found;

					if (found)
					{
						args.Need_IsOptionId    = tcpInfo.IsOptionId;
						args.Need_SourceType    = tcpInfo.SourceType;
					}
				};

				validator.Need_CatProp += (sender, args) =>
				{
					TargetCatPropInfo tcpInfo = null;

					try
					{
						// Unlike Need_CatPropInfo, a failed lookup here is not logged. The
						// validator just receives a null property.
						tcpInfo = TargetCatPropInfo.FromCompatEngine(_catId, args.TargetPropId, _engine);
					}
					catch (Exception)
					{
						tcpInfo = null;
					}

					args.Need_CatProp = tcpInfo;
				};

				validator.Emit_PropertyMappingDef += (sender, args) =>
				{
					_propMappingSpecs.Add(args.MappingDef);
				};

				validator.Error_OptionIdRequiredButMissing += (sender, args) =>
				{
					addMessage(UploaderMessageSeverity.Error, UploaderMessageType.Generic, StringCache.GetString("WUP_ERR_NOIDMAP"));
				};

				validator.Warning_ColumnNotMappedToProperty += (sender, args) =>
				{
					addMessage(UploaderMessageSeverity.Warning, UploaderMessageType.Generic,
						string.Format(
							StringCache.GetString("WUP_WRN_COLNOTMAPPED"),
							args.SourceColumnName));
				};

				validator.Warning_DisallowedPropSourceType += (sender, args) =>
				{
					// The column position is not known yet, so -1 is passed. The pairing below
					// lets handleUpload set the real column after import.
					var propRespObj = addColumnMessage(
						UploaderMessageSeverity.Warning, UploaderMessageType.BadTargetProp,
						string.Format(
							StringCache.GetString("WUP_WRN_BADSRCTYPE"),
							args.TargetPropId, args.SourceColumnDef.SourceColumn, args.SourceColumnType),
						null, -1
						);

					_messagesToUpdate.Add(
						new Pair< ColumnDefinitionInfo, MessageResponseObject >(
							args.SourceColumnDef,
							propRespObj
						)
					);
				};

				validator.Warning_PropertyNotFoundInCategory += (sender, args) =>
				{
					addMessage(UploaderMessageSeverity.Warning, UploaderMessageType.BadTargetProp,
						string.Format(
							StringCache.GetString("WUP_WRN_PROPNOTFOUND"),
							args.TargetPropId, args.SourceColumnName, _catId));
				};

				result = validator.Validate();
			}

			return result;
		}

		/// <summary>Reads the spreadsheet data.</summary>
		/// <param name="file">The file.</param>
		/// <returns>Returns the spreadsheet raw data.</returns>
		private byte[] readSpreadsheetData(HttpPostedFile file)
		{
			// The buffer is sized from the declared content length and filled with a single Read.
			// If fewer bytes arrive, for example 900 of 1000, a warning is added and the whole
			// 1000-byte buffer is still returned.
			var fileSize = file.ContentLength;
			var data = new byte[fileSize];

			try
			{
				// Fill the data buffer...
				var bytesRead = file.InputStream.Read(data, 0, fileSize);

				if (bytesRead != fileSize)
				{
					addMessage(UploaderMessageSeverity.Warning, UploaderMessageType.Generic,
						string.Format(
							StringCache.GetString("WUP_WRN_BADFILESIZE"),
							fileSize, bytesRead));
					// Note, we allow this to continue hoping that most of the data is still usable...
				}

				file.InputStream.Close();
			}
			catch (Exception exp)
			{
				// On any read failure the method adds an error message and returns null.
				// processSpreadsheet then adds a second error because the data is missing.
				addMessage(UploaderMessageSeverity.Error, UploaderMessageType.BadSpreadsheet,
					string.Format(
						StringCache.GetString("WUP_ERR_CANNOTIMPORT"),
						exp.Message));
				Log.WriteException(exp, "Unable to import spreadsheet data.");
				data = null;
			}

			return data;
		}

		/// <summary>Processes the spreadsheet.</summary>
		/// <param name="uploadDef">The upload definition.</param>
		/// <param name="propMappingSpecs">The property mapping spec.</param>
		/// <param name="spreadsheetData">The spreadsheet data.</param>
		/// <returns>Returns the list of processed messages ready for the UI.  Any error messages indicate the spreadsheet cannot be imported.</returns>
		private ImportedData processSpreadsheet(UploadDefinition uploadDef, List<ColumnToPropertyMappingDef> propMappingSpecs, byte[] spreadsheetData)
		{
			// The result is non-null only if Import completes. Any exception leaves it null and
			// turns into a message.
			ImportedData result = null;

			// Set-up an uploading object...
			var importer = new SpreadsheetImporter(uploadDef, propMappingSpecs,
				s => StringCache.GetString(s)
			);

			importer.Message += (sender, args) =>
			{
				// Row-independent importer messages are always added as warnings, whatever
				// severity the importer meant. Cell messages keep their own severity and position.
				addMessage(UploaderMessageSeverity.Warning, args.Type, args.Msg);
			};

			importer.CellMessage += (sender, args) =>
			{
				addCellMessage(args.Severity, args.Type, args.Msg, args.CellStr, args.R, args.C);
			};

			try
			{
				// A missing or empty file, such as a zero-length upload, is reported through the
				// generic exception handler below.
				if (spreadsheetData == null || spreadsheetData.Length == 0)
				{
					throw new Exception("No spreadsheet uploaded.  Please select a file to upload.");
				}

				result = importer.Import(spreadsheetData);
			}
			catch (WebUploaderCellException exp)
			{
				// A cell exception records the cell's source string, but its row and column are
				// given as -1.
				addCellMessage(UploaderMessageSeverity.Error, exp.Type, exp.Message, exp.SourceCellStr, -1, -1);
				Log.WriteException(exp, "Unable to process uploaded spreadsheet.");
			}
			catch (Exception exp)
			{
				addMessage(UploaderMessageSeverity.Error, UploaderMessageType.Generic, exp.Message);
				Log.WriteException(exp, "Unable to process uploaded spreadsheet.");
			}

			return result;
		}

		/// <summary>Gets the list of options from the imported category data.</summary>
		/// <param name="importedData">The imported data.</param>
		/// <param name="defaultOptionId">The default option identifier.</param>
		/// <param name="importOptions">The import options.</param>
		/// <param name="displayOptions">The display options.</param>
		/// <param name="fnResolveOption">The function that resolves options.</param>
		private void getOptions(ImportedData importedData, string defaultOptionId,
			OptionResponseObject[] importOptions, OptionResponseObject[] displayOptions,
			Func<string, bool> fnResolveOption)
		{
			// Determine options for each row. The resolver function helps make the core method a little more unit testable.

			for (var row = 0; row < importedData.OptionCount; row++)
			{
				// Each row in turn gets an option id, from column A or the default, followed by
				// its property values.
				string optionId = null;

				if (importedData.IsImportingOptionId)
				{
					// The distinguishing factor for options is the option id, which should be in the cell A for each row...
					var optionIdCellData = importedData.Values[0, row];
					// When option ids are imported, column 0 of each row holds the id. A null cell
					// gives a null id.
					optionId = optionIdCellData?.ImportStringValue;

					// An unresolved id only adds a warning and is kept. The source is written as
					// an absolute A1 reference, so row index 2 gives "$A$3".
					if (fnResolveOption(optionId) == false)
					{
						addCellMessage(
							UploaderMessageSeverity.Warning, UploaderMessageType.Generic,
							string.Format(
								StringCache.GetString("WUP_WRN_BADOPTSPEC"),
								optionId),
							src: $"$A${row + 1}", r: row, c: 0
						);
					}
				}

				// The default option is used when ids are not imported or the cell was empty. Each
				// such row gets an information message, which does not count toward ErrorCount.
				if (string.IsNullOrEmpty(optionId))
				{
					// Default to first option if we are not importing options...
					optionId = defaultOptionId;
					addCellMessage(
						UploaderMessageSeverity.Information, UploaderMessageType.DefaultOptionUsed,
						StringCache.GetString("WUP_MSG_DEFOPT"),
						src: null, r: row, c: 0
					);
				}

				// Create the web upload options...

				importOptions[row] = new OptionResponseObject(optionId);

				// The import and display objects are kept separate, so each can hold its own list
				// of values for the same row.
				displayOptions[row] = new OptionResponseObject(optionId);

				// Add prop values to the option.

				var propImportValues  = new List<string>();
				// The column loop starts at 1, so a PropertyCount of 4 gives three values, from
				// columns 1 to 3. Null cells add null entries, which keeps each value at its
				// column's position.
				var propDisplayValues = new List<string>();

				// Skip the data mapped to options in column 0...
				for (var col = 1; col < importedData.PropertyCount; col++)
				{
					var propVal = importedData.Values[col, row];
					propImportValues.Add(propVal?.ImportStringValue);
					propDisplayValues.Add(propVal?.FormattedDisplayValue);
				}

				// Add property values...
				importOptions[row].PropValues = propImportValues;

				displayOptions[row].PropValues = propDisplayValues;
			}
		}

		/// <summary>
		/// Adds a message with no cell position to the response and returns it so callers can
		/// adjust it later.
		/// </summary>
		private MessageResponseObject addMessage(
			UploaderMessageSeverity severity, UploaderMessageType type,
			string msg)
		{
			var resp = new MessageResponseObject(severity, type, msg);
			_resp.Messages.Add(resp);
			return resp;
		}

		/// <summary>
		/// A row of -1 marks the message as applying to a whole column rather than one cell.
		/// </summary>
		private MessageResponseObject addColumnMessage(
			UploaderMessageSeverity severity, UploaderMessageType type,
			string msg, string src, int c)
		{
			var resp = new MessageResponseObject(severity, type, msg, src, -1, c);
			_resp.Messages.Add(resp);
			return resp;
		}

		private MessageResponseObject addCellMessage(
			UploaderMessageSeverity severity, UploaderMessageType type,
			string msg, string src, int r, int c)
		{
			var resp = new MessageResponseObject(severity, type, msg, src, r, c);
			_resp.Messages.Add(resp);
			return resp;
		}

		#endregion Misc. Methods


		#region Response handling methods

		/// <summary>Writes the response object out in JSON as a script block.
		/// The JSON serialization generates an instantiation of an object where each ResponseObject is encapsulated as a JSON object.
		/// </summary>
		/// <param name="responseObject">The response object.</param>
		/// <param name="variableName">The name of the script variable corresponding to the json object in the response.</param>
		private void writeJson(ResponseObject responseObject, string variableName)
		{
			// Write out a script tag...
			var response = getJsonText(responseObject);

			// The JSON text is assigned to a script variable, JsonResponse in handleUpload, which
			// the page's script can read once the block loads.
			var scriptText = $"<script type=\"text/javascript\">{variableName} = {response};</script>";

			jsonServerContent.Controls.Add(new LiteralControl(scriptText));
		}

		private string getJsonText(ResponseObject responseObject)
		{
			using (var ms = new MemoryStream())
			{
				// The three response element types are registered as known types, so the
				// serializer can write them inside the response object's members.
				var serializer = new DataContractJsonSerializer(
					responseObject.GetType(),
					new[] { typeof(PropertyResponseObject), typeof(OptionResponseObject), typeof(MessageResponseObject) });

				serializer.WriteObject(ms, responseObject);

				var json = ms.ToArray();
				// The serializer writes UTF-8 bytes, so the same encoding is used to turn them
				// back into text.
				var data = new UTF8Encoding().GetString(json);

				return data;
			}
		}

		#endregion Response handling methods


		#region DatabaseHelper Class

		/// <summary>
		/// Reads the stored upload definition for one publish set and category, with both values
		/// fixed when it is constructed.
		/// </summary>
		sealed class DatabaseHelper
		{
			private readonly int    _publishSetId;
			private readonly string _catId;

			public DatabaseHelper(int publishSetId, string catId)
			{
				_publishSetId = publishSetId;
				_catId        = catId;
			}

			public string ReadUploadDefXml()
			{
				string defXml = null;

				// The publish set and category are passed as command parameters instead of being
				// inserted into the SQL text.
				using (var cmd = new DataCommand(@"SELECT DefinitionXml FROM dbo.CT_WebUploadDef WHERE PublishSetID = @publishSetId AND CatID = @catId"))
				{
					cmd.AddParameter("@publishSetID", DataType.Int).Value = _publishSetId;
					cmd.AddParameter("@catID", DataType.NVarChar, 30).Value = _catId;

					// A null default is passed here. A null result is treated by
					// retrieveUploadDefinition the same as a blank definition.
					defXml = Data.GetValue<string>(cmd, null);
				}

				return defXml;
			}

		}

		#endregion DatabaseHelper Class


		#endregion Methods

	} // class WebUploader

} // namespace Renlerio.MPC.WebComponents.Configurator.UI
