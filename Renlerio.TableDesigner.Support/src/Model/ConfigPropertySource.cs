/*
 * Describes where a configuration property's value comes from: a source type plus a fixed
 * three-slot array of string values. Create turns a type name into the matching class; list
 * sources expose slot 0 as ListName and formula sources expose it as FormulaName. The None, System
 * and Context singletons carry only a type and three null values. RetrieveDetails is a hook that
 * only the formula subtype fills in, loading FormulaText through a provider.
 */
using System;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.MPC.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigPropertySource
    {
        /// <summary>
        /// Always three elements; index 0 backs ListName and FormulaName.
        /// </summary>
        protected string[] SourceValues;

        #region Singleton implementations

        /// <summary>
        /// Built through the private constructor, which is the only one that accepts None.
        /// </summary>
        public static ConfigPropertySource None { get; } = new ConfigPropertySource(ConfigPropertySourceType.None);

        public static ConfigPropertySource System { get; } = new ConfigPropertySource(ConfigPropertySourceType.System_EmptyValue);

        public static ConfigPropertySource Context { get; } = new ConfigPropertySource(ConfigPropertySourceType.Context_EmptyValue);

        #endregion

        public ConfigPropertySourceType SourceType { get; private set; }

        #region Construction

        /// <summary>
        /// Rejecting None here means the None singleton is the only None source that the public
        /// paths can produce.
        /// </summary>
        protected ConfigPropertySource(ConfigPropertySourceType sourceType, string sourceValue1, string sourceValue2, string sourceValue3)
        {
            if (sourceType == ConfigPropertySourceType.None)
            {
                throw new ArgumentException("Instantiation with sourceType None is not allowed; use static None instance instead.", nameof(sourceType));
            }

            SourceType = sourceType;
            SourceValues = new[] { sourceValue1, sourceValue2, sourceValue3 };
        }

        private ConfigPropertySource(ConfigPropertySourceType sourceType)
        {
            SourceType = sourceType;
            SourceValues = new string[3];
        }

        /// <summary>
        /// Copies the three values into a new array through the protected constructor, so copying a
        /// None source would throw; Clone avoids this by returning None directly.
        /// </summary>
        private ConfigPropertySource(ConfigPropertySource obj) : this(obj.SourceType, obj.SourceValues[0], obj.SourceValues[1], obj.SourceValues[2])
        {
        }

        #endregion

        #region ConfigPropertySource methods

        public static ConfigPropertySource Create(string sourceTypeStr, string sourceValue1 = null, string sourceValue2 = null, string sourceValue3 = null)
        {
            // If the string resolves to None, the switch reaches its default branch and the
            // protected constructor throws ArgumentException.
            ConfigPropertySourceType sourceType = sourceTypeStr.ToEnumValue(ConfigPropertySourceType.None, true);

            switch (sourceType)
            {
                // Only List_Value and the two formula types get a subclass; every other type
                // becomes a plain ConfigPropertySource.
                case ConfigPropertySourceType.List_Value:
                    return new ConfigPropertyListSource(sourceType, sourceValue1, sourceValue2, sourceValue3);
                case ConfigPropertySourceType.Formula_Scalar:
                case ConfigPropertySourceType.Formula_LineWrap:
                    return new ConfigPropertyFormulaSource(sourceType, sourceValue1, sourceValue2, sourceValue3);
                default:
                    return new ConfigPropertySource(sourceType, sourceValue1, sourceValue2, sourceValue3);
            }
        }

        /// <summary>
        /// Does nothing for plain and list sources; the formula subtype overrides it.
        /// </summary>
        public virtual void RetrieveDetails(ConfigTableProviderBase provider)
        {
        }

        /// <summary>
        /// Always returns the base type, so a list or formula source loses its subtype and its
        /// FormulaText; SourceValues gets a new array, except that None returns the shared instance.
        /// </summary>
        public ConfigPropertySource Clone()
        {
            return SourceType == ConfigPropertySourceType.None ? None : new ConfigPropertySource(this);
        }

        #endregion
    }

    public sealed class ConfigPropertyListSource : ConfigPropertySource
    {
        internal ConfigPropertyListSource(ConfigPropertySourceType sourceType, string sourceValue1, string sourceValue2, string sourceValue3) : base(sourceType, sourceValue1, sourceValue2, sourceValue3)
        {
        }

        #region ListName property

        public string ListName
        {
            get { return SourceValues[0]; }
            set { SourceValues[0] = value; }
        }

        #endregion
    }

    public sealed class ConfigPropertyFormulaSource : ConfigPropertySource
    {
        internal ConfigPropertyFormulaSource(ConfigPropertySourceType sourceType, string sourceValue1, string sourceValue2, string sourceValue3) : base(sourceType, sourceValue1, sourceValue2, sourceValue3)
        {
        }

        #region FormulaName property

        public string FormulaName
        {
            get { return SourceValues[0]; }
            set { SourceValues[0] = value; }
        }

        #endregion

        #region FormulaText property

        public string FormulaText { get; private set; }

        #endregion

        #region Methods

        public override void RetrieveDetails(ConfigTableProviderBase provider)
        {
            // Thrown before the provider is called, so FormulaText keeps its previous value.
            if (string.IsNullOrEmpty(FormulaName))
            {
                throw new ArgumentException("The selected property does not have a backing formula.");
            }

            FormulaText = provider.GetConfigFormula(FormulaName).FormulaText;
        }

        #endregion
    }
}
