/*
 * Generic form of LocalizableTokenStringData that also carries a state value of type T; Resolve
 * passes Strings, Callback and State to LocalizableTokenStringUtil, which gives State to the
 * callback during token replacement. Omitted arguments default to null and default(T).
 */
using System.Diagnostics.CodeAnalysis;
using Renlerio.Common.Utility;
using JetBrains.Annotations;
using Log = Renlerio.Common.Utility.Log;

namespace Renlerio.MPC.Common.Web
{
    public class LocalizableTokenStringData<T>
    {
        #region Constructors

        public LocalizableTokenStringData(StringCacheEntry strings = null, TokenStringCallback<T> callback = null, T state = default)
        {
            Strings = strings;
            Callback = callback;
            State = state;
        }

        #endregion

        #region Public Properties

        public StringCacheEntry Strings { get; }
        public TokenStringCallback<T> Callback { get; }
        public T State { get; }

        #endregion

        #region Public Methods

        public string Resolve([CanBeNull]string value) => LocalizableTokenStringUtil.Resolve(value, this);

        #endregion
    }
}
