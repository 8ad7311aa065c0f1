/*
 * Reads and writes objects as XML by reflection, choosing a path by the kind of object. ReadXml
 * matches an element name to a type, then lets IXmlSerializable types read themselves, reads
 * ImagingObject types through their registered imaging properties, and fills any other type from
 * attributes through its public properties. WriteXml mirrors this: imaging properties become
 * attributes when they have a text form and Type.Property child elements otherwise, with the
 * content property written last and without a wrapper. Values pass through string conversions that
 * try inline script, ValueSerializer and TypeConverter attributes before built-in parsing. The
 * static constructor runs first, so every imaging property is registered before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
	public static class XmlUtil
	{
		static XmlUtil()
		{
			// do a pre-run on all the static constructors
			// to make sure that all dependency properties
			// get initialized so the serialization scheme 
			// can know all the imaging properties
			foreach (Type t in typeof (XmlUtil).Assembly.GetLoadableTypes().Where(
				x => typeof(ImagingObject).IsAssignableFrom(x)))
			{
				// Running each class constructor executes the static ImagingProperty.Register
				// fields, such as MaskProperty in the effects, before any property list is asked
				// for.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			}
		}

		/// <summary>
		/// The candidate types are this assembly's public, concrete types that are value types or
		/// have a parameterless constructor, followed by every core library type. Because the first
		/// name match wins, an assembly type shadows a core library type of the same name.
		/// </summary>
		public static object ReadXml(System.Xml.XmlReader reader)
		{
			Type[] asmTypes
				= Assembly.GetExecutingAssembly()
					.GetLoadableTypes()
					.Where(
						x => x.IsPublic &&
						     ! x.IsAbstract &&
						     (x.IsValueType ||
						      x.GetConstructors().Any(y => y.GetParameters().Length == 0)))
					.ToArray();


			// Core library types are added unfiltered, so elements such as <string> or <Double>
			// resolve through the case-insensitive name match.
			Type[] corlibTypes = Assembly.GetAssembly(typeof(object)).GetTypes();

			return ReadXml(reader, asmTypes.Concat(corlibTypes).ToArray());
		}

		/// <summary>
		/// Reads one element and its content and returns the object, or null when no type matches.
		/// The element name is compared case-insensitively with each type's name, then with its
		/// NameAttribute, and the first match in array order is used.
		/// </summary>
		public static object ReadXml(System.Xml.XmlReader reader, Type[] types)
		{
			// The start depth is kept so that an unknown element can be skipped back to this
			// level; the loop then passes over whitespace, declarations and other non-element
			// nodes.
			int d = reader.Depth;
			while (reader.NodeType != XmlNodeType.Element && reader.Read()) ;


			Type t = types.FirstOrDefault(
				delegate(Type x)
				{
					if (String.Equals(x.Name, reader.Name, StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}

					// NameAttribute, inherited ones included, lets a type be read under an element
					// name other than its own.
					NameAttribute nameAttr = x.GetCustomAttribute<NameAttribute>(true);
					if (nameAttr != null)
					{
						if (String.Equals(
							nameAttr.Name, reader.Name, StringComparison.InvariantCultureIgnoreCase))
						{
							return true;
						}
					}

					return false;
				});

			if (t == null)
			{
				// This means that we couldn't find the right type for a given xml element
				// Throwing an exception is the normal thing to do but we don't want to 
				// be that harsh. Instead what we'll do is pretend like nothing happened by
				// skipping any elements that are children of us... this will result in data
				// loss but at least we'll be able to gracefully continue.
				reader.Read();
				while (reader.Depth > d && reader.Read()) ;

				// Example: for <Foo><Bar/></Foo> at depth d, skipping stops on </Foo> at depth d,
				// which is consumed here so the caller sees the next node.
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					reader.Read();
				}
				return null;
			}

			object obj = null;

			// Checked before ImagingObject, so an imaging object that implements IXmlSerializable
			// reads itself and never reaches readDynamicObject; the reader is left wherever its
			// ReadXml puts it.
			if (typeof(IXmlSerializable).IsAssignableFrom(t))
			{
				obj = Activator.CreateInstance(t);

				((IXmlSerializable)obj).ReadXml(reader);
				return obj;
			}
			
			if (typeof(ImagingObject).IsAssignableFrom(t))
			{
				obj = Activator.CreateInstance(t);
				// Dynamic objects should interpret its xml in a very different way
				readDynamicObject(reader, (ImagingObject)obj, types);
			}		

			// Only non-imaging types get here, since the imaging branch always assigns obj.
			if (obj == null)
			{
				// normal object, use old fashioned deserialization (all properties are simple)
				obj = readObject(reader, t, types);
			}

			// If the reader didn't move past the current node, advance it
			if (reader.NodeType != XmlNodeType.Element)
			{
				reader.Read();
			}
			return obj;
		}

		/// <summary>
		/// Writes obj as one element named by its type or its NameAttribute; obj must not be null
		/// because its type is read. IXmlSerializable objects write everything, including any
		/// wrapping element. An ImagingObject with no property list falls back to the plain
		/// public-property path.
		/// </summary>
		public static void WriteXml(System.Xml.XmlWriter writer, object obj)
		{
			// If this object supports XmlSerialization we'll assume it's a custom object and
			// let it take care of writing its xml properly
			if (obj is IXmlSerializable)
			{
				((IXmlSerializable)obj).WriteXml(writer);
				return;
			}

			Type t = obj.GetType();
			string elemName = t.Name;
			NameAttribute nameAttribute = t.GetCustomAttribute<NameAttribute>(true);
			if (nameAttribute != null)
			{
				elemName = nameAttribute.Name;
			}

			writer.WriteStartElement(elemName);

			if (obj is ImagingObject &&
				writeDynamicObject(writer, (ImagingObject)obj))
			{
				writer.WriteEndElement();
				return;
			}

			// Plain objects put their public properties into attributes; a string or a type with
			// no public instance properties is written as the element's text instead.
			writeObject(writer, obj);


			// End MyObject
			writer.WriteEndElement();
		}


		// Static methods gathered from ObjectConverter to determine intent of types
		// Easier to have the logic here than in the ObjectConverter (because token
		// will be serialized next... which is not what we want)
		static private object stringToValue(string stringValue, Type propertyType, bool scriptSupportDisabled)
		{
			// This is uber hack to ensure that script always gets evaluated when 
			// trying to reconstruct the value from string.. not sure if there's a better
			// way to bypass all the standard .NET type converters for serializing pixel/color..
			// but doing this unfortunately bypasses other possibly useful converters
			if (!scriptSupportDisabled)
			{
				// Unless the property's metadata turns script support off, this check runs before
				// every typed conversion, so any text the script serializer accepts becomes a
				// script value even for typed properties.
				InlineScriptValueSerializer scriptSerializer = new InlineScriptValueSerializer();
				if (scriptSerializer.CanConvertFromString(stringValue))
				{
					return scriptSerializer.ConvertFromString(stringValue);
				}
			}

			// ValueSerializer attributes on the property type, inherited ones included, are tried
			// in order, and the first serializer that accepts the text decides the value.
			foreach (ValueSerializerAttribute attr in propertyType.GetCustomAttributes<ValueSerializerAttribute>(true))
			{
				if (attr != null)
				{
					var serializer = (ValueSerializer)Activator.CreateInstance(attr.ValueSerializerType);
					if (serializer.CanConvertFromString(stringValue))
					{
						return serializer.ConvertFromString(stringValue);
					}
				}
			}

			// This custom check for TypeConverters is needed to workaround the fact that
			// Type.GetTypeConverter() will actually not work on the base of a variable but
			// on the actual type at runtime.. that's why we can't do certain types like strings
			// which can have many names but all get converted back to the base (ex: string dpn = "Dockpanel"; string as dock panel)
			TypeConverterAttribute convAttr = propertyType.GetCustomAttribute<TypeConverterAttribute>(true);
			if (convAttr != null)
			{
				// Type.GetType resolves the converter from its assembly-qualified name, or from a
				// bare name in this assembly or the core library; when it is not found, this step
				// is skipped.
				Type convType = Type.GetType(convAttr.ConverterTypeName);

				if (convType != null)
				{
					TypeConverter conv = null;
					var convTypeCtors = convType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

					// A parameterless constructor, public or not, is preferred; otherwise a
					// one-parameter constructor is called with the property type.
					if (convTypeCtors.Any(x => x.GetParameters().Length == 0))
					{
						conv = (TypeConverter)Activator.CreateInstance(convType);
					}
					else if (convTypeCtors.Any(x => x.GetParameters().Length == 1))
					{
						conv = (TypeConverter)Activator.CreateInstance(convType, propertyType);
					}

					if (conv != null && conv.CanConvertFrom(typeof(string)))
					{
						return conv.ConvertFromString(stringValue);
					}
				}
			}

			// Strings are returned as given, but only after the serializers and converters above
			// have declined them.
			if (typeof(string).IsAssignableFrom(propertyType))
			{
				return stringValue;
			}

			// For value types, enums parse by name or number, the literal Auto maps to NaN for
			// double, the reverse of valueToString, and everything else goes through
			// Convert.ChangeType with the current culture. Text that cannot be parsed throws here
			// rather than returning null.
			if (propertyType.IsValueType)
			{
				if (propertyType.IsEnum)
				{
					return Enum.Parse(propertyType, stringValue);
				}

				if (propertyType == typeof(double))
				{
					if (String.Equals(stringValue, "Auto"))
					{
						return double.NaN;
					}
				}

				return Convert.ChangeType(stringValue, propertyType);
			}

			// For reference types without a converter, the text is guessed to be a number and then
			// a boolean: "2" becomes the double 2.0 and "true" the boolean true, whatever the
			// property type. Other text is kept as a string only for properties typed object and
			// otherwise yields null.
			if (stringValue != null)
			{
				double doubleValue;
				if (double.TryParse(stringValue, out doubleValue))
				{
					return doubleValue;
				}

				bool boolValue;
				if (bool.TryParse(stringValue, out boolValue))
				{
					return boolValue;
				}

				if (propertyType == typeof(object))
				{
					return stringValue;
				}
			}

			

			// nothing came of 
			// this.. we'll result to manual deduction...
			return null;
		}

		static private object stringToValue(string obj, Type propertyType, Type actualType, bool scriptSupportDisabled)
		{
			if (obj != null && obj.GetType().IsInstanceOfType(propertyType))
			{
				return obj;
			}

			object val = stringToValue(obj, propertyType, scriptSupportDisabled);
			if (val == null && actualType != null)
			{
				return stringToValue(obj, actualType, scriptSupportDisabled);
			}

			return val;
		}

		/// <summary>
		/// Returns the text form of obj, or null when no rule applies, which writeDynamicObject
		/// takes as a sign to write the value as an element. ValueSerializer attributes on the
		/// declared type are tried before those on the runtime type, and the first one that accepts
		/// obj wins.
		/// </summary>
		static private string valueToString(object obj, Type propertyType)
		{
			var attrs = propertyType.GetCustomAttributes<ValueSerializerAttribute>(true).ToList();
			if (obj != null)
			{
				attrs.AddRange(obj.GetType().GetCustomAttributes<ValueSerializerAttribute>(true));
			}

			foreach (ValueSerializerAttribute attr in attrs)
			{
				var serializer = (ValueSerializer)Activator.CreateInstance(attr.ValueSerializerType);
				if (serializer.CanConvertToString(obj))
				{
					return serializer.ConvertToString(obj);
				}
			}


			// This custom check for TypeConverters is needed to workaround the fact that
			// Type.GetTypeConverter() will actually not work on the base of a variable but
			// on the actual type at runtime.. that's why we can't do certain types like strings
			// which can have many names but all get converted back to the base (ex: string dpn = "Dockpanel"; string as dock panel)
			TypeConverterAttribute convAttr = propertyType.GetCustomAttribute<TypeConverterAttribute>(true);
			// Same converter lookup and constructor choice as in stringToValue, here converting to
			// text.
			if (convAttr != null)
			{
				Type convType = Type.GetType(convAttr.ConverterTypeName);

				if (convType != null)
				{
					TypeConverter conv = null;
					var convTypeCtors = convType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

					if (convTypeCtors.Any(x => x.GetParameters().Length == 0))
					{
						conv = (TypeConverter)Activator.CreateInstance(convType);
					}
					else if (convTypeCtors.Any(x => x.GetParameters().Length == 1))
					{
						conv = (TypeConverter)Activator.CreateInstance(convType, propertyType);
					}

					if (conv != null && conv.CanConvertTo(typeof(string)))
					{
						return conv.ConvertToString(obj);
					}
				}
			}

			// A NaN double is written as Auto so that stringToValue maps it back to NaN; other
			// values use Convert.ToString, which formats with the current culture.
			if (propertyType.IsValueType && 
				obj != null && obj.GetType().IsValueType)
			{
				if (propertyType == typeof(double))
				{
					if (obj is double && Double.IsNaN((double)obj))
					{
						return "Auto";
					}
				}

				return Convert.ToString(obj);
			}


			// A string or boxed value held by a reference-typed property, such as one typed
			// object, falls back to ToString; any other object yields null.
			if (obj != null)
			{
				if (obj.GetType().IsValueType || obj is string)
				{
					return obj.ToString();
				}
			}

			// could not catch data type
			// with manual deduction..
			return null;
		}

		/// <summary>
		/// Strings pass straight through. An enum held by a property whose type is not an enum
		/// yields null, so writeDynamicObject writes it as an element named after the enum type,
		/// which readObject then parses back into that enum.
		/// </summary>
		static private string valueToString(object obj, Type propertyType, Type actualType)
		{
			if (obj is string )
			{
				return (string)obj;
			}
			
			if ( obj is Enum && ! typeof(Enum).IsAssignableFrom(propertyType))
			{
				return null;
			}

			return valueToString(obj, propertyType);
		}
		//-----------------------------

		//-----------------
		// XmlReading support
		//-----------------
		static private void readDynamicObject(
			System.Xml.XmlReader reader,
			ImagingObject imagingObj,
			Type[] types)
		{
			string ownerTypeName;
			string propertyName;

			// Property lookup tries the object's own properties by exact, case-sensitive name,
			// then the properties registered for the Owner part of a dotted name. With no property
			// list nothing is read, and the reader stays on the start tag.
			var imagingObjectProperties = ImagingObject.GetProperties(imagingObj);
			if (imagingObjectProperties == null)
			{
				return;
			}

			ImagingProperty prop;

			// startDepth is the element's own depth; its property and content children sit at
			// startDepth + 1 and items inside a property element at startDepth + 2.
			int startDepth = reader.Depth;
			string ownerName;
			string elementTypeName;
			// elementTypeName is the last dotted part of this element's name; the loop test uses
			// it to recognise property elements of this type.
			getOwnerPropertyName(reader, out ownerName, out elementTypeName);

			// IsEmptyElement has to be read on the element itself, because it is false once the
			// reader moves onto an attribute.
			bool isEmpty = reader.IsEmptyElement;
			if (reader.MoveToFirstAttribute())
			{
				do
				{
					Type ownerType = null;
					// An attribute named Owner.Property, as written for attached properties, is
					// split so that the owner type can supply the property.
					getOwnerPropertyName(reader, out ownerTypeName, out propertyName);
					if (ownerTypeName != null)
					{
						ownerType = types.FirstOrDefault(x => String.Equals(x.Name, ownerTypeName, StringComparison.InvariantCultureIgnoreCase));
					}

					prop = imagingObjectProperties.FirstOrDefault(x => String.Equals(x.Name, propertyName));
					if (prop == null && ownerType != null)
					{
						prop = ImagingProperty.GetPropertiesForOwner(ownerType, true).FirstOrDefault(x => String.Equals(x.Name, propertyName));
					}

					if (prop != null )
					{
						bool scriptSupportDisabled = prop.Metadata != null && (prop.Metadata.Flags & ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled) == ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled;
						object val = stringToValue(reader.Value, prop.PropertyType, scriptSupportDisabled);
						// Text that stringToValue cannot convert sets the property to null.
						imagingObj.SetValue(prop, val);
					}
				}
				while (reader.MoveToNextAttribute());
			}
			// Leaves the attributes and moves to the first child node, or past the tag when the
			// element is empty.
			reader.Read();

			// An empty element, or one whose next node is already its end tag, has no further
			// content to read.
			if (isEmpty)
			{
				return;
			}
			
			if (reader.NodeType == XmlNodeType.EndElement)
			{
				return;
			}

			// Normal case:
			// We could either be on an element or a text node (ex: line shape points or path segment command), so leave the reader as is
			// Special case:
			// Read 1 node and check if we are on an element, if we are don't treat it like a text node
			if (reader.NodeType == XmlNodeType.Element || 
				reader.NodeType == XmlNodeType.Text 
				|| (reader.Read() && reader.NodeType == XmlNodeType.Element))
			{
				do
				{
					if (reader.NodeType == XmlNodeType.Element ||
						reader.NodeType == XmlNodeType.Text)
					{
						// ContentPropertyAttribute names the property that receives child nodes
						// which are not written as Type.Property elements.
						ContentPropertyAttribute contentPropertyAttr =
							imagingObj.GetType().GetCustomAttribute<ContentPropertyAttribute>();
						bool wasContentPropertyAttr = false;


						// Check if this how the node was written (ex: <Shape.Fill> vs. <Fill>)
						getOwnerPropertyName(reader, out ownerTypeName, out propertyName);
						Type ownerType = null;
						if (ownerTypeName != null)
						{
							ownerType = types.FirstOrDefault(x => String.Equals(x.Name, ownerTypeName, StringComparison.InvariantCultureIgnoreCase));
						}

						// We're not a content property element
						if (contentPropertyAttr == null ||	// we don't have a special "Content" property
							! String.Equals(propertyName, contentPropertyAttr.Name)) // we don't have this as a content property (ex: Microsoft.Label => Content = "mychildstuff")
						{
							prop = imagingObjectProperties.FirstOrDefault(
								x => String.Equals(x.Name, propertyName));
						}
						else
						{
							prop = null;
						}
						// Attached properties written as Owner.Property are found among the owner
						// type's registered properties.
						if (prop == null && ownerType != null)
						{
							prop = ImagingProperty.GetPropertiesForOwner(ownerType, true).FirstOrDefault(
								x => String.Equals(x.Name, propertyName));
						}

						// We didn't find the property, and it does have a
						// special "Content" property, so point to it
						if (prop == null)
						{
							// A node that matches no property, such as text or an item element,
							// goes to the content property without moving the reader, so the node
							// itself is read as the value.
							if(contentPropertyAttr != null)
							{
								prop = imagingObjectProperties.FirstOrDefault(
									x => String.Equals(x.Name, contentPropertyAttr.Name));
								wasContentPropertyAttr = true;
							}
						}
						else
						{
							// move to the next element
							reader.Read();
						}


						if (prop != null)
						{
							// Serializable property types read themselves: a read-only property's
							// existing value is filled in place, and otherwise a new instance is
							// created and assigned.
							if (typeof(IXmlSerializable).IsAssignableFrom(prop.PropertyType))
							{
								IXmlSerializable value = null;
								if (prop.IsReadOnly)
								{
									value = (IXmlSerializable)imagingObj.GetValue(prop);
								}
								else
								{
									value = (IXmlSerializable)Activator.CreateInstance(prop.PropertyType);
								}

								value.ReadXml(reader);

								// Some ReadXml implementations manually move the reader forward,
								// which makes it look like the reader did not move in this case
								if (reader.NodeType != XmlNodeType.Element)
								{
									reader.Read();
								}

								// Don't set the value if it is readonly
								if (prop.IsReadOnly)
								{
									// continue goes straight to the loop test, so ownerTypeName
									// there still holds the names from this property's node, not
									// from the current node.
									continue;
								}

								imagingObj.SetValue(prop, value);
								continue;
							}


							// Collections other than string are filled by reading each item
							// element with ReadXml and calling the collection's Add method through
							// reflection.
							if (typeof(IEnumerable).IsAssignableFrom(prop.PropertyType) &&
								prop.PropertyType != typeof(string))
							{
								IEnumerable value = (IEnumerable)imagingObj.GetValue(prop);
								bool setValue = false;
								bool needFinalElemToArray = false;
								bool wroteItems = false;


								// Has a null ctor - add to the objects you already got from the Get...
								if (prop.PropertyType.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Any(y => y.GetParameters().Length == 0))
								{
									if (value == null)
									{
										value = (IEnumerable)Activator.CreateInstance(prop.PropertyType, true);
										setValue = true;
									}
								}
								else
								{
									// Need to create new (no 0 ctors), can't be array, probably a collection that takes a collection..
									if (!prop.PropertyType.IsArray)
									{
										if (value == null)
										{
											value = (IEnumerable)Activator.CreateInstance(prop.PropertyType);
										}
									}
									else
									{
										// We need to set the new values to an ArrayList to resolve it, because arrays are fixed-size
										value = (IEnumerable)new ArrayList();
										needFinalElemToArray = true;
									}
									setValue = true;
								}

								//--------
								// Add method might not be implemented.. if not we set the 
								// value before reading else we wouldn't know the actual 
								// type for certain items..
								MethodInfo addMethod = value.GetType().GetMethod("Add");

								// Items are read while the reader stays on elements at startDepth
								// + 2. Example: in <Path><Path.Items><A/><B/></Path.Items></Path>
								// with Path at depth 0, A and B are at depth 2 and both are added.
								do
								{
									object innerObj = ReadXml(reader, types);

									// An item whose element matched no type comes back null and is
									// dropped; without an Add method nothing is added.
									if (innerObj != null && addMethod != null)
									{
										addMethod.Invoke(value, new object[] { innerObj });
										wroteItems = true;
									}
								} while (reader.NodeType == XmlNodeType.Element && reader.Depth == (startDepth + 2));

								// If we got values, were a collection type, and were not readonly, set it
								if (wroteItems && setValue && 
									!prop.IsReadOnly)
								{
									// Only newly created collections are assigned, since an
									// existing instance was filled in place. For arrays, the
									// ArrayList items are copied in order into an array of the
									// element type, so three items read for a double[] property
									// give a double[3].
									if (needFinalElemToArray)
									{
										// Build result Array
										Object[] objVals = ((ArrayList)value).ToArray();
										Array realArray = Array.CreateInstance(prop.PropertyType.GetElementType(), objVals.Length);
										int cur = 0;
										foreach (object val in value)
										{
											realArray.SetValue(val, cur);
											cur = cur + 1;
										}
										value = realArray;
									}

									imagingObj.SetValue(prop, value);
								}
								
								// ugly: again being bitten by XML moving in a way which logically doesn't
								// make sense.. local fix for content property arrays
								if (! wasContentPropertyAttr &&
									reader.NodeType == XmlNodeType.EndElement &&
									String.Equals(reader.Name, ownerTypeName + "." + propertyName))
								{
									// Consumes the property element's end tag, such as
									// </Path.Items>, so the loop continues with the next sibling.
									reader.Read();
								}

								continue;
							}

							// For writable properties, text content is converted like an attribute
							// value, and an element is read as a nested object whose result, null
							// included, is assigned.
							if (!prop.IsReadOnly)
							{
								// If this is simple text
								if (reader.NodeType == XmlNodeType.Text)
								{
									bool scriptSupportDisabled = prop.Metadata != null && (prop.Metadata.Flags & ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled) == ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled;

									imagingObj.SetValue(prop, stringToValue(reader.Value, prop.PropertyType, scriptSupportDisabled));
									reader.Read();
								}
								else
								{
									// If it's an element, treat it like a normal object
									object val = ReadXml(reader, types);

									// Some of the objects read inside (ex: string) will not advance to the next element,
									// check for that and move the cursor ahead (all the other types will already be at next element)
									if (reader.NodeType != XmlNodeType.Element)
									{
										reader.Read();
									}

									imagingObj.SetValue(prop, val);
								}
							}
						}
						else
						{
							// A node that matches no property, on an object without a content
							// property, ends this object's reading and leaves the reader on that
							// node.
							return;
						}
					}


					// The loop goes on while the reader is not on an end tag and is either at
					// direct child depth or on a property element of this element's type, such as
					// Path.Fill under Path.
					getOwnerPropertyName(reader, out ownerTypeName, out propertyName);
				} while (reader.NodeType != XmlNodeType.EndElement &&
					(reader.Depth == startDepth + 1 || String.Equals(elementTypeName, ownerTypeName)));
			}
		}

		/// <summary>
		/// Builds a plain object from attribute names that exactly match its public properties,
		/// leaving child elements unread. A string or a type with no public instance properties is
		/// read from the element's text instead: &lt;Double&gt;2.5&lt;/Double&gt; reads the text
		/// 2.5, converts it, and leaves the reader on the end tag for ReadXml to pass.
		/// </summary>
		static private object readObject(System.Xml.XmlReader reader, Type objType, Type[] types)
		{
			object value = null;
			PropertyInfo[] props = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			if (props.Length == 0 || objType == typeof(string))
			{
				if (reader.NodeType == XmlNodeType.Text)
				{
					// <Concat>Hello World</Concat>
					// convert string and move next
					value = stringToValue(reader.Value, objType, scriptSupportDisabled:true);
					reader.Read();
				}
				else
				{	
					if (reader.Read())
					{
						// happens to me: <ConcatValue>, <string>Hello</string>, World
						// this is the case i cover here..
						// could be weird for other cases though.. doesn't this look odd:
						//		<Concat>
						//			<string>short</string>
						//			tag
						//		<Concat>
						value = stringToValue(reader.Value, objType, scriptSupportDisabled:true);
						reader.Read();
					}
				}

				// go-next
				return value;
			}
			

			// Normal object
			value = Activator.CreateInstance(objType);
			// Attributes
			if (reader.MoveToFirstAttribute())
			{
				PropertyInfo prop;
				do
				{
					string name = reader.Name;
					prop = props.FirstOrDefault(y => String.Equals(y.Name, name));
					if (prop != null)
					{
						// Script support is always off for plain objects.
						object propValue = stringToValue(reader.Value, prop.PropertyType, true);

						prop.SetValue(value, propValue);
					}
				} while (reader.MoveToNextAttribute());
			}
			// Moves off the start tag to the first child or next node, leaving any child elements
			// for the caller.
			reader.Read();

			return value;
		}
		//-----------------

		static private void getOwnerPropertyName(
			System.Xml.XmlReader reader,
			out string ownerTypeName,
			out string propertyName)
		{
			// Splits the current node's name on dots: Shape.Fill gives owner Shape and property
			// Fill, a plain Fill gives a null owner, and with more dots the owner is the first
			// part and the property the last.
			string[] s = reader.Name.Split(new char[]{'.'});
			if (s.Length >= 2)
			{
				ownerTypeName = s[0];
			}
			else
			{
				ownerTypeName = null;
			}

			propertyName = s[s.Length-1];
		}

		//-----------------
		// XmlWriting support
		//-----------------


		static private bool writeXmlContent(System.Xml.XmlWriter writer, object obj)
		{
			// Writes obj's text form as element content; writes nothing and returns false when
			// valueToString finds no text form.
			Type t = obj.GetType();

			string valueString =
				valueToString(obj, t);
			
			if (valueString != null)
			{
				writer.WriteString(valueString);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes a non-imaging object's content into an element that is already open: strings and
		/// types without public properties as text, otherwise each non-null public property with a
		/// text form as an attribute. Nested objects with no text form are left out.
		/// </summary>
		static private bool writeObject(System.Xml.XmlWriter writer, object obj)
		{
			Type t = obj.GetType();
			
			if (typeof (string).IsAssignableFrom(t))
			{
				writeXmlContent(writer, obj);
				return false;
			}


			// Get simple properties
			PropertyInfo[] props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			
			// There were no props, so there's no need to
			// create an element, no props, just 
			// supply the value as-is
			if (props.Length == 0)
			{
				writeXmlContent(writer, obj);
				return false;
			}

			// Write out our simple properties as attributes
			foreach (PropertyInfo y in props)
			{
				object child = y.GetValue(obj);
				if (child != null)
				{
					string s = valueToString(child, y.PropertyType, child.GetType());
					if (s != null)
					{
						writer.WriteAttributeString(y.Name, s);
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Writes an imaging object's properties into its open element in two passes: values with a
		/// text form go out first as attributes, because XmlWriter needs attributes before any
		/// child content, and the rest become child elements. Null values and values equal to the
		/// property default are not written at all.
		/// </summary>
		static private bool writeDynamicObject(System.Xml.XmlWriter writer, ImagingObject imagingObj)
		{
			Type t = imagingObj.GetType();

			// The properties list may come back null, in which case
			// serialization of the dynamic properties is skipped entirely
			var imagingProps = ImagingObject.GetProperties(imagingObj);
			if (imagingProps == null)
			{
				return false;
			}

			// props starts as a copy of all properties; whatever the attribute pass does not
			// remove is written as elements afterwards.
			List<ImagingProperty> props = new List<ImagingProperty>(
				imagingProps);

			// We're going to check for this special attribute
			// a content property will always be serialized as the contents of a tag, so:
			// <Label>
			//		Hello World
			// </Label>
			// vs. 
			// <Label Content="Hello World" />
			ContentPropertyAttribute contentPropertyAttr =
				t.GetCustomAttribute<ContentPropertyAttribute>();

			// Get the list of all out properties
			// Null and default values are skipped, simple values are written as attributes
			foreach (ImagingProperty prop in imagingProps)
			{
				object propVal = imagingObj.GetValueExpression(prop);
				if (propVal != null)
				{
					// Write simple properties as attributes
					if ( propVal.Equals(prop.DefaultValue))
					{
						// Default values are dropped, so on reading these properties keep their
						// default.
						props.Remove(prop);
					}
					else
					{
						// A string held by the content property skips the attribute pass, so it is
						// written later as inline text; every other value tries for an attribute.
						if ( !(propVal is string) ||
						        contentPropertyAttr == null ||
						        !String.Equals(contentPropertyAttr.Name, prop.Name))
						{
							// An imaging object in an object-typed property is written as an element, so it reads back as that
							// object (an inline script's text reads back as the script)
							string strValue = prop.PropertyType == typeof(object) && propVal is ImagingObject && !(propVal is Scripting.InlineScript) ? null
								: valueToString(propVal, prop.PropertyType, propVal.GetType());

							// A null text form leaves the property in props, so it is written as
							// an element instead.
							if (strValue != null)
							{
								string name = prop.Name;

								// If the property is not owned, it will not appear as "Shape.Fill" but
								// just "Fill", in order to reconstruct this in the design we need to
								// know the PropertyInfo, so write it as an attribute
								if (!prop.IsAttached)
								{
									writer.WriteAttributeString(name, strValue);
								}
								else
								{
									// Attached properties are prefixed with their owner type, as
									// in Shape.Fill, which readDynamicObject splits again to find
									// the owner's registered property.
									writer.WriteAttributeString(prop.OwnerType.Name + "." + name, strValue);
								}

								props.Remove(prop);
							}
						}
					}
				}
				else
				{
					props.Remove(prop);
				}
			}

			ImagingProperty contentProperty = null;
			// The remaining properties become child elements in list order, with the content
			// property held back so that its content follows every property element.
			foreach (ImagingProperty prop in props)
			{
				// Content property must be serialized last
				if (contentPropertyAttr != null && String.Equals(contentPropertyAttr.Name, prop.Name))
				{
					contentProperty = prop;
				}
				else
				{
					writeDynProp(writer, imagingObj, prop);
				}
			}

			// Do it last since we're inlining the value
			if (contentProperty != null)
			{
				writeDynProp(writer, imagingObj, contentProperty, true);
			}

			return true;
		}

		static private void writeDynProp(
			System.Xml.XmlWriter writer,
			ImagingObject imagingObj,
			ImagingProperty imagingProp,
			bool isContentProperty = false)
		{
			// Writes one property as a child element named after this object's type or its
			// NameAttribute and the property, as in Path.Data, or after the owner type for
			// attached properties; the content property gets no wrapper. Serializable values write
			// themselves, collections write each item as its own element, strings become text, and
			// anything else goes through WriteXml.
			Type t = imagingObj.GetType();
			string name = t.Name;
			NameAttribute nameAttribute = t.GetCustomAttribute<NameAttribute>(true);
			if (nameAttribute != null)
			{
				name = nameAttribute.Name;
			}

			var propVal = imagingObj.GetValueExpression(imagingProp);

			// From here on it gets pretty repetitive, trying to figure
			// out the right type of xml output that we want for the type

			string xmlName = imagingProp.Name;
			
			IXmlSerializable xmlSer = propVal as IXmlSerializable;
			IEnumerable enumVal =
				propVal is string ?
				null :
				propVal as IEnumerable;

			bool hasItemsForCollection = false;
			// check for collections that don't have
			// any items, they are "empty"
			if (enumVal != null)
			{
				// Peeks at the first item only to tell whether the collection is empty.
				var enumerator = enumVal.GetEnumerator();
				if (enumerator.MoveNext())
				{
					hasItemsForCollection = true;
				}
				enumerator.Reset();
			}

			// Detect the special IXmlSerializable
			// prop type.
			// we also check to make sure that if there's items
			// for this IXmlSerializable, that we write the element
			// xmlname otherwise we don't write the wrapping element
			// for collections
			if (xmlSer != null && (enumVal == null) |
				 hasItemsForCollection)
			{
				if (!isContentProperty)
				{
					if (!imagingProp.IsAttached)
					{
						writer.WriteStartElement(name + "." + xmlName);
					}
					else
					{
						writer.WriteStartElement(imagingProp.OwnerType.Name + "." + xmlName);
					}
				}

				xmlSer.WriteXml(writer);

				if (!isContentProperty)
				{
					writer.WriteEndElement();
				}
				return;
			}
			
			// An empty collection, serializable or not, ends here with nothing written, so on
			// reading the property keeps the value the object starts with.
			if (enumVal != null)
			{
				// If we've got items, write the collection, if not,
				// don't write anything. Empty collections are never written.
				if (hasItemsForCollection)
				{
					if (!isContentProperty)
					{
						if (!imagingProp.IsAttached)
						{
							writer.WriteStartElement(name + "." + xmlName);
						}
						else
						{
							writer.WriteStartElement(imagingProp.OwnerType.Name + "." + xmlName);
						}
					}

					// Each item becomes its own element, so two items give
					// <Path.Items><A/><B/></Path.Items>, which readDynamicObject's item loop reads
					// back at startDepth + 2.
					foreach (object obj in enumVal)
					{
						XmlUtil.WriteXml(writer, obj);
					}

					if (!isContentProperty)
					{
						writer.WriteEndElement();
					}
				}
				return;
			}


			if (!isContentProperty)
			{
				if (!imagingProp.IsAttached)
				{
					writer.WriteStartElement(name + "." + xmlName);
				}
				else
				{
					writer.WriteStartElement(imagingProp.OwnerType.Name + "." + xmlName);
				}
			}


			// Object Type must be one of the following:
			// String, ValueType, or something that we can handle without it
			// being deemed be "XmlSerializable"
			if (propVal is string)
			{
				// A string is written as bare text with no type element, so on reading it comes
				// back through the text branch for that property.
				writer.WriteString((string)propVal);
			}
			else
			{
				// Other values get their own element, named after their type, nested inside the
				// property element; ReadXml matches that name back to the type.
				XmlUtil.WriteXml(writer, propVal);
			}

			if (!isContentProperty)
			{
				writer.WriteEndElement();
			}
		}
	}
}
