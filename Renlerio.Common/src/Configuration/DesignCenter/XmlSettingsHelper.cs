/*
 * Stores settings in one XML file, where each value sits under a root element, then a section
 * element, then a setting element; window size and position are kept under a forms section.
 * Readers parse text cached against the file's last write time, while writers reload the file from
 * disk, change it through addOrUpdateNode, save it with XmlCommon.WriteXmlToFile and refresh the
 * cached text. Most lookups build an XPath with makeXpath, and getOrCreateSimpleNodeImpl adds
 * missing elements level by level, so Read and ReadSection always find a node yet never save the
 * document. Form state is read and applied by reflection on types deriving from
 * System.Windows.Forms.Form, and CheckVersion clears saved form positions when the stored product
 * version differs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Common.Configuration.DesignCenter
{
	public static class XmlSettingsHelper
	{
		/// <summary>
		/// Fixed when the type loads: the file name is joined to NamedPath.RenlerioAppDataPath with
		/// a backslash. Every read and write in this class uses this one file.
		/// </summary>
		private static readonly string _settingsFilePath = NamedPath.RenlerioAppDataPath + @"\DesignCenter.Settings.xml";

        public static string SettingsFilePath
        {
            get { return _settingsFilePath; }
        }

		/// <summary>
		/// The file's write time when _settingsXml was last read from disk. getSettingsXml reuses
		/// _settingsXml only while the file's current write time still equals this stamp.
		/// </summary>
		private static DateTime _settingsFileLastModified;
		/// <summary>
		/// Cached file text. writeImpl and writeMultipleImpl replace it with the saved document's
		/// markup after a successful save.
		/// </summary>
		private static string _settingsXml;

		public const int DEFAULT_BATCH_SIZE = 40;
		public const int DEFAULT_SMTP_PORT = 25;

        /// <summary>
        /// The setter saves the file only when the new name differs from the stored text.
        /// </summary>
        public static string DefaultTargetSiteName
        {
            get { return getDefaultTargetSiteName(); }
            set { setDefaultTargetSite(value); }
        }

        /// <summary>
        /// Reading this can write the file, because an unset value is stored as True on first
        /// access.
        /// </summary>
        public static bool ShouldSaveSizeAndLocation
        {
            get { return shouldSaveSizeAndLocation(); }
        }

        public static string ReadSection(SettingSection section)
        {
            return readSectionImpl(section);
        }

        public static string Read(SettingSection section, Setting setting)
        {
            return readImpl(section, setting);
        }

        /// <summary>
        /// An empty or missing value gives defaultValue. Otherwise the text goes through
        /// Convert.ChangeType with the current culture, so "40" read as int gives 40, and text that
        /// can't convert throws.
        /// </summary>
        public static T Read<T>(SettingSection section, Setting setting, T defaultValue = default(T))
        {
            string value = readImpl(section, setting);

            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Returns the attribute's value on the section/setting element, or an empty string when
        /// the file, the element or the attribute is missing.
        /// </summary>
        public static string Read(SettingSection section, Setting setting, string attribute)
        {
            if (string.IsNullOrEmpty(attribute))
            {
                throwArgumentNullException("attribute", "Attribute");
            }

			return readImpl(section, setting, attribute);
		}

		/// <summary>
		/// Returns an empty string when the file is missing, when the root element isn't found or
		/// when the value is unset. Missing section and setting elements are created only in this
		/// in-memory copy, which is never saved, so reading leaves the file unchanged.
		/// </summary>
		private static string readImpl(SettingSection section, Setting setting, string attribute = null)
		{
			if (File.Exists(_settingsFilePath))
			{
                XmlDocument settingsDoc = new XmlDocument();
                try
                {
                    settingsDoc.LoadXml(getSettingsXml());
                }
                catch (XmlException er)
                {
                    throw new ArgumentException("Settings XML is invalid", er);
                }

				// The path is the root, then section, then setting. While the root exists this
				// never returns null, because absent levels are added to settingsDoc.
				XmlNode settingNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { section.ToStringValue(), setting.ToStringValue() });
				if (settingNode != null)
				{
					if (!string.IsNullOrEmpty(attribute))
					{
						XmlAttribute attrib = (settingNode.Attributes == null ? null : settingNode.Attributes[attribute]);
						return (attrib == null ? string.Empty : attrib.Value);
					}
					else
					{
						// InnerText decodes escaped markup, so the value comes back as it was
						// before the XmlEncode step on write.
						return (settingNode.InnerText ?? string.Empty);
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the section element's outer markup. A missing section is created empty in
		/// memory, so an unset section gives the markup of an empty element rather than an empty
		/// string.
		/// </summary>
		private static string readSectionImpl(SettingSection section)
		{
			if (File.Exists(_settingsFilePath))
			{
				XmlDocument settingsDoc = new XmlDocument();
				try
				{
					settingsDoc.LoadXml(getSettingsXml());
				}
                catch (XmlException er)
				{
                    throw new ArgumentException("Settings XML is invalid", er);
				}

				XmlNode sectionNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { section.ToStringValue() });
				
				return sectionNode.OuterXml;
			}

			return string.Empty;
		}

		/// <summary>
		/// Sets the element text of section/setting. An empty value empties the element.
		/// </summary>
		public static void Write(SettingSection section, Setting setting, string value)
		{
			writeImpl(section, setting, string.Empty, string.Empty, value);
		}

		public static void Write(SettingSection section, Setting setting, string attribute, string value)
		{
			if (string.IsNullOrEmpty(attribute))
			{
				throwArgumentNullException("attribute", "Attribute");
			}

			writeImpl(section, setting, string.Empty, attribute, value);
		}

		/// <summary>
		/// Targets the setting element whose name attribute equals elementName, so several elements
		/// of one setting can be told apart by name. The given attribute is then set on that
		/// element.
		/// </summary>
		public static void Write(SettingSection section, Setting setting, string elementName, string attribute, string value)
		{
			if (string.IsNullOrEmpty(elementName))
			{
				throwArgumentNullException("elementName", "Element name");
			}
			if (string.IsNullOrEmpty(attribute))
			{
				throwArgumentNullException("attribute", "Attribute");
			}
			writeImpl(section, setting, elementName, attribute, value);
		}

        /// <summary>
        /// Applies every entry to one loaded document and saves once. A null or empty sequence
        /// leaves the file untouched.
        /// </summary>
        public static void WriteMultiple(IEnumerable<XmlSettingInfo> xmlSettingInfos)
        {
            writeMultipleImpl(xmlSettingInfos);
        }

		/// <summary>
		/// Loads from disk instead of the cache, applies the single change, saves, and then
		/// replaces _settingsXml with the saved markup.
		/// </summary>
		private static void writeImpl(SettingSection section, Setting setting, string elementName, string attribute, string value)
		{
			// Null is refused here. An empty string is allowed and, when no attribute is given,
			// empties the element.
			if (value == null)
			{
				throw new ArgumentNullException("value", "Value cannot be NULL.");
			}

			try
			{
				XmlDocument settingsDoc = getSettingsDoc(false);

				addOrUpdateNode(section, setting, settingsDoc, elementName, attribute, value);

				// This inner catch gives save failures their own message. It rethrows as
				// ArgumentException, and getSettingsDoc already wraps parse errors the same way,
				// so the outer catch only sees XmlExceptions raised while addOrUpdateNode builds
				// or fills nodes.
				try
				{
					XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);

					// This runs only after a successful save, so a failed save leaves the cached
					// text as it was.
					_settingsXml = settingsDoc.OuterXml;
				}
				catch (XmlException er)
				{
					throw new ArgumentException("Unable to save settings file.", er);
				}
			}
			catch (XmlException er)
			{
				throw new ArgumentException("Settings XML is invalid.", er);
			}
		}

		private static void writeMultipleImpl(IEnumerable<XmlSettingInfo> xmlSettingInfos)
		{
			if (xmlSettingInfos != null && xmlSettingInfos.Any())
			{
				try
				{
					XmlDocument settingsDoc = getSettingsDoc(false);

					// Entries are applied in order, so when two entries target the same element
					// and attribute, the later value is the one kept.
					foreach (XmlSettingInfo xmlSettingInfo in xmlSettingInfos)
					{
						addOrUpdateNode(xmlSettingInfo.SettingSection, xmlSettingInfo.Setting, settingsDoc, xmlSettingInfo.ElementName, xmlSettingInfo.Attribute, xmlSettingInfo.Value);
					}

					try
					{ 
						// There is one save for the whole batch. An exception from any entry stops
						// before this point, so nothing from the batch reaches the file.
						XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);

						_settingsXml = settingsDoc.OuterXml;
					}
					catch (XmlException er)
					{
						throw new ArgumentException("Unable to save settings file.", er);
					}
				}
				catch (XmlException er)
				{
					throw new ArgumentException("Settings XML is invalid.", er);
				}
			}
		}

		/// <summary>
		/// With no elementName the target is the plain section/setting path. Otherwise it is the
		/// setting element whose name attribute equals elementName, created with that attribute if
		/// it is missing.
		/// </summary>
		private static void addOrUpdateNode(SettingSection section, Setting setting, XmlDocument settingsDoc, string elementName, string attribute, string value)
		{
			XmlNode settingNode = (string.IsNullOrEmpty(elementName)) 
				? getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { section.ToStringValue(), setting.ToStringValue() })
				: getOrCreateSimpleNodeByAttribute(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] {section.ToStringValue(), setting.ToStringValue()}, "name", elementName);
			if (settingNode != null)
			{
				// A non-empty attribute name puts value into that attribute and leaves the
				// element's content alone. Otherwise value becomes the element's content.
				if (!string.IsNullOrEmpty(attribute))
				{
					XmlAttribute attrib = getOrCreateAttribute(settingsDoc, settingNode, attribute);
					attrib.Value = value;
				}
				else
				{
					// Setting IsEmpty to true removes all child nodes, so an empty value is saved
					// as a self-closing element.
					if (string.IsNullOrEmpty(value))
					{
						((XmlElement)settingNode).IsEmpty = true;
					}
					else
					{
						// The value passes through XmlCommon.XmlEncode before it is assigned as
						// InnerXml.
						settingNode.InnerXml = XmlCommon.XmlEncode(value);
					}
				}
			}
		}

		/// <summary>
		/// Always throws. Callers use it for empty arguments as well as null ones, and the message
		/// is built from name, e.g. "Attribute cannot be NULL.".
		/// </summary>
		private static void throwArgumentNullException(string nameOf, string name)
		{
			throw new ArgumentNullException(nameOf, name + " cannot be NULL.");
		}

		/// <summary>
		/// Loads through the cache and compares before writing, so setting the current name again
		/// doesn't rewrite the file.
		/// </summary>
		private static void setDefaultTargetSite(string targetSiteName)
		{
			XmlDocument settingsDoc = getSettingsDoc();
			XmlNode targetSiteNameNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.PublishSettings.ToStringValue(), Setting.DefaultTargetSite.ToStringValue() });
            if (targetSiteNameNode != null)
            {
                if (targetSiteNameNode.InnerText != targetSiteName)
                {
                    targetSiteNameNode.InnerText = targetSiteName;

                    try
                    {
                        XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);
                    }
                    catch (XmlException er)
                    {
                        throw new ArgumentException("Unable to save settings file.", er);
                    }
                }
            }
		}

        /// <summary>
        /// Does nothing unless forceSave is set or the stored option is True. Every exception,
        /// including the one thrown for a non-form T, is logged rather than thrown.
        /// </summary>
        public static void SaveFormSizeAndLocation<T>(T form, bool forceSave = false) where T : class
        {
            if (!forceSave && !ShouldSaveSizeAndLocation)
            {
                return;
            }

            try
            {
                // isForm checks the declared type T, not the runtime type of form, so the caller's
                // static type must derive from System.Windows.Forms.Form.
                if (isForm(form))
                {
                    var formName = getFormName<T>(form);
                    // WindowState is unboxed as an int and matched against the FormStateNormal,
                    // FormStateMinimized and FormStateMaximized constants.
                    var windowState = getFormPropertyValue<int>(form, "WindowState");
                    switch (windowState)
                    {
                        case FormStateNormal:
                            int width = getFormPropertyValue<int>(form, "Width");
                            int height = getFormPropertyValue<int>(form, "Height");
                            int left = getFormPropertyValue<int>(form, "Left");
                            int top = getFormPropertyValue<int>(form, "Top");

                            saveFormSizeAndLocation(formName, SizeLocation.FromDimensions(width, height, left, top));
                            break;
                        // A minimized window saves nothing, so the last normal or maximized record
                        // stays in place.
                        case FormStateMinimized:
                            break;
                        case FormStateMaximized:
                            // The maximized case stores only the flag, with no bounds.
                            saveFormSizeAndLocation(formName, SizeLocation.Maximized());
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid parameter type for form sizing and position; Form expected.", "form");
                }
            }
            catch (Exception er)
            {
                Log.WriteException(er, "Unable to save size and position of Design Center dialog.");
            }
        }

        /// <summary>
        /// Looks up a public instance property by name on the runtime type of form and casts the
        /// boxed result to T.
        /// </summary>
        private static T getFormPropertyValue<T>(object form, string propertyName)
        {
            Type formType = form.GetType();
            T propertyValue = (T)formType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty).GetValue(form);
            return propertyValue;
        }

        private static void setFormPropertyValue<T>(object form, string propertyName, T value)
        {
            Type formType = form.GetType();
            formType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).SetValue(form, value);
        }

        /// <summary>
        /// Finds or creates the Forms/Form element whose name attribute equals formName, rebuilds
        /// its attributes and saves. It loads the document through the cache, not from a fresh disk
        /// read.
        /// </summary>
        private static void saveFormSizeAndLocation(string formName, SizeLocation sizeLocation)
        {
            try
            {
                XmlDocument settingsDoc = getSettingsDoc();

                XmlNode formNode = getOrCreateSimpleNodeByAttribute(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.Forms.ToStringValue(), Setting.Form.ToStringValue() }, "name", formName);

                // Clear node attributes
                formNode.Attributes.RemoveAll();

                // Set form name attribute.
                setAttribute(settingsDoc, formNode, "name", formName);

                // Attributes were cleared first so that those from the previous state are dropped,
                // e.g. width and height left over once the form is maximized. The name attribute
                // removed with them was put back just above, so the element can still be found by
                // name.
                if (sizeLocation.IsMaximized)
                {
                    // Set maximized attribute.
                    setAttribute(settingsDoc, formNode, "maximized", (sizeLocation.IsMaximized ? "True" : "False"));
                }
                else
                {
                    // Set form width, height, left, and top attributes.
                    setAttribute(settingsDoc, formNode, "width", sizeLocation.Width.ToString());
                    setAttribute(settingsDoc, formNode, "height", sizeLocation.Height.ToString());
                    setAttribute(settingsDoc, formNode, "left", sizeLocation.Left.ToString());
                    setAttribute(settingsDoc, formNode, "top", sizeLocation.Top.ToString());
                }

                // Exceptions other than XmlException pass through to SaveFormSizeAndLocation,
                // which logs them.
                XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);

            }
            catch (XmlException er)
            {
                throw new ArgumentException("Settings XML is invalid.", er);
            }
        }

        /// <summary>
        /// Gets or creates attributeName on formNode and sets its value.
        /// </summary>
        private static void setAttribute(XmlDocument settingsDoc, XmlNode formNode, string attributeName, string attributeValue)
        {
            XmlAttribute formNameAttribute = getOrCreateAttribute(settingsDoc, formNode, attributeName);
            formNameAttribute.Value = attributeValue;
            formNode.Attributes.Append(formNameAttribute);
        }

        private static bool isForm<T>(T form)
        {
            Type descendantType;
            return tryResolveFormType<T>(out descendantType);
        }

        /// <summary>
        /// Walks T and its base types up to, but not including, System.Object, comparing full names
        /// as strings, so no compile-time reference to the Windows Forms type is needed. E.g. a
        /// class deriving from Form matches at its first base type, while a plain class reaches
        /// System.Object and gives false.
        /// </summary>
        private static bool tryResolveFormType<T>(out Type resultType)
        {
            bool result = false;
            resultType = null;
            for (Type type = typeof(T); null != type && type.FullName != "System.Object"; type = type.BaseType)
            {
                if (type.FullName == "System.Windows.Forms.Form")
                {
                    resultType = type;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// When FormXmlSettingsAttribute.GetAttribute yields an attribute, its FormName is used;
        /// otherwise the form's Name property is used. A null name throws, while an empty Name is
        /// returned as is.
        /// </summary>
        private static string getFormName<T>(T form) where T : class
        {
            string formName = null;
            var formXmlSettingsAttribute = FormXmlSettingsAttribute.GetAttribute(form);
            if (null == formXmlSettingsAttribute)
            {
                if (isForm(form))
                {
                    formName = getFormPropertyValue<string>(form, "Name");
                }
            }
            else
            {
                formName = formXmlSettingsAttribute.FormName;
            }
            if (null == formName)
            {
                throw new ArgumentException("Invalid parameter type for form sizing and position; Form expected.", "form");
            }
            return formName;
        }

        /// <summary>
        /// When the option is on, a maximized record sets WindowState to Maximized. Otherwise
        /// Location and Size are set only when both the saved width and height are positive, so a
        /// record missing them (read as 0) leaves the form unchanged. Unlike saving, failures here
        /// are not caught, e.g. getFormName throws for a type it can't name.
        /// </summary>
        public static void LoadFormSizeAndLocation<T>(T form) where T : class
        {
            if (!ShouldSaveSizeAndLocation)
            {
                return;
            }

            var formName = getFormName<T>(form);
            var sizeLocation = getFormSizeAndLocation(formName);
            if (sizeLocation != null)
            {
                if (sizeLocation.IsMaximized)
                {
                    setFormPropertyValue<int>(form, "WindowState", FormStateMaximized);
                }
                else
                {
                    if (sizeLocation?.Width > 0 && sizeLocation.Height > 0)
                    {
                        setFormPropertyValue<Point>(form, "Location", new Point(sizeLocation.Left, sizeLocation.Top));
                        setFormPropertyValue<Size>(form, "Size", new Size(sizeLocation.Width, sizeLocation.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Reads straight from the file through an XPathNavigator, bypassing the cached text.
        /// Returns null when the file or the form's element is missing; absent attributes fall back
        /// to the false or 0 passed to GetNodeValue.
        /// </summary>
        private static SizeLocation getFormSizeAndLocation(string formName)
        {
            SizeLocation sizeLocation = null;

            if (File.Exists(_settingsFilePath))
            {
                XPathNavigator nav = XmlCommon.GetNavigatorFromFile(_settingsFilePath);

                // An absolute path from the root through the forms section to the Form element
                // whose name attribute equals formName, e.g. Form[@name='Editor'].
                string xpath = "//" + SettingSection.Settings.ToStringValue() + "/" + SettingSection.Forms.ToStringValue() + "/" + Setting.Form.ToStringValue() + "[@name='" + formName + "']";

                XPathNavigator navTo = nav.SelectSingleNode(xpath);

                if (navTo != null)
                {
                    bool isMaximized = XmlCommon.GetNodeValue(navTo, "@maximized", false);
                    if(isMaximized)
                    {
                        sizeLocation = SizeLocation.Maximized();
                    }
                    else
                    {
                        int width = XmlCommon.GetNodeValue(navTo, "@width", 0);
                        int height = XmlCommon.GetNodeValue(navTo, "@height", 0);
                        int left = XmlCommon.GetNodeValue(navTo, "@left", 0);
                        int top = XmlCommon.GetNodeValue(navTo, "@top", 0);

                        sizeLocation = SizeLocation.FromDimensions(width, height, left, top);
                    }
                }
            }

            return sizeLocation;
        }

        /// <summary>
        /// Removes the whole forms section, and with it every saved form record, and saves only if
        /// the section existed. Failures are logged, never thrown.
        /// </summary>
        public static void ClearSavedFormPositionInfo()
        {
            try
            {
                XmlDocument settingsDoc = getSettingsDoc();

                // getSimpleNode only looks the section up, so a missing section is not created
                // here.
                XmlNode formsNode = getSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.Forms.ToStringValue() });

                if (formsNode != null && formsNode.ParentNode != null)
                {
                    formsNode.ParentNode.RemoveChild(formsNode);

                    XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);
                }
            }
            catch (XmlException er)
            {
                Log.WriteException(er, "Design Center settings file XML is invalid.");
            }
            catch (Exception er)
            {
                Log.WriteException(er, "Unable to clear saved Design Center dialog settings.");
            }
        }

        /// <summary>
        /// Upgrade saved settings when running a new version.
        /// </summary>
        public static bool CheckVersion()
        {
            // The version compared with the one saved under General/ProductVersion.
            const string productVersion = "8.38.5";
            bool success = true;

            try
            {
                XmlDocument settingsDoc = getSettingsDoc();

                // The node is created in memory if it is absent. Its text is then empty, which
                // takes the else branch below.
                XmlNode productVersionNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.General.ToStringValue(), Setting.ProductVersion.ToStringValue() });

                if (!string.IsNullOrEmpty(productVersionNode.InnerText))
                {
                    // Version.Parse throws on a malformed saved value. The generic catch below
                    // logs it and returns false, leaving the saved value unchanged.
                    Version savedVersion = Version.Parse(productVersionNode.InnerText);
                    Version thisVersion = Version.Parse(productVersion);

                    // Here Version.CompareTo yields -1, 0 or 1. An older or a newer saved version
                    // both clear form positions, while an equal version just rewrites the same
                    // value.
                    switch (savedVersion.CompareTo(thisVersion))
                    {
                        // Saved version differs from this one, update saved value and clear saved form position info.
                        case -1:
                        case 1:
                            // Write runs first, so the document ClearSavedFormPositionInfo loads
                            // (from the refreshed cache or from the file) already holds the new
                            // version, and its save keeps that version.
                            Write(SettingSection.General, Setting.ProductVersion, productVersion);
                            ClearSavedFormPositionInfo();
                            break;

                        // Saved version is the same.
                        case 0:
                        default:
                            Write(SettingSection.General, Setting.ProductVersion, productVersion);
                            break;
                    }
                }
                else
                {
                    Write(SettingSection.General, Setting.ProductVersion, productVersion);
                }
            }
            catch (XmlException er)
            {
                Log.WriteException(er, "Design Center settings file XML is invalid.");

                success = false;
            }
            catch (Exception er)
            {
                Log.WriteException(er, "Unable to check product version.");

                success = false;
            }

            // True unless an exception was caught above.
            return success;
        }

        /// <summary>
        /// Missing elements are created only in memory, so an unset target site reads as an empty
        /// string without touching the file.
        /// </summary>
        private static string getDefaultTargetSiteName()
        {
            try
            {
                XmlDocument settingsDoc = getSettingsDoc();
                XmlNode targetSiteNameNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.PublishSettings.ToStringValue(), Setting.DefaultTargetSite.ToStringValue() });
                return targetSiteNameNode.InnerText;
            }
            catch (XmlException er)
            {
                throw new ArgumentException("Settings XML is invalid.", er);
            }
        }
        
        /// <summary>
        /// An empty value is replaced by True and saved at once, so the option defaults to on and
        /// the file records that default.
        /// </summary>
        private static bool shouldSaveSizeAndLocation()
        {
            try
            {
                XmlDocument settingsDoc = getSettingsDoc();
                XmlNode shouldSaveSizeAndLocationNode = getOrCreateSimpleNode(settingsDoc, "//" + SettingSection.Settings.ToStringValue(), new string[] { SettingSection.General.ToStringValue(), Setting.SaveLocationInfo.ToStringValue() });

                if (string.IsNullOrEmpty(shouldSaveSizeAndLocationNode.InnerText))
                {
                    shouldSaveSizeAndLocationNode.InnerText = bool.TrueString;
                    XmlCommon.WriteXmlToFile(_settingsFilePath, settingsDoc);
                }

                // Only text that IsEqualTo matches with bool.TrueString counts as on. Any other
                // text, such as False, turns saving off.
                return shouldSaveSizeAndLocationNode.InnerText.IsEqualTo(bool.TrueString);
            }
            catch (XmlException er)
            {
                throw new ArgumentException("Settings XML is invalid.", er);
            }
        }

        /// <summary>
        /// Creates the folder if needed and writes a standalone UTF-8 document holding only an
        /// empty root element, indented by two spaces. Every settings path starts from that root,
        /// and getOrCreateSimpleNodeImpl never creates it.
        /// </summary>
        private static void createSettingsXmlFile(string settingsFile)
        {
            string directory = Path.GetDirectoryName(settingsFile);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var writer = new XmlTextWriter(settingsFile, Encoding.UTF8);
            writer.WriteStartDocument(standalone: true);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;
            writer.WriteStartElement(SettingSection.Settings.ToStringValue());
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

		/// <summary>
		/// If the file is missing, it is created first and then read from disk, since its new
		/// content isn't in the cache. With useCache false the cache is skipped and the current
		/// file text is parsed; writers use this so that they change what is on disk.
		/// </summary>
		private static XmlDocument getSettingsDoc(bool useCache = true)
		{
			XmlDocument settingsDoc = new XmlDocument();

			if (!File.Exists(_settingsFilePath))
			{
                createSettingsXmlFile(_settingsFilePath);

				useCache = false;
			}

            try
            {
                if (useCache)
                {
                    settingsDoc.LoadXml(getSettingsXml());
                }
                else
                {
                    settingsDoc.LoadXml(File.ReadAllText(_settingsFilePath));
                }
            }
            catch (XmlException er)
            {
                // Parse errors leave this method as an ArgumentException wrapping the
                // XmlException.
                throw new ArgumentException("Settings XML is invalid.", er);
            }

			return settingsDoc;
		}

		/// <summary>
		/// Returns the cached text while the file's write time equals the stored stamp and the
		/// cache isn't empty. Otherwise it rereads the file and records its write time. Callers
		/// make sure the file exists first, since ReadAllText throws when it is missing.
		/// </summary>
		private static string getSettingsXml()
		{
			string settingsXml;

			if (File.GetLastWriteTime(_settingsFilePath) == _settingsFileLastModified && !string.IsNullOrEmpty(_settingsXml))
			{
				settingsXml = _settingsXml;
			}
			else
			{
				_settingsFileLastModified = File.GetLastWriteTime(_settingsFilePath);
				settingsXml = _settingsXml = File.ReadAllText(_settingsFilePath);
			}

			return settingsXml;
		}

		/// <summary>
		/// Returns the existing attribute or appends a new empty one, so the caller only has to set
		/// Value.
		/// </summary>
		private static XmlAttribute getOrCreateAttribute(XmlDocument doc, XmlNode node, string attribute)
		{
			XmlAttribute xmlAttribute = node.Attributes[attribute];
			if (xmlAttribute == null)
			{
				xmlAttribute = doc.CreateAttribute(attribute);
				node.Attributes.Append(xmlAttribute);
			}
			return xmlAttribute;
		}

		/// <summary>
		/// Looks for an element carrying attribute=value at the end of the path and returns the
		/// first match. Otherwise it creates that element with the attribute set, adding any
		/// missing parent elements without attributes.
		/// </summary>
		private static XmlNode getOrCreateSimpleNodeByAttribute(XmlDocument doc, string rootXpath, string[] createableNodes, string attribute, string value)
		{
			string xpath = makeXpath(rootXpath, 0, createableNodes.Length - 1, createableNodes, attribute, value);

			XmlNodeList settingNodes = doc.SelectNodes(xpath);
			if (settingNodes == null || settingNodes.Count == 0)
			{
				XmlNode node = getOrCreateSimpleNodeImpl(doc, rootXpath, 0, createableNodes.Length - 1, createableNodes, false, attribute, value);
				
				return node;
			}
			else
			{
				return settingNodes[0];
			}
		}

		/// <summary>
		/// Lookup only: returns null when any level is missing and creates nothing.
		/// </summary>
		private static XmlNode getSimpleNode(XmlDocument doc, string rootXpath, string[] nodes)
		{
			string xpath = makeXpath(rootXpath, 0, nodes.Length - 1, nodes);
			return doc.SelectSingleNode(xpath);
		}

		private static XmlNode getOrCreateSimpleNode(XmlDocument doc, string rootXpath, string[] createableNodes)
		{
			return getOrCreateSimpleNodeImpl(doc, rootXpath, 0, createableNodes.Length - 1, createableNodes, false, string.Empty, string.Empty);
		}

		/// <summary>
		/// Same as the overload above, except that forceFirstChild inserts each new element before
		/// the parent's existing children.
		/// </summary>
		private static XmlNode getOrCreateSimpleNode(XmlDocument doc, string rootXpath, string[] createableNodes, bool forceFirstChild)
		{
			return getOrCreateSimpleNodeImpl(doc, rootXpath, 0, createableNodes.Length - 1, createableNodes, forceFirstChild, string.Empty, string.Empty);
		}

		/// <summary>
		/// Recursive get-or-create. It tries the path root/nodes[startNode..endNode]; if that is
		/// absent, it recurses with endNode - 1 to get or create the parent, then adds
		/// nodes[endNode] under it. E.g. for [A, B] with only the root present, the first call
		/// misses and recurses to [A], which also misses and recurses to an empty range that finds
		/// the root. A is then appended to the root, and B to A. If the root itself is missing, the
		/// empty-range call returns null and nothing is created.
		/// </summary>
		private static XmlNode getOrCreateSimpleNodeImpl(XmlDocument doc, string rootXpath, int startNode, int endNode, string[] nodes, bool forceFirstChild, string attribute, string attributeValue)
		{
			string xpath = makeXpath(rootXpath, startNode, endNode, nodes, attribute, attributeValue);

			XmlNode node = doc.SelectSingleNode(xpath);
			// endNode < startNode means only the root is left, and the root is never created.
			if (node == null && endNode >= startNode)
			{
				XmlNode childNode = getOrCreateSimpleNodeImpl(doc, rootXpath, startNode, endNode - 1, nodes, forceFirstChild, string.Empty, string.Empty);
				if (childNode != null)
				{
					node = doc.CreateNode(XmlNodeType.Element, nodes[endNode], null);

					// attribute and attributeValue arrive only on the outermost call, because
					// recursive calls pass empty strings. Only the requested element gets the
					// attribute; its parents are plain elements.
					if (string.IsNullOrEmpty(attribute) && string.IsNullOrEmpty(attributeValue))
					{
						if (forceFirstChild && childNode.HasChildNodes)
						{
							childNode.InsertBefore(node, childNode.ChildNodes[0]);
						}
						else
						{
							childNode.AppendChild(node);
						}
					}
					else
					{
                        // The attributed element is always appended at the end, whatever
                        // forceFirstChild says.
                        XmlAttribute xmlAttribute = getOrCreateAttribute(doc, node, attribute);
                        xmlAttribute.Value = attributeValue;
                        node.Attributes.Append(xmlAttribute);
						childNode.AppendChild(node);
					}
				}
			}

			return node;
		}

		private static string makeXpath(string root, int start, int end, string[] nodes, string attribute = null, string value = null)
		{
			DelimitedString xpath = new DelimitedString("/");
			xpath.Append(root);
			for (int i = start; i <= end; i++)
			{
				xpath.Append(nodes[i]);
			}

			if (!string.IsNullOrEmpty(attribute) && !string.IsNullOrEmpty(value))
			{
				string attrib = "[@" + attribute + "='" + value + "']";

				return (xpath.ToString() + attrib);
			}
			else
			{
				return xpath.ToString();
			}
		}

		private static void logBadXmlException(XmlException er)
		{
			Log.WriteException(er, "Design Center settings file XML is invalid.");
		}

        /// <summary>
        /// These match the Normal, Minimized and Maximized values of FormWindowState.
        /// </summary>
        private const int FormStateNormal = 0;
        private const int FormStateMinimized = 1;
        private const int FormStateMaximized = 2;
    }

    /// <summary>
    /// Saved window state: either the maximized flag alone, or width, height, left and top. The
    /// private constructors leave the two factory methods as the only way to build one.
    /// </summary>
    public class SizeLocation
    {
        private SizeLocation() { }

        private SizeLocation(int width, int height, int left, int top)
        {
            Width = width;
            Height = height;
            Left = left;
            Top = top;
        }

        public static SizeLocation Maximized()
        {
            return new SizeLocation { IsMaximized = true };
        }

        public static SizeLocation FromDimensions(int width, int height, int left, int top)
        {
            return new SizeLocation(width, height, left, top);
        }

        /// <summary>
        /// Set only by Maximized(), whose instances have all dimensions 0. Instances from
        /// FromDimensions keep it false.
        /// </summary>
        public bool IsMaximized { get; private set; }

        public int Width { get; }
        public int Height { get; }
        public int Left { get; }
        public int Top { get; }
    }
}
