/*
 * Holds allow and deny rules over series and their models, and answers whether a series or a
 * series/model pair is permitted. Rules come from semicolon-separated lists or from identifiers.
 * Each rule goes into _dictAllow or _dictDeny, mapping a series to a set of model ids, where the
 * shared AllModels set or an empty set stands for every model of that series. Private count
 * helpers turn these sets into -1 (no restriction), 0 (nothing) or a model count, and IsAllowed,
 * IsDenied and GetSeriesCount are built on those counts. Intersect combines two instances by
 * intersecting allows, uniting denies and merging per-model variant restrictions. Entries
 * accumulate across calls, so order matters: a later specific model replaces an earlier wildcard
 * for the same series.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.Common.Configurator
{
    /// <summary>
    /// An instance that is not fully constrained and has no entries in either dictionary reports
    /// IsUnconstrained and allows every series and model.
    /// </summary>
    public sealed class SeriesModelConstraints : IDiagnosticOutputable
    {
        /// <summary>
        /// Shared sentinel meaning every model of a series, compared by reference with == and
        /// object.Equals. The code replaces it with a fresh set instead of adding to it, so the one
        /// static instance keeps its single "*" entry.
        /// </summary>
        private static readonly HashSet<string> AllModels = new HashSet<string> { "*" };
        /// <summary>
        /// Count result meaning no restriction applies; GetSeriesCount returns it only when the
        /// instance is not fully constrained and both dictionaries are empty.
        /// </summary>
        public const int Unconstrained = -1;
        /// <summary>
        /// Count result meaning nothing is allowed. It is returned for a fully constrained
        /// instance, by the allow helper for a series missing from the allow list, and by the deny
        /// helper for a wholly denied series.
        /// </summary>
        public const int AllConstrained = 0;

        /// <summary>
        /// Set only by the private constructor and readonly, so a fully constrained instance stays
        /// so for its lifetime. The Allow methods return early on it, but Deny and AllowDenyMixed
        /// still record entries.
        /// </summary>
        private readonly bool _fullyConstrained;
        /// <summary>
        /// Series keys are case-insensitive, and model sets built in this class use
        /// InvariantCultureIgnoreCase; an empty set or AllModels means all models of the series.
        /// </summary>
        private readonly CaseInsensitiveDictionary<HashSet<string>> _dictAllow = new CaseInsensitiveDictionary<HashSet<string>>();
        /// <summary>
        /// AllModels or an empty set denies the whole series; any other set denies only the listed
        /// models.
        /// </summary>
        private readonly CaseInsensitiveDictionary<HashSet<string>> _dictDeny = new CaseInsensitiveDictionary<HashSet<string>>();
        /// <summary>
        /// Model-variant restrictions of allowed models, keyed "seriesId:modelId".
        /// </summary>
        private readonly CaseInsensitiveDictionary<ModelConstraint> _dictModelVariants = new CaseInsensitiveDictionary<ModelConstraint>();
        /// <summary>
        /// Matches one entry per ';'-separated item. An optional '[' marks a denial, SERIESID is
        /// letters, digits, '_' or '-', and an optional ':' is followed by models separated by
        /// commas or whitespace, each '*' or an id; a trailing ']' is consumed. For "A:m1,m2;[B]"
        /// it yields SERIESID A with MODEL captures m1 and m2, then SERIESID B with DENIAL "[" and
        /// no models.
        /// </summary>
        private readonly Regex _regSeries = new Regex(@"(^|;)\s*?(?'DENIAL'[[])?(?'SERIESID'[-\w]+)(\s*?\:([\s,]*(?'MODEL'\*|[-\w]+))*)?[]]?", RegexOptions.ExplicitCapture | RegexOptions.Singleline);

        /// <summary>
        /// Leaves both dictionaries empty, so the instance is unconstrained until rules are added.
        /// </summary>
        public SeriesModelConstraints() { }
        /// <summary>
        /// Mixed mode treats bracketed entries as denials and the others as allows.
        /// </summary>
        public SeriesModelConstraints(string seriesModelList) : this(SeriesModelConstraintType.Mixed, seriesModelList) { }
        /// <summary>
        /// Any constraint type other than the three handled cases leaves the instance empty and
        /// unconstrained.
        /// </summary>
        public SeriesModelConstraints(SeriesModelConstraintType constraintType, string seriesModelList)
        {
            switch (constraintType)
            {
                case SeriesModelConstraintType.Allow:
                    Allow(seriesModelList);
                    break;
                case SeriesModelConstraintType.Deny:
                    Deny(seriesModelList);
                    break;
                case SeriesModelConstraintType.Mixed:
                    AllowDenyMixed(seriesModelList);
                    break;
            }
        }
        /// <summary>
        /// Used only by GetFullyConstrained. The flag makes IsAllowed return false and every count
        /// return 0, whatever the dictionaries later hold.
        /// </summary>
        private SeriesModelConstraints(bool fullyConstrained)
        {
            _fullyConstrained = fullyConstrained;
        }

        /// <summary>
        /// Returns a new instance on each call, so denials added to one result do not reach
        /// another.
        /// </summary>
        public static SeriesModelConstraints GetFullyConstrained()
        {
            return new SeriesModelConstraints(true);
        }
        /// <summary>
        /// After Reset, an instance that was not fully constrained becomes unconstrained again.
        /// </summary>
        public void Reset()
        {
            _dictAllow.Clear();
            _dictDeny.Clear();
            _dictModelVariants.Clear();
        }

        /// <summary>
        /// A deny-only instance yields 0 from GetSeriesCount, not -1, so it is not unconstrained.
        /// </summary>
        public bool IsUnconstrained { get { return Unconstrained == GetSeriesCount(); } }
        public bool IsFullyConstrained { get { return _fullyConstrained; } }

        /// <summary>
        /// Counts every allow entry, including series that are also wholly denied.
        /// </summary>
        public bool HasAllowances { get { return _dictAllow.Count > 0; } }
        public bool HasDenials { get { return _dictDeny.Count > 0; } }

        #region Allow(SeriesIdentifier seriesId) //
        public void Allow(SeriesIdentifier seriesId)
        {
            // An unresolved identifier passes null, which the two-string overload ignores.
            var strSeriesId = seriesId.Unresolved ? null : seriesId.SeriesId;
            Allow(strSeriesId, null);
        }
        #endregion

        #region Allow(ModelIdentifier modelId) //
        public void Allow(ModelIdentifier modelId)
        {
            var strSeriesId = modelId.Unresolved ? null : modelId.SeriesId;
            var strModelId = modelId.Unresolved ? null : modelId.ModelId;
            Allow(strSeriesId, strModelId);
        }
        #endregion

        #region Allow(string seriesId, string modelId) //
        public void Allow(string seriesId, string modelId)
        {
            if (string.IsNullOrEmpty(seriesId)) return;
            // Builds "series:*" when no model is given, then reparses it through the list regex,
            // so both ids need to fit the list's id syntax. For example, ("A", null) becomes "A:*"
            // and maps A to AllModels.
            var strAllow = string.IsNullOrEmpty(modelId) ? seriesId + ":*" : seriesId + ":" + modelId;
            Allow(strAllow); // string.IsNullOrEmpty(seriesId) has already been checked
        }
        #endregion

        #region Allow(string seriesId, string modelId, string modelVariantId, bool excludeBaseModel) //
        /// <summary>
        /// Allows the model and narrows it to the variant; excludeBaseModel leaves the base model out.
        /// </summary>
        public void Allow(string seriesId, string modelId, string modelVariantId, bool excludeBaseModel)
        {
            // The model is allowed first, so variant restrictions sit on a model that is also
            // allowed. On a fully constrained instance that Allow does nothing, and the return
            // below skips the variants as well.
            Allow(seriesId, modelId);
            if (_fullyConstrained || string.IsNullOrEmpty(seriesId) || string.IsNullOrEmpty(modelId) || string.IsNullOrEmpty(modelVariantId)) return;
            var key = seriesId + ":" + modelId;
            _dictModelVariants.TryGetValue(key, out var prior);
            // Appends to the prior variants rather than replacing them; repeated variant ids are
            // not filtered here.
            var variants = prior == null ? new[] { modelVariantId } : prior.ModelVariants.Concat(new[] { modelVariantId });
            // IncludeBaseModel starts true and can only turn false. For example, (V1, false) gives
            // true, then (V2, true) gives false, then (V3, false) stays false.
            _dictModelVariants[key] = new ModelConstraint(modelId, variants, !excludeBaseModel && (prior?.IncludeBaseModel ?? true));
        }
        #endregion

        #region GetModelConstraint(string seriesId, string modelId) //
        /// <summary>
        /// The model's variant restriction, or null when its variants are not restricted.
        /// </summary>
        public ModelConstraint GetModelConstraint(string seriesId, string modelId)
        {
            // The key "seriesId:modelId" is matched case-insensitively; an empty part or an
            // unknown key gives null.
            if (string.IsNullOrEmpty(seriesId) || string.IsNullOrEmpty(modelId)) return null;
            return _dictModelVariants.TryGetValue(seriesId + ":" + modelId, out var constraint) ? constraint : null;
        }
        #endregion

        #region Allow(string seriesModelList) //
        /// <summary>
        /// The '[' marker is not examined here, so a bracketed entry is recorded as an allow.
        /// </summary>
        public void Allow(string seriesModelList)
        {
            if (_fullyConstrained) return;
            if (!string.IsNullOrEmpty(seriesModelList))
            {
                var mc = _regSeries.Matches(seriesModelList);
                foreach (Match m in mc)
                {
                    var strSeriesId = m.Groups["SERIESID"].Value;
                    HashSet<string> htModel;
                    // A series listed without models gets an empty set, which the count helpers
                    // read as all models.
                    if (!_dictAllow.TryGetValue(strSeriesId, out htModel)) htModel = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase);
                    foreach (Capture cap in m.Groups["MODEL"].Captures)
                    {
                        var strModel = cap.Value;
                        // A '*' switches the series to the shared set. A specific model after it
                        // replaces that set with a new one holding only this model, so "A:*,m1"
                        // ends as {m1}, while "A:m1,*" ends as all models.
                        if ("*" == strModel)
                            htModel = AllModels;
                        else if (AllModels == htModel)
                            htModel = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase)
                            {
                                strModel
                            };
                        else
                            htModel.Add(cap.Value);
                    }
                    // The write-back is needed because htModel may be a new set or the sentinel
                    // rather than the stored one.
                    _dictAllow[strSeriesId] = htModel;
                } // foreach match
            } // if seriesModelList has content
        }
        #endregion

        #region Deny(SeriesIdentifier seriesId) //
        public void Deny(SeriesIdentifier seriesId)
        {
            var strSeriesId = seriesId.Unresolved ? null : seriesId.SeriesId;
            Deny(strSeriesId, null);
        }
        #endregion

        #region Deny(ModelIdentifier modelId) //
        public void Deny(ModelIdentifier modelId)
        {
            var strSeriesId = modelId.Unresolved ? null : modelId.SeriesId;
            var strModelId = modelId.Unresolved ? null : modelId.ModelId;
            Deny(strSeriesId, strModelId);
        }
        #endregion

        #region Deny(string seriesId, string modelId) //
        public void Deny(string seriesId, string modelId)
        {
            if (string.IsNullOrEmpty(seriesId)) return;
            var strDeny = string.IsNullOrEmpty(modelId) ? seriesId + ":*" : seriesId + ":" + modelId;
            Deny(strDeny); // string.IsNullOrEmpty(seriesId) has already been checked
        }
        #endregion

        #region Deny(string seriesModelList) //
        /// <summary>
        /// The '[' marker is not examined here, and the fully constrained flag is not checked, so
        /// entries are recorded either way.
        /// </summary>
        public void Deny(string seriesModelList)
        {
            if (!string.IsNullOrEmpty(seriesModelList))
            {
                var mc = _regSeries.Matches(seriesModelList);
                foreach (Match m in mc)
                {
                    var strSeriesId = m.Groups["SERIESID"].Value;
                    // A new series defaults to AllModels, so "B" with no models denies the whole
                    // series. An existing whole-series denial is narrowed to the first specific
                    // model listed, while an existing specific set is extended.
                    if (!_dictDeny.TryGetValue(strSeriesId, out HashSet<string> htModel)) htModel = AllModels;
                    foreach (Capture cap in m.Groups["MODEL"].Captures)
                    {
                        var strModel = cap.Value;
                        if ("*" == strModel)
                            htModel = AllModels;
                        else if (AllModels == htModel)
                            htModel = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase)
                            {
                                strModel
                            };
                        else
                            htModel.Add(cap.Value);
                    }
                    _dictDeny[strSeriesId] = htModel;
                } // foreach match
            } // if seriesModelList has content
        }
        #endregion

        #region AllowDenyMixed(string seriesModelList) //
        public void AllowDenyMixed(string seriesModelList)
        {
            if (!string.IsNullOrEmpty(seriesModelList))
            {
                var mc = _regSeries.Matches(seriesModelList);
                foreach (Match m in mc)
                {
                    if (string.IsNullOrWhiteSpace(m.Value)) continue;
                    // An entry denies only when it opens with '[' and the whole match ends in ']';
                    // "[B" without the closing bracket is an allow.
                    var isDeny = "[" == m.Groups["DENIAL"].Value && m.Value.EndsWith("]");
                    var strSeriesId = m.Groups["SERIESID"].Value;
                    var dict = isDeny ? _dictDeny : _dictAllow;
                    HashSet<string> htModel;
                    // Both dictionaries default a new series to AllModels, so an entry without
                    // models covers the whole series in either mode.
                    if (!dict.TryGetValue(strSeriesId, out htModel)) htModel = AllModels;
                    foreach (Capture cap in m.Groups["MODEL"].Captures)
                    {
                        var strModel = cap.Value;
                        if ("*" == strModel)
                            htModel = AllModels;
                        else if (AllModels == htModel)
                            htModel = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase)
                            {
                                strModel
                            };
                        else
                            htModel.Add(cap.Value);
                    }
                    dict[strSeriesId] = htModel;
                } // foreach match
            } // if seriesModelList has content
        }
        #endregion

        #region RemoveAllow(SeriesIdentifier seriesId) //
        public void RemoveAllow(SeriesIdentifier seriesId)
        {
            var strSeriesId = seriesId.Unresolved ? null : seriesId.SeriesId;
            RemoveAllow(strSeriesId, null);
        }
        #endregion

        #region RemoveAllow(string seriesId) //
        public void RemoveAllow(string seriesId)
        {
            RemoveAllow(seriesId, null);
        }
        #endregion

        #region RemoveAllow(ModelIdentifier modelId) //
        public void RemoveAllow(ModelIdentifier modelId)
        {
            var strSeriesId = modelId.Unresolved ? null : modelId.SeriesId;
            var strModelId = modelId.Unresolved ? null : modelId.ModelId;
            RemoveAllow(strSeriesId, strModelId);
        }
        #endregion

        #region RemoveAllow(string seriesId, string modelId) //
        /// <summary>
        /// Does nothing on a fully constrained instance or for an empty series id. Removing the
        /// only allowed series leaves the allow list empty, which then allows every series.
        /// </summary>
        public void RemoveAllow(string seriesId, string modelId)
        {
            if (_fullyConstrained) return;
            if (string.IsNullOrEmpty(seriesId)) return;

            // If no model is specified, or if we've got a wildcard...
            if (string.IsNullOrEmpty(modelId) || "*" == modelId)
            {
                // ...then remove the whole series
                _dictAllow.Remove(seriesId);
            }
            else // we've got a specific model id
            {
                // If the series maps to AllModels or to an empty set, removing a specific model
                // finds nothing and all models stay allowed.
                if (_dictAllow.TryGetValue(seriesId, out HashSet<string> htModel))
                {
                    // Removing the last model drops the series, since an empty allow set would be
                    // read as all models of that series.
                    if (htModel.Remove(modelId) && 0 == htModel.Count) _dictAllow.Remove(seriesId);
                }
            }
        }
        #endregion

        #region Intersect(SeriesModelConstraints smc1, SeriesModelConstraints smc2) //
        /// <summary>
        /// Builds a new instance admitting only what both inputs admit, and neither input is
        /// modified. ModelConstraint objects present on one side only are shared with the result,
        /// and a null input counts as unconstrained.
        /// </summary>
        public static SeriesModelConstraints Intersect(SeriesModelConstraints smc1, SeriesModelConstraints smc2)
        {
            if (null == smc1) smc1 = new SeriesModelConstraints();
            if (null == smc2) smc2 = new SeriesModelConstraints();

            // Dealing with totally unconstrained cases first
            if (smc1.IsUnconstrained && smc2.IsUnconstrained)
                return new SeriesModelConstraints();

            // Action<target, seriesId, modelList> that adds all models in a list to target.allow[seriesId]
            var fnAddModelList2Allow = new System.Action<SeriesModelConstraints, string, IEnumerable<string>>(delegate (SeriesModelConstraints target, string seriesId, IEnumerable<string> models)
            {
                HashSet<string> modelSet = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase);
                // object.Equals on a HashSet compares references, so only the sentinel keeps its
                // identity. Any other set, including an empty one, is copied into a new
                // case-insensitive set, so the result does not share allow or deny sets with its
                // inputs.
                if (object.Equals(models, AllModels))
                {
                    modelSet = AllModels;
                }
                else
                {
                    foreach (string modelId in models)
                        modelSet.Add(modelId);
                }

                target._dictAllow[seriesId] = modelSet;
            });
            // Action<target, seriesId, modelList> that adds all models in a list to target.deny[seriesId]
            var fnAddModelList2Deny = new System.Action<SeriesModelConstraints, string, IEnumerable<string>>(delegate (SeriesModelConstraints target, string seriesId, IEnumerable<string> models)
            {
                // Same copying rule as for allows, applied to the deny dictionary.
                HashSet<string> modelSet = new HashSet<string>(System.StringComparer.InvariantCultureIgnoreCase);
                if (object.Equals(models, AllModels))
                {
                    modelSet = AllModels;
                }
                else
                {
                    foreach (string modelId in models)
                        modelSet.Add(modelId);
                }

                target._dictDeny[seriesId] = modelSet;
            });

            // Action<target, src> that uses all domains in src as allows and adds them as-is to target
            var fnUseAllAllows = new System.Action<SeriesModelConstraints, SeriesModelConstraints>(delegate (SeriesModelConstraints target, SeriesModelConstraints src)
            {
                // Copies every allow entry of src, including empty and all-model sets.
                foreach (string seriesId in src._dictAllow.Keys)
                    fnAddModelList2Allow(target, seriesId, src._dictAllow[seriesId]);
            });

            // Action<target, src1, src2> that finds the Allows from the intersection of src1.Allow and src2.Allow, and adds them to target
            var fnIntersectAllow = new System.Action<SeriesModelConstraints, SeriesModelConstraints, SeriesModelConstraints>(delegate (SeriesModelConstraints target, SeriesModelConstraints src1, SeriesModelConstraints src2)
            {
                // Series allowed on only one side are dropped from the result.
                var lstIntersection = src1._dictAllow.Keys.Intersect(src2._dictAllow.Keys);
                foreach (string seriesId in lstIntersection)
                {
                    HashSet<string> set1 = src1._dictAllow[seriesId];
                    HashSet<string> set2 = src2._dictAllow[seriesId];

                    // Empty sets and AllModels both mean all models, so such a side defers to the
                    // other. For example, {m1,m2} with all models gives {m1,m2}, {m1,m2} with
                    // {m2,m3} gives {m2}, and {m1} with {m3} drops the series.
                    var b1unspecified = (0 == set1.Count) || (AllModels == set1);
                    var b2unspecified = (0 == set2.Count) || (AllModels == set2);

                    if (b1unspecified && b2unspecified)
                        fnAddModelList2Allow(target, seriesId, AllModels);
                    else if (b1unspecified)
                        fnAddModelList2Allow(target, seriesId, set2);
                    else if (b2unspecified)
                        fnAddModelList2Allow(target, seriesId, set1);
                    else
                    {
                        var common = set1.Intersect(set2, System.StringComparer.InvariantCultureIgnoreCase).ToList();
                        if (common.Count > 0) fnAddModelList2Allow(target, seriesId, common);
                    }
                } // foreach seriesId
            });
            // Action<target, src1, src2> that finds the Denies from the union of src1.Deny and src2.Deny, and adds them to target
            var fnUnionDeny = new System.Action<SeriesModelConstraints, SeriesModelConstraints, SeriesModelConstraints>(delegate (SeriesModelConstraints target, SeriesModelConstraints src1, SeriesModelConstraints src2)
            {
                // A whole-series denial on either side wins. [A] with A:m1 gives all of A denied,
                // A:m1 with A:m2 gives {m1,m2}, and a series denied on one side only is carried
                // over.
                var lstUnion = src1._dictDeny.Keys.Union(src2._dictDeny.Keys);
                foreach (string seriesId in lstUnion)
                {
                    src1._dictDeny.TryGetValue(seriesId, out HashSet<string> set1);
                    src2._dictDeny.TryGetValue(seriesId, out HashSet<string> set2);

                    // The null check matters because a series missing from one side leaves its set
                    // null, and that must not count as a full denial.
                    var b1unspecified = (null != set1) && (0 == set1.Count || (AllModels == set1));
                    var b2unspecified = (null != set2) && (0 == set2.Count || (AllModels == set2));

                    if (b1unspecified || b2unspecified)
                        fnAddModelList2Deny(target, seriesId, AllModels);
                    else if (set1 != null && set2 != null)
                        fnAddModelList2Deny(target, seriesId, set1.Union(set2));
                    else // set1 or set2
                        fnAddModelList2Deny(target, seriesId, set1 ?? set2);
                } // foreach seriesId
            });

            // Step 1: Combine all Allows and Denies

            SeriesModelConstraints ret;

            // Fully constrained combined with anything stays fully constrained.
            if (smc1.IsFullyConstrained || smc2.IsFullyConstrained)
            {
                // The deny union below still adds entries to this fully constrained result.
                ret = GetFullyConstrained();
            }
            else
            {
                ret = new SeriesModelConstraints();

                // A side without allowances adds no allow restriction, so the other side's allows
                // are copied unchanged; if neither has any, the result has no allows.
                if (smc1.IsFullyConstrained || !smc1.HasAllowances)
                {
                    // simplistic optimization, as there can only ever be allows in these cases, they are
                    // added to the new one as-is, and not intersected
                    // ------------------------------------------------
                    fnUseAllAllows(ret, smc2);
                }
                else if (smc2.IsFullyConstrained || !smc2.HasAllowances)
                {
                    // (ditto)
                    fnUseAllAllows(ret, smc1);
                }
                else // normal intersection for constrained set
                {
                    fnIntersectAllow(ret, smc1, smc2);
                }

                // This check runs before denies are added, so it reflects only the allows. When
                // both sides had allow lists, an empty result means no series is allowed by both,
                // for example A on one side and B on the other. That result is made fully
                // constrained, since an empty allow list would otherwise allow every series.
                if (ret.IsUnconstrained)
                {
                    if ((!smc1.HasDenials && !smc2.HasDenials) || (smc1.HasAllowances && smc2.HasAllowances))
                    {
                        ret = GetFullyConstrained();
                    }
                }
            }

            // Runs after the allow step so that the fully constrained replacement above does not
            // lose the combined denials.
            fnUnionDeny(ret, smc1, smc2);

            // Variant restrictions of either side are kept; where both restrict a model, only the
            // variants both allow remain.
            foreach (var key in smc1._dictModelVariants.Keys.Union(smc2._dictModelVariants.Keys))
            {
                smc1._dictModelVariants.TryGetValue(key, out var mc1);
                smc2._dictModelVariants.TryGetValue(key, out var mc2);
                // When both sides restrict a model, for example V1,V2 with V2,V3, only V2 remains.
                // The base model stays included only if both sides include it.
                ret._dictModelVariants[key] = (mc1 == null || mc2 == null) ? (mc1 ?? mc2)
                    : new ModelConstraint(mc1.ModelId, mc1.ModelVariants.Intersect(mc2.ModelVariants, System.StringComparer.InvariantCultureIgnoreCase), mc1.IncludeBaseModel && mc2.IncludeBaseModel);
            }

            return ret;
        }
        #endregion

        #region public bool IsAllowed(string seriesId) //
        /// <summary>
        /// A series passes when it is not wholly denied and either no allow list exists or the
        /// series appears in it, whatever models are listed. A series with only some models denied
        /// still passes.
        /// </summary>
        public bool IsAllowed(string seriesId)
        {
            if (_fullyConstrained) return false;

            if (IsDenied(seriesId)) return false;

            if (0 == _dictAllow.Count || _dictAllow.ContainsKey(seriesId)) return true;

            return false;
        }
        #endregion
        #region public bool IsAllowed(string seriesId, string modelId) //
        /// <summary>
        /// The checks run in this order: full constraint, whole-series denial, model denial,
        /// absence from a non-empty allow list, then the allow set. For example, with allows A:m1
        /// and denies A:m2, (A,m1) is true, (A,m2), (A,m3) and (B,m1) are false.
        /// </summary>
        public bool IsAllowed(string seriesId, string modelId)
        {
            if (_fullyConstrained) return false;

            HashSet<string> htAllowModels, htDenyModels;
            var ai = getModelCountImpl(seriesId, out htAllowModels);
            var di = getDenyModelCountImpl(seriesId, out htDenyModels);

            // A deny count of 0 means the whole series is denied, since the fully constrained case
            // has already returned.
            if (0 == di) return false;

            if ((null != htDenyModels) && htDenyModels.Contains(modelId)) return false;

            if (_dictAllow.Count > 0 && !_dictAllow.ContainsKey(seriesId)) return false;

            // htAllowModels is null when no allow entry was looked up, and ai is -1 when the
            // series' set is empty or all models; either way the model passes.
            return (Unconstrained == ai) || (null == htAllowModels) || htAllowModels.Contains(modelId);
        }
        #endregion

        #region public bool IsDenied(string seriesId) //
        /// <summary>
        /// Only a deny entry covering all models counts. A series with specific denied models, or a
        /// fully constrained instance without a deny entry, gives false.
        /// </summary>
        public bool IsDenied(string seriesId)
        {
            return (_dictDeny.ContainsKey(seriesId) && 0 == getDenyModelCountImpl(seriesId));
        }
        #endregion
        #region public bool IsDenied(string seriesId, string modelId) //
        /// <summary>
        /// Returns true for every pair on a fully constrained instance, since the deny helper gives
        /// 0 there. Allows are not consulted, so a pair missing from the allow list is not reported
        /// as denied.
        /// </summary>
        public bool IsDenied(string seriesId, string modelId)
        {
            HashSet<string> htModels;

            var iDenyCount = getDenyModelCountImpl(seriesId, out htModels);

            return (0 == iDenyCount || (null != htModels && htModels.Contains(modelId)));
        }
        #endregion

        #region public int GetSeriesCount() //
        /// <summary>
        /// Counts allowed series that are not wholly denied. For example, allows A and B with [A]
        /// give 1, allows A with [A] give 0, a deny entry with no allows gives 0, and no entries at
        /// all gives -1.
        /// </summary>
        public int GetSeriesCount()
        {
            if (_fullyConstrained) return AllConstrained;

            int iDenySeries = _dictDeny.Count;
            int iSeries;

            if (iDenySeries > 0)
            {
                // get the list of series in the deny list under which no models are specified - entire series counts as denied
                var lstDeny = from kvp in _dictDeny where (getDenyModelCountImpl(kvp.Key) == AllConstrained) select kvp.Key;
                // see which allows are not denied entirely
                iSeries = _dictAllow.Keys.Except(lstDeny).Count();

            }
            else
            {
                iSeries = _dictAllow.Count;
            }

            if (0 != iSeries) return iSeries;

            if (iDenySeries > 0) return AllConstrained;

            return Unconstrained; // -1
        }
        #endregion
        #region public int GetDenySeriesCount() //
        public int GetDenySeriesCount()
        {
            if (_fullyConstrained) return AllConstrained;
            return _dictDeny.Count;
        }
        #endregion

        #region public int GetModelCount(string seriesId) //
        /// <summary>
        /// Returns -1 when the series' models are unrestricted and 0 when the series has no allow
        /// entry while GetSeriesCount is not -1. Otherwise it returns the number of listed models;
        /// a fully constrained instance gives 0.
        /// </summary>
        public int GetModelCount(string seriesId)
        {
            return getModelCountImpl(seriesId);
        }
        #endregion

        #region int getModelCountImpl(string seriesId) //
        private int getModelCountImpl(string seriesId)
        {
            HashSet<string> htModels;
            return getModelCountImpl(seriesId, out htModels);
        }
        #endregion
        #region int getModelCountImpl(string seriesId, out HashSet<string> models) //
        /// <summary>
        /// Calls GetSeriesCount each time, which walks the dictionaries. models stays null for a 0
        /// result and when no allow list exists; for an empty or all-models set it is returned
        /// along with -1.
        /// </summary>
        private int getModelCountImpl(string seriesId, out HashSet<string> models)
        {
            models = null;
            if (_fullyConstrained) return AllConstrained; // 0

            if (Unconstrained != GetSeriesCount())
            {
                if (!_dictAllow.TryGetValue(seriesId, out models)) return AllConstrained;    // 0
                if (0 != models.Count && AllModels != models) return models.Count;
            }
            return Unconstrained; // -1
        }
        #endregion

        #region int getDenyModelCountImpl(string seriesId) //
        private int getDenyModelCountImpl(string seriesId)
        {
            HashSet<string> htModels;
            return getDenyModelCountImpl(seriesId, out htModels);
        }
        #endregion
        #region int getDenyModelCountImpl(string seriesId, out HashSet<string> models) //
        /// <summary>
        /// Returns -1 when there are no denials or the series has no deny entry, 0 when the whole
        /// series is denied or the instance is fully constrained, and otherwise the count of denied
        /// models; models is set only when an entry exists.
        /// </summary>
        private int getDenyModelCountImpl(string seriesId, out HashSet<string> models)
        {
            models = null;
            if (_fullyConstrained) return AllConstrained;
            if (0 != GetDenySeriesCount())
            {
                if (!_dictDeny.TryGetValue(seriesId, out models)) return Unconstrained;
                if (0 != models.Count && AllModels != models) return models.Count;
                return AllConstrained;
            }
            return Unconstrained;
        }
        #endregion

        #region public string ToDebugString(string linePrefix = "") //
        /// <summary>
        /// Each field begins on a new CRLF line with linePrefix. The two dictionaries are rendered
        /// with the prefix widened by spaces so their lines align under the value column.
        /// </summary>
        public string ToDebugString(string linePrefix = "")
        {
            return string.Format(
                              "\r\n{0}IsFullyConstrained:   {1}" +
                              "\r\n{0}IsUnconstrained:      {2}" +
                              "\r\n{0}GetSeriesCount():     {3}" +
                              "\r\n{0}GetDenySeriesCount(): {4}" +
                              "\r\n{0}_dictAllow:           {5}" +
                              "\r\n{0}_dictDeny:            {6}",
                              linePrefix,
                              Diag.ObjectInfo(IsFullyConstrained),
                              Diag.ObjectInfo(IsUnconstrained),
                              Diag.NumberInfo(GetSeriesCount()),
                              Diag.NumberInfo(GetDenySeriesCount()),
                              _dictAllow?.ToDebugString(linePrefix + "                      ") ?? "[null]",
                              _dictDeny?.ToDebugString(linePrefix + "                      ") ?? "[null]");
        }
        #endregion
    }
}
