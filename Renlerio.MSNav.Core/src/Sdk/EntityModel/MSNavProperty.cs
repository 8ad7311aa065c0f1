using System;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    /// <summary>
    /// Abstraction over the underlying MSNav property. This class is an abstraction over MSNav properties in the underlying C/AL business code.
    /// </summary>
    [DebuggerDisplay("Nav Property: {Name}, Value: {Value}, Type: {Type}, State: {State}")]
    public class MSNavProperty
    {
        private object _value;
        private readonly object _originalValue;

        /// <summary>
        /// Initializes a new instance of <see cref="MSNavProperty"/>.
        /// </summary>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The initial value of the property.</param>
        public MSNavProperty(Type propertyType, string name, object value)
            : this(propertyType, name, value, MSNavPropertyState.New)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="MSNavProperty"/>.
        /// </summary>
        /// <param name="state">The state of the property.</param>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The initial value of the property.</param>
        internal MSNavProperty(Type propertyType, string name, object value, MSNavPropertyState state)
        {
            // Type must be assigned before Value, because the Value setter converts its input to
            // Type.
            Name = name;
            Type = propertyType;
            // Setting Value marks the property Modified, so State is assigned last to replace that
            // with the requested state.
            Value = value;
            // The original value is kept unconverted, and ResetProperty restores exactly this
            // object.
            _originalValue = value;
            State = state;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="MSNavProperty"/>.
        /// </summary>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="name">The name of the property.</param>
        private MSNavProperty(Type propertyType, string name)
        {
            // Value is left unset, so _value stays null and no conversion runs.
            Type = propertyType;
            Name = name;
            State = MSNavPropertyState.New;
            _originalValue = null;
        }

        /// <summary>
        /// Creates an instance of property only for test cases.
        /// </summary>
        /// <param name="propertyType">The type of the property.</param>
        /// <param name="name">The name of the property.</param>
        /// <returns><see cref="MSNavProperty"/> that is initialized with default values.</returns>
        internal static MSNavProperty CreateForTesting(Type propertyType, string name)
        {
            return new MSNavProperty(propertyType, name);
        }

        /// <summary>
        /// Gets or sets the name of the underlying Nav property.
        /// </summary>
        /// <value>The name of the underlying Nav property.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the underlying Nav property.
        /// </summary>
        /// <value>The value of the underlying Nav property.</value>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // A null input becomes the type's placeholder (for example an empty string for
                // string), and null for a value type throws.
                var newValue = convertValue(value, Type, Name);
                // This compares object references, so a newly boxed value type counts as a change
                // even when the number is equal.
                if (_value != newValue)
                {
                    _value = newValue;
                    State = MSNavPropertyState.Modified;
                }
            }
        }

        /// <summary>
        /// Converts the input object to the target type.
        /// </summary>
        /// <param name="input">The input object.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="targetPropName"></param>
        /// <returns></returns>
        private static object convertValue(object input, Type targetType, string targetPropName)
        {
            object returnValue = null;

            if (input == null)
            {
                // A null is refused for any value type, including those getNullValueForType maps
                // to a default.
                if (targetType.IsValueType)
                    throw new InvalidOperationException($"The property type is a value type. Null values are not allowed. Property name: {targetPropName}");
                returnValue = getNullValueForType(targetType);
            }
            else
            {
                var inputValueType = input.GetType();

                // Enum targets are checked first, so strings and integers both go through
                // convertEnumValue.
                if (targetType.IsEnum)
                {
                    returnValue = convertEnumValue(input, targetType);
                }
                else if (targetType.IsAssignableFrom(inputValueType))
                {
                    returnValue = input;
                }
                else if (inputValueType.IsEnum)
                {
                    // An enum input for a non-enum target is turned into its underlying number and
                    // converted again to targetType.
                    returnValue = convertValue(Convert.ChangeType(input, Enum.GetUnderlyingType(inputValueType)), targetType, targetPropName);
                }
                else
                {
                    try
                    {
                        // For example, the string "12" becomes 12 when targetType is int, and a
                        // format failure is wrapped with the property name.
                        returnValue = Convert.ChangeType(input, targetType);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "Invalid property value. The value provided does not match the property type. Property name: {0}, Expected value type:{1}, actual type: {2}",
                                targetPropName, targetType.FullName,
                                input.GetType().FullName), ex);
                    }
                }
            }

            return returnValue;
        }

        private static object convertEnumValue(object input, Type enumType)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            object output = null;
            var enumUnderlyingType = Enum.GetUnderlyingType(enumType);
            var passed = false;

            //// Is the supplied value an enum value object then enum.ToObject() will work
            if (input.GetType() == enumUnderlyingType)
            {
                try
                {
                    output = Enum.ToObject(enumType, input);
                    passed = true;
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch { }
            }
            else
            {
                var inputString = input.ToString();
                //// If the suppplied value is a valid string for the enum then it will work

                try
                {
                    // A name such as "Open" is tried first, and Enum.Parse also accepts a numeric
                    // string.
                    output = Enum.Parse(enumType, inputString);
                    passed = true;
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch { }

                //// try to parse to an int and then convert that way
                int outputInt;
                // This integer fallback runs only when parsing the name failed.
                if (!passed && int.TryParse(inputString, out outputInt))
                {
                    try
                    {
                        output = Enum.ToObject(enumType, outputInt);
                        passed = true;
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
                    catch { }
                }
            }

            if (!passed)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "Unable to convert value \"{0}\" from type {1} to enum type {2}.  Valid values are:  {3},{4}.", input,
                        input.GetType(), enumType,
                        string.Join(",", Enum.GetNames(enumType).Select(v => string.Format("\"{0}\"", v))),
                        string.Join(",", Enum.GetValues(enumType).Cast<int>().Select(v => string.Format("\"{0}\"", v)))));
            }

            return output;
        }
        
        /// <summary>
        /// Gets the null representation value for the given type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The null representation value for the given type</returns>
        /// <remarks>
        /// Specifically, this methods converts a value type to it's default value (numerics to 0, DateTime to MinValue, Boolean to False), 
        /// while retaining nullable reference types as-is (null). Strings are converted to an empty string. 
        /// The value returned could be used to set a default value of an object property.
        /// </remarks>
        private static object getNullValueForType(Type type)
        {
            // The int, short and long targets all get a boxed int 0 here.
            if (type == typeof(string))
                return string.Empty;
            if (type == typeof(short) || type == typeof(Int64) || type == typeof(int))
                return 0;
            if (type == typeof(decimal))
                return (decimal)0;
            if (type == typeof(double))
                return (double)0;
            if (type == typeof(float))
                return (float)0;
            if (type == typeof(bool))
                return false;
            if (type == typeof(DateTime))
                return DateTime.MinValue;

            return null;
        }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        /// <value>The type of the property.</value>
        public Type Type { get; set; }

        /// <summary>
        /// Gets the state of the property.
        /// </summary>
        /// <value>The state of the property.</value>
        public MSNavPropertyState State { get; internal set; }

        /// <summary>
        /// Reassigns the value of property to its previously saved value and sets the property state to <see cref="MSNavPropertyState.Unchanged"/>
        /// </summary>
        public void ResetProperty()
        {
            // This sets the field directly, bypassing conversion and the Modified marking in the
            // Value setter.
            _value = _originalValue;
            State = MSNavPropertyState.Unchanged;
        }

        /// <summary>
        /// Sets the state of the property to <see cref="MSNavPropertyState.Modified"/> if it is meant to be saved to the underlying Nav entity.
        /// </summary>
        public void SetAsModified()
        {
            State = MSNavPropertyState.Modified;
        }
    }
}
