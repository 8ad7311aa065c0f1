/*
 * Exception for an option that cannot be resolved. Its message gives the lookup kind, the option
 * id, and the category, series and model read from a UserCategory.
 */
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using System;

namespace Renlerio.MPC.Common
{
    public class OptionNotFoundException : UnresolvedObjectException
    {
        public OptionNotFoundException() : base() { }
        public OptionNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Passes no category, so the lookup kind prints as "ID" and the category, series and model
        /// all print as "[UNSPECIFIED]".
        /// </summary>
        public OptionNotFoundException(string optionId, Exception innerException) : this(optionId, false, null, innerException) { }
        public OptionNotFoundException(string optionId, bool isOptionClientId, UserCategory cat, Exception innerException) : base(buildMessage(optionId, isOptionClientId, cat), innerException) { }


        #region Utilities Methods
        private static string buildMessage(string optionId, bool isOptionClientId, UserCategory cat)
        {
            string idType = isOptionClientId ? "ClientID" : "ID";
            string catId, seriesId, modelId;

            if (null != cat)
            {
                // Category text joins both ids; for example, Id "12" and ClientId "c12" give "12
                // (c12)". Series and model are read from cat.Model, which must be non-null
                // whenever a category is passed.
                catId   = cat.Id + " (" + cat.ClientId + ")";
                seriesId = cat.Model.SeriesId;
                modelId = cat.Model.ModelId;
            }
            else
            {
                string unspecified = "[UNSPECIFIED]";
                catId    = unspecified;
                seriesId = unspecified;
                modelId  = unspecified;
            }

            return string.Format(
                @"Unable to resolve option by {0}.  Option does not exist or is not present in the model." + "\r\n" +
                "Option ID:   {1}" + "\r\n" +
                "Category ID: {2}" + "\r\n" +
                "Series ID:   {3}" + "\r\n" +
                "Model ID:    {4}",
                idType,
                optionId ?? "[NULL]",
                catId,
                seriesId,
                modelId
            );
        }
        #endregion
    }
}
