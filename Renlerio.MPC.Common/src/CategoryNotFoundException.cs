/*
 * Exception for a category that cannot be resolved. Its multi-line message names the lookup kind
 * (ID or ClientID), the category id and the series.
 */
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using System;

namespace Renlerio.MPC.Common
{
    public class CategoryNotFoundException : UnresolvedObjectException
    {
        public CategoryNotFoundException() : base() { }
        public CategoryNotFoundException(string message) : base(message) { }
        /// <summary>
        /// Treats the id as a plain ID with no series, so the message shows "ID" as the lookup kind
        /// and "[UNSPECIFIED]" as the series.
        /// </summary>
        public CategoryNotFoundException(string categoryId, Exception innerException) : this(categoryId, false, null, innerException) { }
        public CategoryNotFoundException(string categoryId, bool isCategoryClientId, SeriesIdentifier series, Exception innerException) : base(buildMessage(categoryId, isCategoryClientId, series), innerException) { }


        #region Utilities Methods
        private static string buildMessage(string categoryId, bool isCategoryClientId, SeriesIdentifier series)
        {
            string idType = isCategoryClientId ? "ClientID" : "ID";
            // A null series and the Unspecified sentinel both print as "[UNSPECIFIED]"; any other
            // series prints its SeriesId.
            string seriesText = (null != series && SeriesIdentifier.Unspecified != series) ? series.SeriesId : "[UNSPECIFIED]";

            return string.Format(
                @"Unable to resolve category by {0}.  Category does not exist or is not present in the series." + "\r\n" +
                "Category ID: {1}" + "\r\n" +
                "Series ID:   {2}",
                idType,
                categoryId ?? "[NULL]",
                seriesText
            );
        }
        #endregion
    }
}
