/*
 * Adds a leading condition argument to the QueryLib custom function: Evaluate drops that argument,
 * and if it converts to true it runs the normal query evaluation on the rest; otherwise it skips
 * the query and caches the state's default value.
 */
using System.Linq;

using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
using Renlerio.MPC.Common.StateManagement;

using static Renlerio.Common.MiscUtil;
using static Renlerio.MPC.Common.CustomFunctions.LibDynamicQueryBase;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal class QueryLibIF : QueryLib
    {
        public QueryLibIF(ICustomFunctionCache cache)
            : base(cache)
        {
        }

        public QueryLibIF(ICustomFunctionCache cache, IDynamicQuerySettings settings)
            : base(cache, settings)
        {
        }

        public override string Name
        {
            get { return nameof(QueryLibIF); }
        }

        public override int MinArgs
        {
            // One extra slot for the condition, so a base minimum of 2 becomes 3.
            get { return base.MinArgs + 1; }
        }

        public override int MaxArgs
        {
            get { return base.MaxArgs + 1; }
        }

        public override string CacheKey
        {
            // Uses the base class's Name rather than this override's.
            get { return base.Name; }
        }

        public override object Evaluate(object[] args)
        {
            var state = new EvaluateState(this, args.Skip(1).ToArray(), true);

            // The false branch stores the default under state.CacheKey plus ":DEFAULT", which is a
            // key separate from state.CacheKey itself.
            return Renlerio.Common.MiscUtil.SafeConvertToBool(args[0])
                ? EvaluateImpl(state, BuildObjectToCache, BuildObjectToCache).Item1
                : CustomFunctionBase.SaveToCache(this, state.CacheKey + ":DEFAULT", BuildObjectToCache(state.DefaultValue));
        }
    }
}
