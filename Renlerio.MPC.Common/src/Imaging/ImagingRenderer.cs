/*
 * Renders image compositions for web requests. Render picks an image or JSON result container from
 * the query format, then renders each composition query into it. For each query, renderComposition
 * resolves the publish set, loads and clones a stored composition when none is supplied, and
 * applies the query variables and a Cpq script resource. It then draws the composition on a GDI or
 * WIC device and saves one content entry per render query and crop area. Failures are logged and
 * replaced by a generated error composition, which is rendered through the same path with
 * isException set. A static constructor hooks the imaging resource events, so relative URIs
 * resolve against the publish set directory that the current thread recorded before drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Imaging;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Lib.Scripting;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Imaging
{
	/// <summary>
	/// Static entry point for rendering compositions; it shares static state (the file path
	/// cache and the exception flag) across all calls and keeps the publish set directory per thread.
	/// </summary>
	public static class ImagingRenderer
	{
		#region Public Methods and Operators

		/// <summary>
		///     Renders the image to the response stream.
		/// </summary>
		/// <param name="response">The HTTP response.</param>
		/// <param name="imagingQuery">The imaging query.</param>
		public static void RenderToResponse(HttpResponse response, ImagingQuery imagingQuery)
		{
			// Disposing the result disposes every composition it holds, which disposes their
			// contents, so the bytes and the content type are both taken from it inside this
			// block.
			using (ImagingResult imgResult = Render(imagingQuery))
			{
				imgResult.WriteToStream(response.OutputStream);
				response.ContentType = imgResult.ContentType;
			}
		}

		/// <summary>
		///     Renders the composition and returns an object containing the result.
		/// </summary>
		/// <param name="imagingQuery">The imaging query.</param>
		/// <param name="isException">If the request is recursively rendering an exception.</param>
		/// <param name="simulate">If the request is to simulate the rendered image.</param>
		/// <returns>Returns an <see cref="ImagingResult"/>.</returns>
		public static ImagingResult Render(ImagingQuery imagingQuery, bool isException = false, bool simulate = false)
		{
			// Cache clearing is skipped for error and simulated renders. When it runs, it empties
			// the file path cache for every publish set directory, not only this one, so the next
			// resource lookup rescans the disk.
			if (!isException && !simulate)
			{
				if (imagingQuery.ClearCache.HasValue && imagingQuery.ClearCache.Value)
				{
					var pubSetId = getPublishSetIdentifier(imagingQuery);

					if (pubSetId != null)
					{
						var imgManager = MasterCacheUtil.GetImagingManager(pubSetId);
						imgManager?.ClearCache();
					}

					lock (_pubSetFilePathCache)
					{
						_pubSetFilePathCache.Clear();
					}
				}
			}

			ImagingResult imagingResult;

			// A missing format falls back to image output. Any other value throws before a single
			// composition is rendered.
			switch (imagingQuery.Format)
			{
			case null:
			case ImageResponseFormat.Image:
				imagingResult = new ImagingImageResult();
				break;

			case ImageResponseFormat.Json:
				imagingResult = new ImagingJsonResult();
				break;

			default:
				throw new InvalidEnumArgumentException("Format");
			}

			// All composition queries write into one shared result. A failure in one is caught
			// inside renderComposition, so the remaining queries still run.
			foreach (var compQuery in imagingQuery.CompositionQueries)
			{
				renderComposition(imagingResult, imagingQuery, compQuery, isException, simulate);
			}

			return imagingResult;
		}

		/// <summary>
		/// Prepares one composition query for drawing. A normal render needs a resolved publish set
		/// and may load the composition by name. Error and simulated renders skip all publish set
		/// work, so they depend on the query already carrying a composition.
		/// </summary>
		private static void renderComposition(ImagingResult result, ImagingQuery imagingQuery,
            ImagingCompositionQuery compQuery, bool isException = false, bool simulate = false)
		{
			try
			{
				// get the composition by its name

				var sw = Stopwatch.StartNew();
				var compName = compQuery.CompositionName;
				var compReference = compQuery.Composition;
				IPublishSetIdentifier pubSetId = null;

				if (!isException && !simulate)
				{
					pubSetId = getPublishSetIdentifier(imagingQuery);

					// Throwing here lands in this method's catch below, so the caller gets an
					// error composition instead of an exception.
					if (pubSetId == null || pubSetId.Unresolved)
					{
						throw new Exception("Unable to determine publish set identifier.");
					}

					// determine resources directory
					var siteCompositingFolder =
						WebPath.GetPath(WebPathEntry.SiteCompositingFolder, WebPathType.Physical);
					// The publish set directory is held in a per-thread static field that resource
					// resolution reads later on the same thread, so concurrent requests do not share
					// this value.
					_pubSetDirectory = Path.Combine(siteCompositingFolder, pubSetId.PublishSetGuid.ToString());

					// if composition is null, try to find it in the compositions table
					if (compReference == null)
					{
						// get the composition from the master cache
						var imgManager = MasterCacheUtil.GetImagingManager(pubSetId);
						compReference = imgManager?.GetComposition(compName);

						if (compReference == null)
						{
							throw new Exception("Unable to render \"" + compName +
                                                ",\" composition cannot be found.\r\nPlease contact your administrator and check system logs for more information.");
						}

						// Variable and resource changes below are made on this copy rather than on
						// the instance returned by the imaging manager.
						compReference = (Composition) compReference.Clone();
					}
				}

				// Only variables that name an existing resource change anything, and their values
				// are converted to that resource's current type.
				updateCompositionVariables(compReference, compQuery.Variables);
				
				// update the Cpq script reference in the composition Resource dictionary
				if (!isException && !simulate)
				{
					// This runs after the variables are applied, so any "Cpq" resource is always
					// replaced by the script object built here.
					updateCompositionCpqResource(compReference, imagingQuery, compQuery);
				}

				// This is defined on every render, including error renders, whose query is built
				// fresh by getExceptionImagingQuery.
				compReference.DefineUserVariable("exp_clearCache", imagingQuery.ClearCache);

				if (pubSetId != null && !pubSetId.Unresolved)
				{
					// The publish set id is stored as a double. It is skipped when pubSetId is
					// null, which is always the case for error and simulated renders.
					compReference.DefineUserVariable("exp_publishSetId", (double) pubSetId.PublishSetId);
				}

				// render the composition
				renderComposition(result, imagingQuery, compQuery, compReference, isException, simulate);

				sw.Stop();

				Debug.WriteLine(
					$"Rendered (total) composition '{compReference.Name}' in {sw.ElapsedMilliseconds}ms.");
			}
			catch (Exception ex)
			{
				// The error is always logged. The error composition is drawn only on a normal
				// render, so a failure while drawing an error stops here instead of recursing.
				Log.WriteException(ex, "Error Rendering Composition");

				if (!isException)
				{
					renderException(result, compQuery, ex);
				}
			}
		}

		/// <summary>
		/// Draws the prepared composition once on a fresh device, then saves it once per render
		/// query and crop area. Every save adds to a single composition entry in the result.
		/// </summary>
		private static void renderComposition(ImagingResult result, ImagingQuery imagingQuery,
            ImagingCompositionQuery compQuery, Composition composition, bool isException = false, bool simulate = false)
		{
			ImagingCompositionResult imgCompResult = null;

			try
			{
				using (RenderDevice renderDevice = createRenderDevice(imagingQuery.DeviceOverride))
				{
					var sw = Stopwatch.StartNew();

					// flatten the composition
					composition.Render(renderDevice);

					sw.Stop();

					Debug.WriteLine(
						$"Rendered composition '{composition.Name}' in {sw.ElapsedMilliseconds}ms.");

					// With no render queries, one default query is used. It produces a single
					// uncropped BMP save.
					var renderQueries = compQuery.RenderQueries.ToList();

					if (renderQueries.Count == 0)
					{
						renderQueries.Add(new ImagingRenderQuery());
					}

					// save the render results
					foreach (var renderQuery in renderQueries)
					{
						var imgFormat = renderQuery.ImageFormat ?? DeviceImageFormat.Bmp;
						// The render query's id takes precedence over the composition query's id.
						var uniqueId = renderQuery.UniqueId ?? compQuery.UniqueId ?? renderQuery.UniqueId;
						var dsov = new DeviceSaveOptions
						{
							CropMode = renderQuery.SmartCrop ? RenderCropMode.Smart : RenderCropMode.Normal,
							SmartCropThreshold = renderQuery.SmartCropThreshold
						};

						// An explicit CropToArea takes precedence over CropToElementName. An
						// element that measures as empty adds nothing. For example, if
						// CropToElementName "header" measures empty, the list stays empty and the
						// fallback below adds one "default" entry with Area.Empty.
						var cropAreaResults = new List<CropAreaResult>();

						if (renderQuery.CropToArea != null)
						{
							var cropArea = renderQuery.CropToArea.Value;

							cropAreaResults.Add(
								new CropAreaResult
								{
									UniqueId = uniqueId,
									CropElementId = cropArea.ToAreaString(),
									CropArea = renderQuery.CropToArea.Value
								});
						}
						else if (!string.IsNullOrEmpty(renderQuery.CropToElementName))
						{
							var cropArea = composition.MeasureVisual(renderQuery.CropToElementName);

							if (!cropArea.IsEmpty)
							{
								cropAreaResults.Add(
									new CropAreaResult
									{
										UniqueId = uniqueId,
										CropElementId = renderQuery.CropToElementName,
										CropArea = cropArea
									});
							}
						}

						if (cropAreaResults.Count == 0)
						{
							cropAreaResults.Add(
								new CropAreaResult
								{
									UniqueId = uniqueId,
									CropElementId = "default",
									CropArea = Area.Empty
								});
						}
						
						// This is a one-based counter, used only in the timing message.
						var cropRenderCount = 1;

						foreach (var cropAreaResult in cropAreaResults)
						{
							var saveSw = Stopwatch.StartNew();

							try
							{
								// A simulated save never touches the device. It records only the
								// ids and format, with no data or bounds.
								if (!simulate)
								{
									// The stream is left open and handed to the content result. It
									// is rewound so readers start from the first byte.
									var outputStream = new MemoryStream();
									dsov.CropArea = cropAreaResult.CropArea;

									var deviceSaveResult = renderDevice.Save(outputStream, imgFormat, dsov);

									outputStream.Position = 0;

									// The composition entry is created on the first save that
									// reaches this point. If every save fails first, the result
									// gets no entry for this composition.
									if (imgCompResult == null)
									{
										imgCompResult = result.AddComposition(composition, compQuery.Variables);
									}

									imgCompResult.AddContent(cropAreaResult.UniqueId, cropAreaResult.CropElementId,
										imgFormat,
										outputStream, deviceSaveResult.X, deviceSaveResult.Y, deviceSaveResult.Width,
										deviceSaveResult.Height);
								}
								else
								{
									dsov.CropArea = cropAreaResult.CropArea;

									if (imgCompResult == null)
									{
										imgCompResult = result.AddComposition(composition, compQuery.Variables);
									}

									imgCompResult.AddContent(cropAreaResult.UniqueId, cropAreaResult.CropElementId,
										imgFormat);
								}
							}
							catch (Exception ex)
							{
								// The crop area's failure becomes an error composition in the
								// result, and the loop moves on to the next crop area. When this
								// runs inside renderException or RenderException, the flag is set,
								// so renderException rethrows and the outer catch handles it
								// instead.
								renderException(result, compQuery, ex);
								Log.WriteException(ex, "Error Rendering Composition");
							}

							saveSw.Stop();

							Debug.WriteLine(
								$"Saved composition content result {cropRenderCount} of {cropAreaResults.Count} in {saveSw.ElapsedMilliseconds}ms.");
							
							cropRenderCount++;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Covers device creation and drawing failures, and rethrows from the inner catch.
				Log.WriteException(ex, "Error Rendering Composition");

				if (!isException)
				{
					renderException(result, compQuery, ex);
				}
			}
		}

		/// <summary>
		/// Pairs the ids reported for one save with the area passed to the device as its crop.
		/// </summary>
		private class CropAreaResult
		{
			public string UniqueId { get; set; }

			public string CropElementId { get; set; }

			public Area CropArea { get; set; }
		}

		/// <summary>
		/// Handles only relative URIs, trying three places in turn: a file at that path under the
		/// publish set directory, then the first cached file whose name contains the resource name
		/// per StringExt.Contains, then the Common folder under the site styles folder. For
		/// example, "\logo.png" is trimmed to "logo.png". If it is not at the directory root but
		/// exists in a subfolder, it is found through the cache.
		/// </summary>
		private static void RenderingDevice_ResolveResource(object sender, ResolveResourceArgs e)
		{
			// only need to handle non-absolute URIs
			if (e.Uri.IsAbsoluteUri == false)
			{
				string resourceName = e.Uri.OriginalString.TrimStart('\\');

				// look for specified resource in resources folder first

				string pubSetResourcePath = null;

				// The directory holds the value from the last normal render on this thread. If the
				// thread has none, the lookup falls through to the common styles folder.
				if (string.IsNullOrEmpty(_pubSetDirectory) == false)
				{
					pubSetResourcePath = Path.Combine(_pubSetDirectory, resourceName);
				}

				if (pubSetResourcePath != null && File.Exists(pubSetResourcePath))
				{
					e.Resource = File.OpenRead(pubSetResourcePath);
				}
				else
				{
					IList<string> fileCache = null;

					// pub set optimized file lookup
					if (_pubSetDirectory != null)
					{
						// The lock spans both the check and the Add, so two threads cannot scan
						// the same directory and then both add the same key. Once listed, a
						// directory is not rescanned until ClearCache empties the cache, so files
						// added in the meantime are not found.
						lock (_pubSetFilePathCache)
						if (!_pubSetFilePathCache.ContainsKey(_pubSetDirectory))
						{
							fileCache = new List<string>();

							// A missing directory still caches an empty list, so later lookups
							// skip the scan.
							if (Directory.Exists(_pubSetDirectory))
							{
								var fileTypes = new[]
								{
									"*.xml",
									"*.png",
									"*.bmp",
									"*.gif",
									"*.jpg", "*.jpeg",
									"*.tif", "*.tiff"
								};

								// The list is ordered by pattern, so the lookup prefers earlier
								// types. For example, resource name "logo" would pick logo.xml
								// over logo.png.
								foreach (string fileType in fileTypes)
								{
									fileCache.AddRange(
										Directory.GetFiles(_pubSetDirectory, fileType, SearchOption.AllDirectories));
								}
							}

							_pubSetFilePathCache.Add(_pubSetDirectory, fileCache);
						}
						else
						{
							fileCache = _pubSetFilePathCache[_pubSetDirectory];
						}
					}

					string optFilePath = fileCache?.FirstOrDefault(
						x => Renlerio.Core.Utility.StringExt.Contains(Path.GetFileName(x), resourceName, true));

					if (optFilePath != null)
					{
						e.Resource = File.OpenRead(optFilePath);
					}
					else
					{
						// attempt to load common site styles
						string sitePicturesFolder = Path.Combine(
							WebPath.GetPath(WebPathEntry.SiteStylesFolder, WebPathType.Physical), "Common");

						pubSetResourcePath = Path.Combine(sitePicturesFolder, resourceName);

						if (File.Exists(pubSetResourcePath))
						{
							e.Resource = File.OpenRead(pubSetResourcePath);
						}
					}
				}

				// IsHandled is set only when a stream was actually opened.
				e.IsHandled = e.Resource != null;
			}
		}

		private static void RenderingDevice_UnavailableResource(object sender, UnavailableResourceArgs e)
		{
			// A missing resource is logged as a warning with its URI and marked handled.
			Log.WriteWarning(e.Error.Message,
				$"Image Compositing resource is unavailable ({e.Uri}).");

			e.IsHandled = true;
		}

		static ImagingRenderer()
		{
			// The static constructor runs once, before the class is first used, so both handlers
			// are attached before any render starts here.
			ImagingEvents.ResolveResource += RenderingDevice_ResolveResource;
			ImagingEvents.UnavailableResource += RenderingDevice_UnavailableResource;
		}

		[ThreadStatic]
		private static string _pubSetDirectory;

		/// <summary>
		/// Maps each publish set directory to the list of files found under it. The map is shared
		/// by all threads, so every access takes its lock.
		/// </summary>
		private static readonly CaseInsensitiveDictionary<IList<string>> _pubSetFilePathCache =
			new CaseInsensitiveDictionary<IList<string>>();

		private static RenderDevice createRenderDevice(ImageRenderingDevice? deviceOverride)
		{
			// An explicit override takes precedence over the site setting. Error renders always
			// override to GDI, and Auto maps to WIC.
			var configuredRenderingDevice = ExpSettings.Site.Imaging.RenderingDevice;

			if (deviceOverride != null)
			{
				configuredRenderingDevice = deviceOverride.Value;
			}

			switch (configuredRenderingDevice)
			{
			case ImageRenderingDevice.Gdi:
				return new GdiDevice();

			case ImageRenderingDevice.Wic:
			case ImageRenderingDevice.Auto:
				return new WicDevice();

			default:
				throw new InvalidEnumArgumentException("RenderingDevice");
			}
		}

		/// <summary>
		/// Converts each query variable to the type the named resource currently holds. For a bool
		/// resource, "1" gives true and "yes" leaves it unchanged. Unparsable bool, double and enum
		/// values are ignored, but an exception from Color.Parse reaches renderComposition's catch.
		/// </summary>
		private static void updateCompositionVariables(Composition composition,
			CaseInsensitiveDictionary<string> variables)
		{
			foreach (string variableName in variables.Keys)
			{
				if (!composition.Resources.Keys.Contains(variableName))
				{
					continue;
				}

				object currValue = composition.Resources[variableName];
				string newValue = variables[variableName];

				if (currValue is string)
				{
					composition.Resources[variableName] = newValue;
					continue;
				}

				if (currValue is bool)
				{
                    // TryParse accepts "true" and "false" in any letter case. "1" and "0" are
                    // fallbacks for other spellings.
                    if (bool.TryParse(newValue, out var bValue))
					{
						composition.Resources[variableName] = bValue;
					}
					else if (string.Equals(newValue, "1"))
					{
						composition.Resources[variableName] = true;
					}
					else if (string.Equals(newValue, "0"))
					{
						composition.Resources[variableName] = false;
					}

					continue;
				}

				// This matches resources whose runtime type is double. An int resource is not
				// matched, because int is not assignable from double.
				if (currValue != null && currValue.GetType().IsAssignableFrom(typeof(double)))
				{
                    if (double.TryParse(newValue, out double dValue))
					{
						composition.Resources[variableName] = dValue;
					}

					continue;
				}

				if (currValue is Color)
				{
					var cValue = Color.Parse(newValue);
					composition.Resources[variableName] = cValue;
					continue;
				}

				if (currValue is Enum)
				{
					try
					{
						// Parsing ignores case and also accepts numeric strings. A failure leaves
						// the current value in place.
						var eValue = (Enum) Enum.Parse(currValue.GetType(), newValue, true);
						composition.Resources[variableName] = eValue;
					}
					catch
					{
						// just ignore if it fails
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the "Cpq" script resource on every normal render. The old one is removed first
		/// because Add would throw on a duplicate key. Without configuration XML, it uses the
		/// current user's compatibility engine, which throws if the engine is missing.
		/// </summary>
		private static void updateCompositionCpqResource(Composition composition,
            ImagingQuery imagingQuery, ImagingCompositionQuery compQuery)
        {
            if (composition.Resources.ContainsKey("Cpq"))
            {
                composition.Resources.Remove("Cpq");
            }

            if (imagingQuery.ConfigurationXml != null)
            {
                composition.Resources.Add("Cpq",
                    new ImagingScriptClassCpq(imagingQuery.ConfigurationXml)
                    {
                        DataContext = new ImagingScriptClassCpq.CategoryOptionDataContext(
                            composition, compQuery.CategoryId, compQuery.OptionId, compQuery.SelectionId)
                    });
            }
            else
            {
                composition.Resources.Add("Cpq",
                    new ImagingScriptClassCpq(getCompatEngine())
                    {
                        DataContext = new ImagingScriptClassCpq.CategoryOptionDataContext(
                            composition, compQuery.CategoryId, compQuery.OptionId, compQuery.SelectionId)
                    });
            }
        }

		#endregion

		#region Exception Rendering

		/// <summary>
		/// Set while an error composition renders. Any error that arrives while it is set is
		/// rethrown instead of drawn, which stops recursion.
		/// </summary>
		private static bool _isRenderingException;

		/// <summary>
		/// Writes an error image for the exception straight to the response. If an error render is
		/// already in progress, the original exception is thrown instead. The flag is reset in
		/// finally even if rendering throws.
		/// </summary>
		public static void RenderException(HttpResponse response, Exception exception, string titleMessage)
		{
			if (_isRenderingException)
			{
				throw exception;
			}

			try
			{
				_isRenderingException = true;

				using (ImagingResult imgResult =
					Render(getExceptionImagingQuery(exception, titleMessage), true))
				{
					imgResult.WriteToStream(response.OutputStream);
					response.ContentType = imgResult.ContentType;
				}
			}
			finally
			{
				_isRenderingException = false;
			}
		}

		private static void renderException(ImagingResult imagingResult, ImagingCompositionQuery compositionQuery,
			Exception exception)
		{
			if (_isRenderingException)
			{
				throw exception;
			}

			try
			{
				_isRenderingException = true;

				var imagingQuery =
					getExceptionImagingQuery(exception,
                        $"Error rendering composition '{(compositionQuery.Composition != null ? compositionQuery.Composition.Name : compositionQuery.CompositionName)}'");

				// Adds the error composition to the caller's result as an extra entry. If the
				// failing query added nothing, the error image can become the first content, which
				// is the one ImagingImageResult writes.
				renderComposition(imagingResult, imagingQuery, imagingQuery.CompositionQueries.First(), true);
			}
			finally
			{
				_isRenderingException = false;
			}
		}

		private static ImagingQuery getExceptionImagingQuery(Exception exception, string titleMessage)
		{
			var query = new ImagingQuery();
			query.Format = ImageResponseFormat.Image;
			// Error images are always drawn with GDI, whatever the site setting says.
			query.DeviceOverride = ImageRenderingDevice.Gdi;

			query.CompositionQueries.Add(new ImagingCompositionQuery
			{
				Composition = createErrorComposition(exception, titleMessage)
			});

			return query;
		}

		private static Composition createErrorComposition(Exception exception, string titleMessage)
		{
            // Builds a white panel with a logo beside a title and message stack. The brushes are
            // stored as resources and looked up by name through InlineScript. The logo is loaded
            // through the ResolveResource handler.
            var comp = new Composition {Name = "ErrorComposition"};

            // create the resources
            comp.Resources.Add("backgroundBrush", new SolidBrush(new Color(255, 255, 255)));
			comp.Resources.Add("titleBrush", new SolidBrush(new Color(0, 0, 0)));
			comp.Resources.Add("messageBrush", new SolidBrush(new Color(55, 55, 55)));

			// create the visual tree
			var mainPanel = new StackPanel {Orientation = Orientation.Horizontal};
			mainPanel.SetValue(ImagingElement.BackgroundProperty, new InlineScript("backgroundBrush"));

			var logoImage = new Image("Logo_Renlerio_61x61.png") {Opacity = 0.85};

			var textPanel = new StackPanel {Orientation = Orientation.Vertical};

			var titleText = new TextElement {Text = titleMessage, FontSize = 13, IsBold = true, MinWidth = 300, MinHeight = 26};
			titleText.SetValue(TextElement.ForegroundProperty, new InlineScript("titleBrush"));

			var messageText = new TextElement {Text = exception.Message, FontSize = 12, MinWidth = 300, MinHeight = 26};
			messageText.SetValue(TextElement.ForegroundProperty, new InlineScript("messageBrush"));

			mainPanel.Children.Add(logoImage);
			mainPanel.Children.Add(textPanel);

			textPanel.Children.Add(titleText);
			textPanel.Children.Add(messageText);

			comp.RootVisual = mainPanel;

			return comp;
		}

		/// <summary>
		/// The query's own publish set id takes precedence. Otherwise the id comes from the current
		/// user's compatibility engine, and null is returned when there is no user state.
		/// </summary>
		private static IPublishSetIdentifier getPublishSetIdentifier(ImagingQuery imagingQuery)
		{
			IPublishSetIdentifier pubSetId = null;

			if (imagingQuery.PublishSetId != null)
			{
				pubSetId = IdentifiersUtil.GetPublishSetFromCache(imagingQuery.PublishSetId.Value);
			}
			else
			{
				var userState = UserState.Get(true);

				if (userState != null)
				{
					var cpqApi = getCompatEngine(userState);
					pubSetId = cpqApi.PublishSetInfo.Identifier;
				}
			}

			return pubSetId;
		}

		/// <summary>
		/// Throws if the user state has no engine or its model is unresolved. Without an argument,
		/// it reads the current user state.
		/// </summary>
		private static CompatEngine getCompatEngine(UserState userState = null)
		{
			if (userState == null)
			{
				userState = UserState.Get(true);
			}

			// get the Renlerio Compatibility Engine
			var cpqApi = userState.CompatEngineGraph?.CompatEngine;

			if (cpqApi == null || cpqApi.Model.Unresolved)
			{
				throw new Exception("The Renlerio Compatibility Engine has not been initialized.");
			}

			return cpqApi;
		}

		#endregion
	}
}
