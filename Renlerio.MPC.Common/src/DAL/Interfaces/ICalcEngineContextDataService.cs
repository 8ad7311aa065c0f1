using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Models;

namespace Renlerio.MPC.Common.DAL.Interfaces
{
    /// <summary>
    /// Publish set metadata used to build the calculation context.
    /// </summary>
    public interface ICalcEngineContextDataService
    {
        /// <summary>
        /// One entry per category that has a state formula, with a flag for a state mask.
        /// </summary>
        IEnumerable<(string catId, bool hasStateMask)> GetCatStateFormulaCatIds(int modelPublishSetId);

        /// <summary>
        /// Properties that have state formulas.
        /// </summary>
        IEnumerable<string> GetPropStateFormulaPropIds(int publishSetId);

        /// <summary>
        /// Properties that have error formulas.
        /// </summary>
        IEnumerable<string> GetErrorStateFormulaPropIds(int publishSetId);

        /// <summary>
        /// Properties that are backed by runtime lists.
        /// </summary>
        IEnumerable<string> GetRuntimeListPropIds(int publishSetId);

        /// <summary>
        /// Each property that notifications evaluate is paired with its type data (its data type name).
        /// </summary>
        IEnumerable<(string PropId, string TypeData)> GetNotifyEvalProps(int publishSetId);

        /// <summary>
        /// Properties that act as triggers.
        /// </summary>
        IEnumerable<string> GetTriggerProps(int publishSetId); 

    }
}
