/*
 * A format string, a descriptor and a culture name, each of which can be read and set.
 */
namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	public interface IDCPropertyFormat
	{
		string DesignCenterFormat { get; set; }
		string Descriptor { get; set; }
		string FormatCulture { get; set; }
	}
}
