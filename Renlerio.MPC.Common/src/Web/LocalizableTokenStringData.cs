/*
 * Bundles a string table and a token callback so they travel together; Resolve hands this object
 * to LocalizableTokenStringUtil, which localizes a ':'-prefixed value and then runs the callback's
 * token replacement. Either part may be null.
 */
using System.Diagnostics.CodeAnalysis;
using Renlerio.Common.Utility;
using JetBrains.Annotations;
using Log = Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.Common.Web
{
    public class LocalizableTokenStringData
    {
        #region Constructors

        public LocalizableTokenStringData(StringCacheEntry strings = null, TokenStringCallback callback = null)
        {
            Strings = strings;
            Callback = callback;
        }

        #endregion

        #region Public Properties

        public StringCacheEntry Strings { get; }
        public TokenStringCallback Callback { get; }

        #endregion

        #region Public Methods

        public string Resolve([CanBeNull]string value) => LocalizableTokenStringUtil.Resolve(value, this);

        #endregion
    }
}
