/*
 * Carries the parameters of a configuration picker built around one web integrator, which also
 * serves as its config picker proxy and its query proxy. The constructor lists the usable source
 * entities straight away and picks a default source. InitFromConfig later reads the key column,
 * columns and default sort from the picker config. The picker offers no categories and only single
 * selection.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common;
using Renlerio.MPC.Common.Integration;

namespace Renlerio.MPC.Common.Picker
{
    public sealed class ConfigPickerParameters : PickerParametersBase
    {
        public WebIntegratorBase WebIntegrator;

        public ConfigPickerParameters(WebIntegratorBase webIntegrator, string source, IDictionary<string, string> args)
            : base(args)
        {
            WebIntegrator = webIntegrator ?? throw new System.ArgumentException(@"The webIntegrator parameter cannot be null.", nameof(webIntegrator));
            IntegrationSystem = webIntegrator.IntegrationSystem;
            // These are direct casts, so an integrator that lacks either interface makes the
            // constructor throw InvalidCastException.
            ConfigPickerProxy = (IWebIntegratorConfigPicker)webIntegrator;
            IntegratorQueryProxy = (IWebIntegratorQuery)webIntegrator;

            Sources = ConfigPickerConfigReader.GetPickerSourceEntities(ConfigPickerProxy, IntegrationSystem);
            // A null or empty source is replaced by the first listed source; it stays as given
            // when no sources exist.
            Source = !string.IsNullOrEmpty(source) || 0 >= Sources.Count ? source : Sources[0].Name;

            PickerType = PickerType.ConfigPicker;
        }

        /// <summary>
        /// Constructing the reader also adjusts settings in place. Columns are set before the sort
        /// spec, whose column names are resolved through GetColumnIndex.
        /// </summary>
        public override PickerColumnSet InitFromConfig(PickerConfigSettings settings)
        {
            var reader = new ConfigPickerConfigReader(this, settings);

            KeyColumnName = reader.GetKeyColumnName();
            SetColumnData(reader.GetColumnData());
            SetDefaultSort(reader.GetSortSpec(GetColumnIndex));
            var columnSet = new PickerColumnSet(this, reader);

            return columnSet;
        }

        public IWebIntegratorConfigPicker ConfigPickerProxy { get; }
        public IWebIntegratorQuery IntegratorQueryProxy { get; }
        public string KeyColumnName { get; private set; }

        public override bool AllowMultipleSelection => false;

        public override IEnumerable<UserCategory> EnumCategories()
        {
            yield break;
        }

        public override UserCategory CategoryByIndex(int index)
        {
            return null;
        }

        public override int CategoryCount => 0;

        public string IntegrationSystem { get; }
        public IReadOnlyList<ConfigPickerSource> Sources { get; }

        /// <summary>
        /// Returns an n by 2 array with the name in column 0 and the display name in column 1.
        /// </summary>
        public string[,] GetSourcesList()
        {
            var srcColl = new string[Sources.Count, 2];
            for (var i = 0; i < Sources.Count; i++)
            {
                srcColl[i, 0] = Sources[i].Name;
                srcColl[i, 1] = Sources[i].DisplayName;
            }

            return srcColl;
        }
    }
}
