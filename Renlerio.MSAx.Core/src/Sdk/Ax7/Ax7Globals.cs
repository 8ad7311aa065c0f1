using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Microsoft.OData.Client;

namespace Renlerio.MSAx.Core.Sdk.Ax7
{
    /// <summary>
    /// Represents internal static objects to be used for Ax7 client sessions.
    /// </summary>
    static class Ax7Globals
    {
        #region fields

        /// <summary>
        /// Represents the default Ax7 OData service Api name.
        /// </summary>
        internal const string Ax7ServiceName = "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        #endregion

        #region internal methods

        /// <summary>
        /// Retrieves the save changes options to be used in update batching operations.
        /// </summary>
        /// <param name="saveOnlyChanges">If true the only changed properties of an entity will be sent on save.</param>
        /// <returns>The SaveChangesOptions value to apply in batch updates.</returns>
        internal static SaveChangesOptions GetBatchSaveOptions(bool saveOnlyChanges = false)
        {
            // The setting picks the batch mode, and saveOnlyChanges adds PostOnlySetProperties on
            // top of it. For example, BatchWithSingleChangeSet with saveOnlyChanges gives both
            // flags combined.
            switch (AxSettings.SaveBehavior)
            {
                case AxClientSaveBehavior.BatchWithSingleChangeSet:
                    return saveOnlyChanges 
                        ? 
                        SaveChangesOptions.BatchWithSingleChangeset | SaveChangesOptions.PostOnlySetProperties 
                        : 
                        SaveChangesOptions.BatchWithSingleChangeset;
                case AxClientSaveBehavior.BatchWithIndependentOperations:
                    return saveOnlyChanges 
                        ? 
                        SaveChangesOptions.BatchWithIndependentOperations | SaveChangesOptions.PostOnlySetProperties 
                        : 
                        SaveChangesOptions.BatchWithIndependentOperations;
                case AxClientSaveBehavior.None:
                    // Without batching, PostOnlySetProperties is returned on its own, so
                    // changed-only posting still applies to separate requests.
                    return saveOnlyChanges ? SaveChangesOptions.PostOnlySetProperties : SaveChangesOptions.None;
            }

            // A setting value not matched above falls back to None and ignores saveOnlyChanges.
            return SaveChangesOptions.None;
        }

        /// <summary>
        /// Retrieves the text value for SaveChangesOptions to apply in batch updates.
        /// </summary>
        /// <param name="saveOnlyChanges">If true the only changed properties of an entity will be sent on save. This can be useful for entities that have many required fields.</param>
        /// <returns>A text representation of the value of the SaveChangesOptions enum.</returns>
        internal static string GetBatchSaveOptionsText(bool saveOnlyChanges = false)
        {
            // This must stay in step with GetBatchSaveOptions case by case. The text mirrors that
            // method's result written as a C# expression.
            switch (AxSettings.SaveBehavior)
            {
                case AxClientSaveBehavior.BatchWithSingleChangeSet:
                    return saveOnlyChanges
                        ?
                        "SaveChangesOptions.BatchWithSingleChangeset | SaveChangesOptions.PostOnlySetProperties"
                        :
                        "SaveChangesOptions.BatchWithSingleChangeset";
                case AxClientSaveBehavior.BatchWithIndependentOperations:
                    return saveOnlyChanges
                        ?
                        "SaveChangesOptions.BatchWithIndependentOperations | SaveChangesOptions.PostOnlySetProperties"
                        :
                        "SaveChangesOptions.BatchWithIndependentOperations";
                case AxClientSaveBehavior.None:
                    return saveOnlyChanges ? "SaveChangesOptions.PostOnlySetProperties" : "SaveChangesOptions.None";
            }

            // As in GetBatchSaveOptions, an unmatched setting yields the None text whatever
            // saveOnlyChanges is.
            return "SaveChangesOptions.None";
        }

        #endregion
    }
}
