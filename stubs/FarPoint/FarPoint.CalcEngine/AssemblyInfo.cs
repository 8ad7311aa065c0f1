// FarPoint.CalcEngine replacement: the Spread replacement renders expressions to formula text and maps
// errors to Excel codes through internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FarPoint.Web.Spread")]
