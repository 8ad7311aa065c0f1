using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.CalcEngine.Diagnostics
{
    /// <summary>
    /// One formula evaluated for one value.
    /// </summary>
    public class FormulaEvaluation
    {
        public string FormulaId { get; set; }

        public string SelectionPath { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Why the value is an error, null when it is none.
        /// </summary>
        public string Error { get; set; }

        public double ElapsedMilliseconds { get; set; }
    }

    /// <summary>
    /// What one recalculation did: the properties changed, the formulas evaluated with their
    /// results and errors, and its duration. Sent to the client after each recalculation.
    /// </summary>
    public class CalculationDiagnostics
    {
        public DateTime Started { get; set; }

        public double ElapsedMilliseconds { get; set; }

        public List<string> ChangedProperties { get; } = new List<string>();

        public List<FormulaEvaluation> Evaluations { get; } = new List<FormulaEvaluation>();

        public List<string> Errors { get; } = new List<string>();

        public int ErrorCount => Evaluations.Count(e => e.Error != null) + Errors.Count;
    }

    /// <summary>
    /// Collects the diagnostics of a recalculation when passed to ICalculationEngine.ApplyChanges.
    /// </summary>
    public class CalculationInstrumenter
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public CalculationDiagnostics Diagnostics { get; } = new CalculationDiagnostics();

        public void Start()
        {
            Diagnostics.Started = DateTime.UtcNow;
            _stopwatch.Restart();
        }

        public void Stop()
        {
            _stopwatch.Stop();
            Diagnostics.ElapsedMilliseconds += _stopwatch.Elapsed.TotalMilliseconds;
        }

        public void PropertyChanged(SelectionPath path) => Diagnostics.ChangedProperties.Add(path.ToString());

        public void FormulaEvaluated(string formulaId, SelectionPath path, object value, string error, TimeSpan elapsed) =>
            Diagnostics.Evaluations.Add(new FormulaEvaluation
            {
                FormulaId = formulaId,
                SelectionPath = path?.ToString(),
                Value = value,
                Error = error,
                ElapsedMilliseconds = elapsed.TotalMilliseconds,
            });

        public void Error(string message) => Diagnostics.Errors.Add(message);
    }
}
