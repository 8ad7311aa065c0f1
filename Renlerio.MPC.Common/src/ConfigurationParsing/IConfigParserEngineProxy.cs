/*
 * Defines the operations a configuration engine exposes: writing selection, property, quantity or
 * price, special and system values into worksheet rows; reading properties, flags and system
 * values back; initializing the engine for a series and price-list model; and working with the
 * root configuration, the graph and runtime categories. Writes through SetProperty only store
 * text, so Recalculate has to run before derived values reflect them.
 */
using System.Collections.Generic;
using System.Runtime.Caching;
using Renlerio.CalcEngine;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.CalcEngine;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.FormulaParsing;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.Properties;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.DAL.Models;
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.FormulaParsing.TypeChecking;
using Microsoft.Extensions.Logging;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    public interface IConfigParserEngineProxy
    {
        void SetSelectionProperty(ISelection sel, int row, string value);

        /// <summary>
        /// Writes the value as text into the given cell (by default the row's value column); values derived from it are updated only by
        /// Recalculate.
        /// </summary>
        void SetProperty(string value, int row, int column = PropSheet.ColVal);

        IUserOption LoadOptionById(string optionId);

        void UpdateSelectionProperty(ISelection selection, string propertyId, string runtimeId, CategoryPropSheetInfo propSheetInfo);

        /// <summary>
        /// r is the worksheet row to write, and value is the new text for that row.
        /// </summary>
        void UpdateQuantityOrPrice(
            ISelection sel,
            int r,
            string value,
            bool allowConstantOverride,
            bool isOverridden,
            bool isDefaultReadOnlyBehavior);

        void UpdateSpecialProperty(
            ISelection sel,
            string runtimeId,
            string propertyId,
            string value,
            CategoryPropSheetInfo propSheetInfo);

        void Recalculate();

        /// <summary>
        /// The overloads set a system property from text or from a bool, and
        /// GetSystemProperty&lt;T&gt; reads it back as T.
        /// </summary>
        void SetSystemProperty(SystemProperty systemProperty, string value);

        void SetSystemProperty(SystemProperty sysProp, bool val);

        /// <summary>
        /// Checks a flag for a worksheet row; row flags are long bit values, like those in
        /// IConfigDataAdapter.RowFlags.
        /// </summary>
        bool HasFlag(int row, long flag);

        T GetSystemProperty<T>(SystemProperty systemProperty);

        IUserProperty GetProperty(string categoryId, string propertyId);

        bool IsModelVariantAvailableForPriceList(ModelVariantIdentifier modelVariant);

        bool IsModelAvailableForPriceList(ModelIdentifier model);

        bool IsRootConfig { get; }

        string ModifiedOnTimeStamp { get; set; }

        /// <summary>
        /// Prepares the engine to parse a series under a price-list model; lineItemId defaults to
        /// -1 and isReadOnly to false.
        /// </summary>
        void InitEngineForParse(
            SeriesIdentifier seriesId,
            Renlerio.Common.PriceListModelIdentifier plModelId,
            int lineItemId = -1,
            bool isReadOnly = false);

        void SetEffectiveConfigurationDate(string userConfigDate, LineItemInitData initData);

        CompatEngine GetRootConfig();

        CompatEngineGraph Graph { get; }

        bool IsCloneInProgress { get; }

        bool ParseComplete { get; set; }

        void UpdateTimestamp(SystemProperty sysProp);

        int LastChildConfigLineItemId { get; set; }

        bool CreatingInitialSelections { get; set; }

        void ProcessXrefsAllSelectedOptions();

        bool HasRuntimeCategory();

        bool IsUserAccessReadOnly { get; }

        IEnumerable<IUserCategory> EnumRuntimeCategories();

        /// <summary>
        /// mode selects how options from the runtime list source are brought into the category.
        /// </summary>
        void ImportOptions(IUserCategory category, RuntimeListCacheItemBase runtimeListSource, RuntimeCategoryOptionSet.ImportOptionMode mode);
    }
}
