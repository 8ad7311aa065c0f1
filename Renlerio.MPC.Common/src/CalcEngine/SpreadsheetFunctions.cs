/*
 * Spreadsheet ROW and COLUMN functions: each reports the selection's position from the data
 * adapter plus one, as a double, and ignores its arguments.
 */
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Functions;

namespace Renlerio.MPC.Common.CalcEngine
{
    internal static class SpreadsheetFunctions
    {
        public static object Row(IConfigDataAdapter dataAdapter, ExternalFunctionContext context, object[] args) =>
            (double)(dataAdapter.GetRow(context.SelectionPath) + 1);

        public static object Column(IConfigDataAdapter dataAdapter, ExternalFunctionContext context, object[] args) =>
            (double)(dataAdapter.GetColumn(context.SelectionPath) + 1);
    }
}
