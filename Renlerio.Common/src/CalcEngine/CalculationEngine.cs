/*
 * Compiles a series' formula records once into a dependency structure and then recalculates
 * configuration data incrementally from it. getCompiled builds a Compiled snapshot lazily under a
 * lock and publishes it through a volatile field, and Initialize discards it so the next call
 * rebuilds against the new context. compile parses each record and collects the property
 * references in its tree, resolving them against the categories of the record's bound properties
 * to fill Dependents. It maps every bound property to its formula in SourcedBy and orders the
 * formulas so that sources come before the formulas reading them. ApplyChanges writes the changes,
 * gathers every formula reachable from changed or marked properties through Dependents, and
 * evaluates those formulas in that order, once per selection of each bound category, through
 * FormulaEvaluator. Parse, duplicate-binding and cycle problems are collected as text and passed
 * to the instrumenter on every call rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Formulas.Parsing;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.CalcEngine.Values;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Calculates the formula-bound properties of configurations of one series. One engine holds
    /// the parsed formulas and their dependencies; the configuration data is passed to each call,
    /// so an engine serves every configuration of its series.
    /// </summary>
    [CLSCompliant(false)]
    public interface ICalculationEngine
    {
        /// <summary>
        /// Set by Initialize; its Formulas is replaced by the factory's lookup the first time the
        /// formulas are compiled.
        /// </summary>
        ConfigContext Context { get; }

        /// <summary>
        /// Sets the context; the formulas are built by the factory when first needed.
        /// </summary>
        void Initialize(ConfigContext context, Func<FormulaRecordLookup> formulasFactory);

        /// <summary>
        /// Builds, parses and links the formulas; later calls do nothing.
        /// </summary>
        void InitializeFormulas();

        /// <summary>
        /// Merges the pending changes into configData and recalculates every formula that depends
        /// on them or was marked for recalculation, in dependency order. Returns configData.
        /// </summary>
        ConfigData ApplyChanges(ConfigData configData, ConfigData changes, CalculationInstrumenter instrumenter = null);

        /// <summary>
        /// Ids of the formulas that reference any of the properties as written ("[C.P]", or "[.P]"
        /// with a null category).
        /// </summary>
        IEnumerable<string> GetFormulasReferencingProperties(IEnumerable<PropertyReference> propertyReferences);

        /// <summary>
        /// Bindings of the given formula ids as recorded in the context's formula lookup; unknown
        /// ids add nothing and duplicates are not removed.
        /// </summary>
        IEnumerable<PropertyBinding> GetPropertiesSourcedByFormulas(IEnumerable<string> formulaIds);
    }

    /// <summary>
    /// The compiled formulas are built at most once per Initialize, under _sync, and then shared by
    /// all calls.
    /// </summary>
    [CLSCompliant(false)]
    public class CalculationEngine : ICalculationEngine
    {
        /// <summary>
        /// One formula record together with the references it reads, resolved to concrete
        /// categories for the dependency maps; InCycle is set when sorting could not place it after
        /// all its sources.
        /// </summary>
        private sealed class CompiledFormula
        {
            public string Id;
            public FormulaRecord Record;
            public HashSet<PropertyReference> ResolvedReferences = new HashSet<PropertyReference>();
            public bool InCycle;
        }

        /// <summary>
        /// Nothing changes this object after compile returns, so readers use it without locking; a
        /// recompile replaces the whole object through one assignment to _compiled.
        /// </summary>
        private sealed class Compiled
        {
            /// <summary>
            /// Every formula, sources before readers, with formulas left over by the cycle check at
            /// the end.
            /// </summary>
            public List<CompiledFormula> Order = new List<CompiledFormula>();
            /// <summary>
            /// Resolved reference to the formulas reading it; ApplyChanges follows it to spread
            /// recalculation from a changed property.
            /// </summary>
            public Dictionary<PropertyReference, List<CompiledFormula>> Dependents = new Dictionary<PropertyReference, List<CompiledFormula>>();
            /// <summary>
            /// Bound property to the formula computing it; when two formulas bind the same
            /// property, the later one in lookup order is kept.
            /// </summary>
            public Dictionary<PropertyReference, CompiledFormula> SourcedBy = new Dictionary<PropertyReference, CompiledFormula>();
            /// <summary>
            /// References exactly as written in the formula text, not resolved, to formula ids;
            /// only GetFormulasReferencingProperties uses it.
            /// </summary>
            public Dictionary<PropertyReference, HashSet<string>> Referencing = new Dictionary<PropertyReference, HashSet<string>>();
            public List<string> Errors = new List<string>();
        }

        private readonly IFormulaParser _parser;
        /// <summary>
        /// Guards Context, the factory and the building of _compiled.
        /// </summary>
        private readonly object _sync = new object();
        private Func<FormulaRecordLookup> _formulasFactory;
        /// <summary>
        /// Volatile so that the read without the lock in getCompiled sees a Compiled that another
        /// thread has fully built and assigned.
        /// </summary>
        private volatile Compiled _compiled;

        public CalculationEngine(IFormulaParser parser)
        {
            _parser = parser ?? throw new ArgumentNullException(nameof(parser));
        }

        public ConfigContext Context { get; private set; }

        public void Initialize(ConfigContext context, Func<FormulaRecordLookup> formulasFactory)
        {
            lock (_sync)
            {
                // The throw happens before the assignment, so a null context leaves the previous
                // state unchanged.
                Context = context ?? throw new ArgumentNullException(nameof(context));
                _formulasFactory = formulasFactory;
                // Dropping the compiled formulas makes the next call recompile against the new
                // context and factory.
                _compiled = null;
            }
        }

        public void InitializeFormulas() => getCompiled();

        private Compiled getCompiled()
        {
            // Fast path without the lock; the second check inside the lock keeps two threads from
            // compiling at once.
            var compiled = _compiled;
            if (compiled != null) return compiled;
            lock (_sync)
            {
                if (_compiled != null) return _compiled;
                if (Context == null) throw new InvalidOperationException("The calculation engine is not initialized.");
                // The factory's lookup wins; without a factory, or when it returns null, the
                // context's existing lookup is kept, and an empty one is created when there is
                // none. The result is written back to Context.Formulas, which
                // GetPropertiesSourcedByFormulas reads.
                Context.Formulas = _formulasFactory?.Invoke() ?? Context.Formulas ?? new FormulaRecordLookup();
                return _compiled = compile(Context.Formulas);
            }
        }

        private Compiled compile(FormulaRecordLookup formulas)
        {
            var result = new Compiled();
            var all = new List<CompiledFormula>();
            foreach (var entry in formulas)
            {
                var formula = new CompiledFormula { Id = entry.Key, Record = entry.Value };
                all.Add(formula);
                var record = entry.Value;
                try
                {
                    // A null Code is parsed as empty text, which FormulaParser rejects as an empty
                    // formula, so such a record ends up with a parse error.
                    var tree = _parser.Parse(record.Code ?? string.Empty);
                    // Aggregate flags are set before the parse modifier runs, so a modifier sees
                    // them and may change them.
                    markAggregateArguments(tree.Root);
                    Context.FormulaParseModifier?.ModifyFormulaTree(entry.Key, tree);
                    // The tree and the error are stored on the record itself; evaluate later reads
                    // the tree from there.
                    record.Tree = tree;
                    record.ParseError = null;
                }
                catch (Exception ex)
                {
                    // A formula that fails to parse still gets a slot in Order and in SourcedBy,
                    // but has no references, so only marking its bound property makes it run, and
                    // then it yields Invalid with this error.
                    record.Tree = null;
                    record.ParseError = ex.Message;
                    result.Errors.Add($"Formula {entry.Key}: {ex.Message}");
                    continue;
                }

                // Only CalcProperty nodes whose token parses as a reference count; references that
                // do not parse are dropped here and fail later, during evaluation.
                var references = record.Tree.Root.Descendants()
                    .Where(n => n.NodeType == FormulaNodeType.CalcProperty)
                    .Select(n => PropertyReference.TryParse(n.Token, out var r) ? r : null)
                    .Where(r => r != null).Distinct().ToList();
                foreach (var r in references)
                    addTo(result.Referencing, r, entry.Key);
                // Relative references are resolved once per distinct bound category, compared
                // case-insensitively. A formula bound to [A.X] and [B.X] that reads [.H] and [A.D]
                // gets A.H, B.H and A.D. A formula with no bound category gets no resolved
                // references and is never reached through Dependents.
                foreach (var category in record.BoundProperties.Select(b => b.PropRef?.CategoryKey).Where(c => c != null).Distinct(StringComparer.OrdinalIgnoreCase))
                    foreach (var r in references)
                        formula.ResolvedReferences.Add(resolveForDependency(r, category, record.RuleFlagIds));
                foreach (var r in formula.ResolvedReferences)
                    addTo(result.Dependents, r, formula);
            }

            // Runs over all formulas; a later formula replaces an earlier one on the same bound
            // property, and the conflict is recorded. A formula that binds the same property twice
            // is not reported.
            foreach (var formula in all)
                foreach (var binding in formula.Record.BoundProperties.Where(b => b.PropRef != null))
                {
                    if (result.SourcedBy.TryGetValue(binding.PropRef, out var other) && other != formula)
                        result.Errors.Add($"{binding.PropRef} is bound to formulas {other.Id} and {formula.Id}; {formula.Id} is used.");
                    result.SourcedBy[binding.PropRef] = formula;
                }

            // Sorting needs SourcedBy complete, because a formula's prerequisites are found
            // through it.
            result.Order = sortByDependency(all, result);
            return result;
        }

        // the arguments external functions take as whole columns
        private void markAggregateArguments(FormulaNode root)
        {
            var functions = Context.ExternalFunctions;
            if (functions == null) return;
            foreach (var node in root.Descendants().Where(n => n.NodeType == FormulaNodeType.ExternalFunctionCall))
            {
                node.IsAggregateFunction = functions.IsAggregateFunction(node.Token);
                for (int i = 0; i < node.Children.Count; i++)
                    node.Children[i].IsAggregateArgument = functions.IsAggregateArgument(node.Token, i);
            }
        }

        /// <summary>
        /// Uses the same rule as FormulaEvaluator.Resolve, so the dependency key matches what is
        /// read. In a rule flag formula, a relative reference or one to the rule flag category
        /// becomes the option's rule flag property value; otherwise a relative reference takes the
        /// bound category and an absolute one stays as written.
        /// </summary>
        private static PropertyReference resolveForDependency(PropertyReference reference, string boundCategory, (string CategoryId, string OptionId)? ruleFlagIds)
        {
            if (ruleFlagIds.HasValue && (reference.IsRelative || string.Equals(reference.CategoryKey, ruleFlagIds.Value.CategoryId, StringComparison.OrdinalIgnoreCase)))
                return SelectionPath.MakeForRuleFlagPropertyValue(ruleFlagIds.Value.OptionId, reference.PropertyKey).GetPropertyReference();
            return reference.IsRelative ? reference.ChangeCategory(boundCategory) : reference;
        }

        // A formula comes after the formulas computing the properties it reads. Formulas on a
        // cycle are put last, in their given order, and reported.
        private static List<CompiledFormula> sortByDependency(List<CompiledFormula> all, Compiled compiled)
        {
            // The formulas sourcing any reference a formula reads; the formula itself is excluded,
            // so reading its own bound property does not count as a cycle.
            var prerequisites = all.ToDictionary(f => f, f => new HashSet<CompiledFormula>(
                f.ResolvedReferences.Select(r => compiled.SourcedBy.TryGetValue(r, out var source) ? source : null).Where(s => s != null && s != f)));
            var order = new List<CompiledFormula>();
            var done = new HashSet<CompiledFormula>();
            // Repeats passes until one adds nothing, each adding in the given order every formula
            // whose prerequisites are placed. Candidates are listed before the pass adds anything,
            // so if F1 reads a property sourced by F2, pass 1 adds F2 and pass 2 adds F1.
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (var f in all.Where(f => !done.Contains(f) && prerequisites[f].All(done.Contains)).ToList())
                {
                    order.Add(f);
                    done.Add(f);
                    progress = true;
                }
            }
            // What is left lies on a cycle or reads, directly or indirectly, from one; all of it
            // is flagged InCycle and still evaluated, in the given order.
            foreach (var f in all.Where(f => !done.Contains(f)))
            {
                f.InCycle = true;
                compiled.Errors.Add($"Formula {f.Id} is part of a circular reference.");
                order.Add(f);
            }
            return order;
        }

        /// <summary>
        /// Creates the collection on first use of a key and skips an item already present, so
        /// repeated adds keep one entry.
        /// </summary>
        private static void addTo<TValue, TItem>(Dictionary<PropertyReference, TValue> map, PropertyReference key, TItem item) where TValue : ICollection<TItem>, new()
        {
            if (!map.TryGetValue(key, out var items)) map[key] = items = new TValue();
            if (!items.Contains(item)) items.Add(item);
        }

        public ConfigData ApplyChanges(ConfigData configData, ConfigData changes, CalculationInstrumenter instrumenter = null)
        {
            // Compiling happens here on the first call, before any data is touched.
            var compiled = getCompiled();
            instrumenter?.Start();
            // Compile errors are reported again on every call, since the Compiled snapshot keeps
            // them.
            foreach (var error in compiled.Errors)
                instrumenter?.Error(error);

            var marked = configData.TakePendingRecalculation().ToList();
            var changed = new HashSet<PropertyReference>();
            // A null changes object applies nothing; the entries are copied before the data is
            // written.
            foreach (var (path, value) in changes?.EnumEntries().ToList() ?? new List<(SelectionPath, object)>())
            {
                // A Recalculate marker clears the property and marks it, but does not count as a
                // change of its own.
                if (value == ConfigData.ChangeMarker.Recalculate)
                {
                    configData.InitProperty(path, null);
                    marked.Add(path);
                    continue;
                }
                if (value == ConfigData.ChangeMarker.Deleted)
                    configData.DeleteProperty(path);
                else
                    configData.SetProperty(path, value);
                // Changes are keyed by property reference, the key Dependents uses, so every
                // selection of a category shares one entry.
                changed.Add(path.GetPropertyReference());
                instrumenter?.PropertyChanged(path);
            }

            // formulas marked for recalculation, then every formula reading a changed or
            // recalculated property, transitively
            var dirty = new HashSet<CompiledFormula>();
            // A marked path makes its source formula dirty; a marked path with no source only
            // spreads to the formulas reading it.
            foreach (var path in marked)
                if (compiled.SourcedBy.TryGetValue(path.GetPropertyReference(), out var formula)) dirty.Add(formula);
            // Seeds the walk with changed properties, marked properties and the outputs of the
            // formulas already dirty.
            var pending = new Queue<PropertyReference>(changed.Concat(marked.Select(p => p.GetPropertyReference()))
                .Concat(dirty.SelectMany(f => f.Record.BoundProperties).Select(b => b.PropRef)).Where(r => r != null));
            // Breadth-first over Dependents; a formula's outputs are queued only when it first
            // becomes dirty, so cycles end. If F reads A.W and binds A.V, and G reads A.V, a
            // change of A.W makes F and then G dirty.
            while (pending.Count > 0)
            {
                if (!compiled.Dependents.TryGetValue(pending.Dequeue(), out var dependents)) continue;
                foreach (var formula in dependents)
                    if (dirty.Add(formula))
                        foreach (var binding in formula.Record.BoundProperties.Where(b => b.PropRef != null))
                            pending.Enqueue(binding.PropRef);
            }

            // Running dirty formulas in Order makes a formula see the new values of dirty sources
            // already evaluated in this call.
            foreach (var formula in compiled.Order.Where(dirty.Contains))
                evaluate(formula, configData, instrumenter);

            instrumenter?.Stop();
            return configData;
        }

        private void evaluate(CompiledFormula formula, ConfigData configData, CalculationInstrumenter instrumenter)
        {
            // Each bound property with a category is computed for every selection present in that
            // category; categories missing from the data are skipped.
            foreach (var binding in formula.Record.BoundProperties.Where(b => b.PropRef?.CategoryKey != null))
            {
                if (!configData.TryGetValue(binding.PropRef.CategoryKey, out var category)) continue;
                // The keys are copied so that SetProperty can write into the same category during
                // the loop.
                foreach (var selectionKey in category.Keys.ToList())
                {
                    var path = new SelectionPath(binding.PropRef.CategoryKey, selectionKey, binding.PropRef.PropertyKey);
                    var watch = Stopwatch.StartNew();
                    var (value, error) = evaluate(formula, path, configData);
                    // An error value is stored as its Text, while the instrumenter receives the
                    // SpecialValue itself.
                    configData.SetProperty(path, value is SpecialValue special ? special.Text : value);
                    instrumenter?.FormulaEvaluated(formula.Id, path, value, error, watch.Elapsed);
                }
            }
        }

        /// <summary>
        /// Returns the value and the reason to report, with a null reason when the result is good.
        /// </summary>
        private (object value, string error) evaluate(CompiledFormula formula, SelectionPath path, ConfigData configData)
        {
            var record = formula.Record;
            // A formula that did not parse yields Invalid with its parse error, without evaluating
            // anything.
            if (record.Tree == null) return (SpecialValue.Invalid, "Formula does not parse: " + record.ParseError);
            // A new evaluator for each path, so the first-error reason never carries over between
            // values.
            var evaluator = new FormulaEvaluator(configData, Context, formula.Id, record, path);
            object value;
            try
            {
                // Exceptions, such as the FormatException for a reference that does not parse,
                // become Invalid below rather than stopping the whole recalculation.
                value = evaluator.Evaluate(record.Tree.Root);
            }
            catch (Exception ex)
            {
                return (SpecialValue.Invalid, $"{ex.GetType().Name}: {ex.Message}");
            }
            // An array result, such as all selections of a category, keeps only its first element;
            // an empty array gives null.
            if (value is object[] values) value = values.FirstOrDefault();
            // When the property key is known in Context.Properties, a non-error value is converted
            // to its declared type, and a failed conversion gives Invalid.
            if (!(value is SpecialValue) && Context.Properties != null && Context.Properties.TryGetValue(path.PropertyKey, out var property)
                && !ValueConverter.TryConvert(value, property?.Type, out value))
                return (SpecialValue.Invalid, $"Value is no {property.Type.Name}");
            // The evaluator's own reason comes first; an error value without one came from a
            // referenced property or function; a formula in a cycle keeps its value but reports
            // the cycle.
            return (value, evaluator.Error ?? (value is SpecialValue ? "Error value of a referenced property or function" : formula.InCycle ? "Circular reference" : null));
        }

        /// <summary>
        /// Matches only references as written, so "[.P]" matches a reference with a null category,
        /// not the categories it resolves to; ids are deduplicated case-insensitively.
        /// </summary>
        public IEnumerable<string> GetFormulasReferencingProperties(IEnumerable<PropertyReference> propertyReferences)
        {
            var compiled = getCompiled();
            return propertyReferences
                .SelectMany(r => compiled.Referencing.TryGetValue(r, out var ids) ? ids : Enumerable.Empty<string>())
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public IEnumerable<PropertyBinding> GetPropertiesSourcedByFormulas(IEnumerable<string> formulaIds)
        {
            // Compiling first makes sure Context.Formulas already holds the factory's lookup.
            getCompiled();
            return formulaIds
                .SelectMany(id => Context.Formulas.TryGetValue(id, out var record) ? record.BoundProperties : Enumerable.Empty<PropertyBinding>())
                .ToList();
        }
    }
}
