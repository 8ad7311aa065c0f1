/*
 * Securable type ids: None is -1 and DefaultUser 0, while the custom, Windows and MS CRM kinds
 * start at 10, 20 and 30.
 */
namespace Renlerio.Common.Configurator
{
	public enum SecurableTypeId
	{
		None				= -1,

		DefaultUser			=  0,

		CustomUser			= 10,
		CustomGroup			= 11,

		WindowsUser			= 20,
		WindowsGroup		= 21,
		
		MSCrmBusinessUnit	= 30,
		MSCrmRole			= 31,
		MSCrmTeam			= 32,
		MSCrmUser			= 33,
		MSCrmContact		= 34,
		MSCrmAccount		= 35,
		MSCrmTerritory		= 36,
		MSCrmSite			= 37,
		MSCrmOrganization	= 38,
		MSCrmRootRole		= 39
	}
}
