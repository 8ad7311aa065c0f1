/*
 * Message setting types, numbered explicitly from Error (0) to DeadLock (8).
 */
namespace Renlerio.Common.Configuration.Settings
{
	public enum MessageSettingType
	{
		Error = 0,
		Add = 1,
		Delete = 2,
		Exclude = 3,
		Require = 4,
		General = 5,
		Suggest = 6,
		PropValueAssign = 7,
		DeadLock = 8
	}
}
