namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	/// <summary>
	/// BOM data of an assembly category; only assemblies may link to their parent option.
	/// </summary>
	public interface IAssemblyBomInfo : IBomInfo
	{
	}

	/// <summary>
	/// BOM data of a material or operation category, placed under an assembly category.
	/// </summary>
	public interface IComponentBomInfo : IBomInfo
	{
	}
}
