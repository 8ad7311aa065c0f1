using System.Collections.Generic;
using Renlerio.MPC.Common.StateManagement;
using System.Diagnostics.CodeAnalysis;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Microsoft.Extensions.DependencyInjection;
using Renlerio.Common;

namespace Renlerio.MPC.Common
{
    public interface ICompatEngine
    {
        #region Methods

        /// <summary>
        /// Adds the touched item.
        /// </summary>
        /// <param name="touchedItem">The touched item.</param>
        void AddTouchedItem(IUIElement touchedItem);

        IUserCategoryOptionInfo CategoryOptionInfo { get; }

        /// <summary>
        /// Entire point of this class. Add a selection to the config
        /// </summary>
        /// <param name="cat"></param>
        /// <returns></returns>
        ISelection AddToConfig(IUserCategory cat, bool suppressRecalc = false, IEnumerable<KeyValuePair<string, object>> runtimePropOverrides = null);

        /// <summary>
        /// Two overloads remove by category or by selection; suppressRecalc has the same meaning as
        /// in AddToConfig. deleteFromOL deletes at option level: every selection of the
        /// selection's option.
        /// </summary>
        void DeleteFromConfig(IUserCategory cat, bool suppressRecalc = false);
        void DeleteFromConfig(Selection sel, bool suppressRecalc = false, bool deleteFromOL = false);



        IPropSheetCalc Fps { get; }

        bool IsModelAvailableForPriceList(ModelIdentifier model);

        bool IsModelVariantAvailableForPriceList(ModelVariantIdentifier modelVariant);

        /// <summary>
        /// lineItemId defaults to -1 when no line item is given.
        /// </summary>
        void InitEngineForParse(
            SeriesIdentifier seriesId ,
            PriceListModelIdentifier plModelId, 
            int lineItemId = -1, 
            bool isReadOnly = false);

        #endregion

        #region Instance Properties
        UserState UserState { get; }

        bool IsRootConfig { get;  }

        /// <summary>
        /// last timestamp of the param that is directly after FieldRef<CalcEngineRuntimeState>/RuntimeParams;
        /// </summary>
        string ModifiedOnTimeStamp { get; set; }

        CompatEngine GetRootConfig();

        CompatEngineGraph Graph { get; }

        bool IsCloneInProgress { get; set; }

        string SavedConfigurationXml { get; set; }

        bool ParseComplete { get; set; }

        void UpdateTimestamp(SystemProperty sysProp);

        int LastChildConfigLineItemId { get; set; }

        /// <summary>
        /// This is used for adding the inital selections for edit configs, clone configs and copy configs
        /// </summary>
        bool CreatingInitialSelections { get; set; }

        void ProcessXrefsAllSelectedOptions();

        void AppendAddedSelections(List<ISelection> selectionsToAppend);
        #endregion
    }

}
