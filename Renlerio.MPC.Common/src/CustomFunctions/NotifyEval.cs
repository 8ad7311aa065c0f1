/*
 * Passes a value through unchanged while recording it against a selection and property for change
 * notification. Evaluate resolves the selection from category id and column, then hands a
 * NotifyEvalData to the engine's NotifyEvalObj under a "clientId:propId" key. NotifyPropertyInfo
 * is the resolved form that NotifyEvalObj later yields for changed keys.
 */
using System;

using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class NotifyEval : CustomFunctionBase
    {
        public override int MinArgs { get { return 4; } }
        public override int MaxArgs { get { return 4; } }
        public override string Name { get { return "NotifyEval"; } }

        public override object Evaluate(object[] args)
        {
            string catId = (string)args[0];
            string propId = (string)args[1];
            int col = Convert.ToInt32(args[2]);
            object value = args[3];

            var engine = Fps.Engine;

            // only process if compatEngine.LoadComplete and if value differs
            if (engine.LoadComplete)
            {
                // A missing category or an empty column both yield null here and produce the
                // warning below.
                var sel = engine.CategoryOptionInfo.GetCategoryById(catId)?.Selections.GetByPropSheetColumnIndex(col);
                if (sel == null)
                {
                    Log.WriteWarningIf(1, () => "Unable to resolve selection for NotifyEval: " + catId + "." + propId);
                }
                else
                {
                    // For example, selection client id "S1" and property "Price" give the key
                    // "S1:Price".
                    string key = sel.ClientId + ":" + propId;
                    engine.NotifyEvalObj.Notify(key, new NotifyEvalData(sel.ClientId, propId, value));
                }
            }

            // The value is returned whether or not it was recorded, so the cell shows its input
            // unchanged.
            return value;
        }
    }

    internal class NotifyEvalData
    {
        internal NotifyEvalData(string selClientId, string propId, object value)
        {
            SelClientId = selClientId;
            PropId = propId;
            Value = value;
        }

        internal string SelClientId { get; }

        internal string PropId { get; }

        /// <summary>
        /// Value is settable so NotifyEvalObj can update a stored entry in place when the value
        /// changes.
        /// </summary>
        internal object Value { get; set; }
    }

    internal class NotifyPropertyInfo
    {
        internal Selection Selection;
        internal UserProperty Property;
        internal object Value;
    }
}
