using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// Decorate instances of <see cref="CustomFunctionBase"/> with this attribute when they are defined by your
	/// assemblies but are to be ignored by the configurator.  This feature allows you to derive from <see cref="CustomFunctionBase"/> indirectly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class IgnoreCustomFunctionAttribute : Attribute
	{}
}
