/*
 * Returns whether the selection at a given sheet column of a category carries a child
 * configuration with a model id. args[1] is the category id and args[2] the column; args[0] is not
 * read. A missing category, a selection that is not a ConfigurableSelection, a missing child
 * engine and a null model id all give false.
 */
using System;

using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal sealed class HasChildConfiguration : CustomFunctionBase
    {
        public override int MinArgs
        {
            get { return 3; }
        }

        public override int MaxArgs
        {
            get { return 3; }
        }

        public override string Name
        {
            get { return "HasChildConfiguration"; }
        }

        public override object Evaluate(object[] args)
        {
            var catId = args[1].ToString();
            var colIndex = Convert.ToInt32(args[2]);

            var cat = Fps.Engine.CategoryOptionInfo.GetCategoryById(catId);
            var sel = cat?.Selections.GetByPropSheetColumnIndex(colIndex) as ConfigurableSelection;

            return sel?.ChildEngine?.ModelId != null;
        }
    }
}
