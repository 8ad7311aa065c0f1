using System;
using System.ComponentModel;
using Renlerio.Common.Utility;
using FarPoint.CalcEngine;
using Renlerio.MPC.Common.PropSheetAbstractions;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// CustomFunction for the MPC CalcEngine that determines if the specified
    /// <see cref="UserProperty"/> has changed (via GUI selection) since the previous
    /// postback.
    /// </summary>
    /// <remarks>
    /// This function is meant to be volatile, i.e. reevaluated on every postback.
    /// </remarks>
    public class PropChangeNotify : CustomFunctionBase
    {
        public const string FunctionName = nameof(PropChangeNotify);

        public override int MinArgs => 1;
        public override int MaxArgs => 2;
        public override string Name => FunctionName;

        #region Implementation of CustomFunctionBase

        /// <summary>
        /// Only the first argument is passed as a reference, so its cell address can key the cache.
        /// </summary>
        public override bool AcceptsReference(int i)
        {
            return i == 0;
        }

        /// <summary>
        /// Each instance gets its own cache, so change counts are kept per function instance.
        /// </summary>
        public PropChangeNotify() : base(new CustomFunctionCache())
        {
        }

        public override object Evaluate(object[] args)
        {
            ChangeNotifyData data = null;
            var action = PropChangeNotifyAction.Increment;

            try
            {

                // Action 0 or 1 as PropChangeNotifyAction; any other value reaches the final
                // switch and throws.
                if (args.Length > 1)
                    action = (PropChangeNotifyAction)Convert.ToInt32(args[1]);

                CustomFunctionUtil.TryGetICalcReference(args, 0, out var reference);

                if (reference == null)
                {
                    switch (action)
                    {
                        case PropChangeNotifyAction.Increment:
                            return 0;
                        case PropChangeNotifyAction.Toggle:
                            return false;
                        default:
                            throw new InvalidEnumArgumentException(nameof(action), (int)action, typeof(PropChangeNotifyAction));

                    }
                }

                // The absolute cell address is the cache key, so each referenced cell keeps its
                // own change data.
                var cellRef = PropSheetUtil.MakeCellRef(reference.Row, reference.Column, true);
                var value = reference.GetValue(reference.Row, reference.Column);
                // The first evaluation only records the value and counts 0; later changes are
                // counted.
                if (Cache.TryGetValue(cellRef, out var arg))//have cached data from previous run
                {
                    data = (ChangeNotifyData)arg;
                    if (!Equals(value, data.LastValue)) //value has changed
                    {
                        //this should only be executed ONCE, when the property value changes
                        data.Update(Engine.Graph.Postback.PostbackId, value);
                        Cache.SetValue(cellRef, data);
                    }
                }
                else
                {
                    data = new ChangeNotifyData(Engine.Graph.Postback.PostbackId, value);
                    //this should only be executed once, the first time that this function is invoked
                    Cache.SetValue(cellRef, data);
                }

            }
            catch (Exception e)
            {
                Log.WriteException(e, "An error occurred processing the PropChangeNotify() function.");
            }

            switch (action)
            {
                case PropChangeNotifyAction.Increment:
                    return data?.Num ?? 0;
                case PropChangeNotifyAction.Toggle:
                    return data?.Bool ?? false;
                default:
                    throw new InvalidEnumArgumentException(nameof(action), (int)action, typeof(PropChangeNotifyAction));
            }
        }

        #endregion

        /// <summary>
        /// Change state for one cell: last value seen, the postback it was last counted in, and the
        /// count.
        /// </summary>
        private class ChangeNotifyData
        {
            private int _lastPostbackId;

            public ChangeNotifyData(int postbackId, object initValue)
            {
                _lastPostbackId = postbackId;
                LastValue = initValue;
                Num = 0;
            }

            public object LastValue { get; private set; }
            public int Num { get; private set; }
            /// <summary>
            /// Toggle flips on each counted change: odd counts give true.
            /// </summary>
            public bool Bool => Num % 2 == 1;

            public void Update(int postbackId, object value)
            {

                //if the current postback is the same as the one that cached this
                //then only store the value and don't increment the num value.
                //only inc the num value when the postbackId has changed.
                if (postbackId == _lastPostbackId)
                {
                    LastValue = value;
                }
                else
                {
                    _lastPostbackId = postbackId;
                    LastValue = value;
                    Num += 1;
                }
            }
        }
    }
}
