/*
 * Reads calc-engine context metadata for one publish set from the CT_ catalog tables. It finds
 * which categories carry state formulas, which properties carry hide, error or runtime-list
 * formulas, and which properties need notify-on-evaluate handling. Every query method is an
 * iterator, so its SQL runs only when the caller starts enumerating. The command and reader are
 * disposed when enumeration ends or the enumerator is disposed early. The publish set id is an int
 * and is embedded straight into the SQL text.
 */
#nullable disable

using Renlerio.Common.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.DAL.Interfaces;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Renlerio.MPC.Common.DAL.Services
{
    public class CalcEngineContextDataService : ICalcEngineContextDataService
    {
        /// <summary>
        /// The inner join drops any category whose CatStateFormula id has no matching CT_Formula
        /// row in the same publish set; there is no DISTINCT, so a CatID can repeat when several
        /// CT_SeriesCat rows share it.
        /// </summary>
        public IEnumerable<(string catId, bool hasStateMask)> GetCatStateFormulaCatIds(int publishSetId)
        {
            string sql = $@"
SELECT sc.CatID, f.FormulaType
FROM   dbo.CT_SeriesCat sc
       INNER JOIN dbo.CT_Formula f
         ON  f.PublishSetID = sc.PublishSetID
         AND f.FormulaID = sc.CatStateFormula
WHERE sc.PublishSetID = {publishSetId}
  AND sc.CatStateFormula IS NOT NULL";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    // A formula type of "N" marks a numeric formula, whose value is the category's
                    // state mask; every other type, including a differently cased one if AreEqual
                    // compares exactly, is a boolean state formula.
                    yield return (
                        catId: dr.GetString(0),
                        hasStateMask: dr.GetString(1).AreEqual("N")
                    );
                }
            }
        }

        public IEnumerable<string> GetPropStateFormulaPropIds(int publishSetId)
        {
            // DISTINCT collapses a property that has a hide formula in several categories to a
            // single PropID, and the RuntimeType IS NULL condition leaves out formulas that have a
            // runtime type.
            string sql = $@"
SELECT DISTINCT cp.PropID
FROM   dbo.CT_CatProp cp
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = cp.PublishSetID
          AND f.FormulaID = cp.HideFormula
          AND f.RuntimeType IS NULL
WHERE  cp.PublishSetID = {publishSetId}
  AND  cp.HideFormula IS NOT NULL";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    yield return dr.GetString(0);
                }
            }
        }

        public IEnumerable<string> GetErrorStateFormulaPropIds(int publishSetId)
        {
            // Same shape as the hide-formula query, keyed on ErrorFormula instead of HideFormula.
            string sql = $@"
SELECT DISTINCT cp.PropID
FROM   dbo.CT_CatProp cp
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = cp.PublishSetID
          AND f.FormulaID = cp.ErrorFormula
          AND f.RuntimeType IS NULL
WHERE  cp.PublishSetID = {publishSetId}
  AND  cp.ErrorFormula IS NOT NULL";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    yield return dr.GetString(0);
                }
            }
        }

        public IEnumerable<string> GetRuntimeListPropIds(int publishSetId)
        {
            // All three conditions must hold: the property's source is a list, the list found
            // through V1 in CT_ListMaster has the given source and refresh types, and the list's
            // source formula has runtime type L; these constants are written into the SQL as
            // literals.
            string sql = $@"
SELECT DISTINCT cp.PropID
FROM   dbo.CT_CatProp cp
       INNER JOIN dbo.CT_ListMaster l
          ON  l.PublishSetID = cp.PublishSetID
          AND l.ListID = cp.V1
          AND l.SourceType = {5}
          AND l.RefreshType = {2}
       INNER JOIN dbo.CT_Formula f
          ON  f.PublishSetID = cp.PublishSetID
          AND f.FormulaID = l.[Source]
          AND f.RuntimeType = N'{'L'}'
WHERE  cp.PublishSetID = {publishSetId}
  AND  cp.[Source] = N'{"List"}'";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    yield return dr.GetString(0);
                }
            }
        }

        public IEnumerable<(string PropId, string TypeData)> GetNotifyEvalProps(int publishSetId)
        {
            // The IN list is built from _notifyEvalProps with each name wrapped in single quotes,
            // so with the one current entry it reads PropID IN ('ChildSeriesModelList').
            string sql = $@"
SELECT   PropID, TypeData
FROM     dbo.CT_Property
WHERE    PublishSetID = {publishSetId}
  AND    PropID IN ({string.Join(", ", _notifyEvalProps.Select(p => $@"'{p}'"))})";

            using (DataCommand cmd = new DataCommand(sql))
            using (IDataReader dr = Data.GetDataReader(cmd))
            {
                while (dr.Read())
                {
                    yield return (PropId: dr.GetString(0), TypeData: dr.GetString(1));
                }
            }
        }

        /// <summary>
        /// Ignores publishSetId and yields the same fixed name for every publish set.
        /// </summary>
        public IEnumerable<string> GetTriggerProps(int publishSetId)
        {
            yield return "ChildSeriesModelList";
        }

        private static readonly string[] _notifyEvalProps =
        {
            "ChildSeriesModelList", // also a trigger prop
        };
    }
}
