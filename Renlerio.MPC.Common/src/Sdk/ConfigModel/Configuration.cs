/*
 * Models one product configuration: an identity and revision header, dated fields, a price, and
 * three keyed collections of labels, host headers and categories. Categories own options, options
 * own selections, and a selection can hold a child Configuration that points back to it through
 * ParentSelection. Each Add method checks the key, builds the item and stores it under that key,
 * while the Try, Has and Get lookups only read. Most members appear twice, once typed as concrete
 * classes for building and once through IConfiguration explicit implementations for read-only
 * consumers.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public sealed class Configuration : IConfiguration, IConfigurationReadWrite
    {
        /// <summary>
        /// Sentinel Id for a configuration not yet stored, checked by IsNew.
        /// </summary>
        public const int NewConfigId = -1;
        /// <summary>
        /// Sentinel Revision for a configuration that has no revision yet.
        /// </summary>
        public const int NoRevision = -1;

        private readonly KeyedList<Label> _labels;
        private readonly KeyedList<Category> _categories;
        private readonly KeyedList<ConfigurationHostHeader> _hostHeaders;

        public string ForwardState { get; set; } = "";

        /// <summary>
        /// Every configuration starts as new and unrevised, with no parent selection and empty
        /// collections.
        /// </summary>
        public Configuration(ConfigurationSpec spec = ConfigurationSpec.None)
        {
            Spec = spec;
            Id = NewConfigId;
            Revision = NoRevision;
            // CreatedOn and CalcConfigurationDate get the same value, passed through Round with a
            // one-second span.
            var now = DateTime.UtcNow.Round(new TimeSpan(0, 0, 1));
            CreatedOn = now;
            CalcConfigurationDate = now;
            UserConfigurationDate = null;
            ParentSelection = null;

            _labels = new KeyedList<Label>();
            _categories = new KeyedList<Category>();
            _hostHeaders = new KeyedList<ConfigurationHostHeader>();
        }

        /// <summary>
        /// Only CreateChildConfiguration calls this constructor, so it is the one path that sets
        /// ParentSelection and makes a configuration a child.
        /// </summary>
        private Configuration(ConfigurationSpec spec, Selection parentSelection) : this(spec)
        {
            ParentSelection = parentSelection;
        }

        /// <summary>
        /// Builds a child configuration under a selection. The child takes its Spec from the
        /// configuration that owns the parent selection, found by walking Selection to Option to
        /// Category to Config, so every link in that chain must be set.
        /// </summary>
        public static Configuration CreateChildConfiguration(Selection parentSelection)
        {
            if (parentSelection == null)
                throw new ArgumentNullException(nameof(parentSelection), "Unable to create a child configuration without a specified parent Selection.");

            var ccsSpec = parentSelection.Option.Category.Config.Spec;
            return new Configuration(ccsSpec, parentSelection);
        }

        /// <summary>
        /// Returns null for an unknown id, which the null-based Try and Get wrappers below depend
        /// on.
        /// </summary>
        private Category getCategory(string categoryId)
        {
            return _categories.TryGetValue(categoryId, out var category) ? category : null;
        }

        private Label getLabel(string labelId)
        {
            return _labels.TryGetValue(labelId, out var label) ? label : null;
        }

        private ConfigurationHostHeader getHostHeader(string name)
        {
            return _hostHeaders.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>
        /// Returns a XML representation of this Configuration.
        /// </summary>
        /// <param name="flags">Determines what data to include in the XML string.</param>
        public string ToXml(WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        {
            // Always writes with the XmlV1 spec, whatever Spec holds. The writer is disposed once
            // the string is produced.
            using (var writer = ConfigurationWriterFactory.GetWriter(this, ConfigurationSpec.XmlV1, flags))
                return writer.Write();
        }

        public ConfigurationSpec Spec { get; set; }

        /// <summary>
        /// Assigned by ConfigurationSet.AddConfiguration. It is non-null while the configuration
        /// belongs to a set, which decides whether adding it to another set needs AddOp.Reparent.
        /// </summary>
        public IConfigurationSet Owner { get; internal set; }

        public int Id { get; set; }

        public string SeriesId { get; set; }

        public string SeriesDescription { get; set; }

        public string ModelId { get; set; }

        public string ModelDescription { get; set; }

        public string ModelVariantId { get; set; }

        public int PriceListId { get; set; }

        public bool HasErrors { get; set; }

        public bool IsDraft { get; set; }

        public ConfigLockState LockState { get; set; }

        public int Revision { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        public DateTime CalcConfigurationDate { get; set; }

        public DateTime? UserConfigurationDate { get; set; }

        public decimal TotalPrice { get; set; }


        ISelection IConfiguration.ParentSelection => ParentSelection;

        public int HostHeaderCount => _hostHeaders.Count;

        public bool HasHostHeader(string name)
        {
            return _hostHeaders.ContainsKey(name);
        }

        bool IConfiguration.TryGetHostHeader(string name, out IConfigurationHostHeader result)
        {
            result = getHostHeader(name);
            return result != null;
        }

        public IEnumerable<IConfigurationHostHeader> HostHeaders => _hostHeaders;

        public int LabelCount => _labels.Count;

        public bool HasLabel(string labelId)
        {
            return _labels.ContainsKey(labelId);
        }

        bool IConfiguration.TryGetLabel(string labelId, out ILabel result)
        {
            result = getLabel(labelId);
            return result != null;
        }

        /// <summary>
        /// Falls back to the id itself when no label exists or the label has a null description.
        /// For example, an unknown id "SEAT" returns "SEAT".
        /// </summary>
        public string ResolveLabel(string labelId) => getLabel(labelId)?.Description ?? labelId;

        public IEnumerable<ILabel> Labels => _labels;

        IEnumerable<ICategory> IConfiguration.Categories => _categories;

        public int CategoryCount => _categories.Count;

        public bool HasCategory(string categoryId)
        {
            return _categories.ContainsKey(categoryId);
        }

        ICategory IConfiguration.GetCategory(string categoryId) => getCategory(categoryId);

        bool IConfiguration.TryGetCategory(string categoryId, out ICategory result)
        {
            result = getCategory(categoryId);
            return result != null;
        }

        /// <summary>
        /// Goes through the public GetCategory, which returns null instead of throwing for an
        /// unknown id.
        /// </summary>
        ICategory IConfiguration.this[string categoryId] => GetCategory(categoryId);


        /// <summary>
        /// ParentSelection is get-only and set only in the private constructor, so root or child
        /// status is fixed when the configuration is created.
        /// </summary>
        public bool IsRoot => ParentSelection == null;

        public bool IsChild => !IsRoot;

        public bool IsNew => NewConfigId == Id;

        public Selection ParentSelection { get; }

        /// <summary>
        /// Rejects null or blank ids before the label is created or stored.
        /// </summary>
        public Label AddLabel(string labelId, string description)
        {
            if (String.IsNullOrWhiteSpace(labelId))
                throw new ArgumentException("Invalid label id.", nameof(labelId));

            var ret = new Label(labelId, description);
            _labels.Add(labelId, ret);
            return ret;
        }

        public bool TryGetLabel(string labelId, out Label result)
        {
            return _labels.TryGetValue(labelId, out result);
        }

        public bool TryGetHostHeader(string labelId, out ConfigurationHostHeader result)
        {
            return _hostHeaders.TryGetValue(labelId, out result);
        }

        public ConfigurationHostHeader GetHostHeader(string name)
        {
            return getHostHeader(name);
        }

        public ConfigurationHostHeader AddHostHeader(string name, string value, bool isAggregated = false)
        {
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Invalid host header name.", nameof(name));

            var ret = new ConfigurationHostHeader(name, value, isAggregated);
            _hostHeaders.Add(name, ret);
            return ret;
        }

        public Category AddCategory(string categoryId)
        {
            if (String.IsNullOrWhiteSpace(categoryId))
                throw new ArgumentException("Invalid category id.", nameof(categoryId));

            // OverallSeq takes the category count before the add, so categories are numbered in
            // insertion order: the first gets 0, the second 1, and so on.
            var ret = new Category(this) { Id = categoryId, OverallSeq = _categories.Count };
            _categories.Add(categoryId, ret);
            return ret;
        }

        public IEnumerable<Category> Categories => _categories;

        public bool TryGetCategory(string categoryId, out Category result)
        {
            return _categories.TryGetValue(categoryId, out result);
        }

        public Category GetCategory(string categoryId) => getCategory(categoryId);

        public Category this[string categoryId] => getCategory(categoryId);

        /// <summary>
        /// Computed on each read by summing every category's own SelectionCount. It is 0 when there
        /// are no categories.
        /// </summary>
        public int SelectionCount
        {
            get
            {
                var ret = 0;
                foreach (var cat in _categories)
                    ret += cat.SelectionCount;
                return ret;
            }
        }
    }
}
