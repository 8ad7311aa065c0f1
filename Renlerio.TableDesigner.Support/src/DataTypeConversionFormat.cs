/*
 * Formats for converting values; besides None, only one month-day-year-time pattern exists.
 */
namespace Renlerio.TableDesigner.Support
{
	public enum DataTypeConversionFormat
	{
		None = 0,
		MMDDYYYY_HHMMSS = 1
	}
}
