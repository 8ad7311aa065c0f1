using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// AVATAXLINEAMOUNTIF(condition, ...AVATAXLINEAMOUNT arguments): asks the tax service only while
    /// the condition holds; otherwise the line carries no tax (0).
    /// </summary>
    public class AvaTaxLineAmountIF : AvaTaxLineAmount
    {
        public AvaTaxLineAmountIF(ICustomFunctionCache cache)
            : base(cache)
        {
        }

        public override string Name => "AVATAXLINEAMOUNTIF";

        public override int MinArgs => base.MinArgs + 1;
        public override int MaxArgs => base.MaxArgs + 1;

        // Shares the cached results of AVATAXLINEAMOUNT.
        public override string CacheKey => base.Name;

        public override object Evaluate(object[] args)
            => Renlerio.Common.MiscUtil.SafeConvertToBool(args[0]) ? base.Evaluate(args.Skip(1).ToArray()) : 0d;
    }
}
