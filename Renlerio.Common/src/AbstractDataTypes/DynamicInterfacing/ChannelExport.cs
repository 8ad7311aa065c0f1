/*
 * Wraps one channel's map from expression type to delegate and returns the delegate, or its
 * result, for a requested type. Empty, Error and a default instance all hold no map and differ
 * only in Success, so selecting from them gives a null delegate or a default value rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;

namespace Renlerio.Common.AbstractDataTypes.DynamicInterfacing
{
    public struct ChannelExport
    {
        public static ChannelExport Empty = new ChannelExport(null, true);
        public static ChannelExport Error = new ChannelExport(null, false);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _success;

        public readonly bool Success => _success;

        private readonly IDictionary<Type, object> _channelExpressions;

        internal ChannelExport(IDictionary<Type, object> channelExpressions, bool success)
        {
            _channelExpressions = channelExpressions;
            _success = success;
        }

        public TExpression Select<TExpression>()
        {
            var deleg = SelectDelegate<TExpression>();
            return deleg == null ? default(TExpression) : deleg();
        }

        public Func<TExpression> SelectDelegate<TExpression>()
        {
            if (_channelExpressions == null)
                return null;

            var forType = typeof(TExpression);

            if (!_channelExpressions.ContainsKey(forType))
                throw new MissingExpressionException($"The channel is not expressed in type {forType}");

            // The stored object must be a Func<TExpression>, or the dynamic cast throws at run
            // time.
            return (Func<TExpression>)((dynamic)_channelExpressions[forType]);
        }
    }
}
