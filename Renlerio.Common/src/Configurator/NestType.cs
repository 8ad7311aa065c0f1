using System;

namespace Renlerio.Common.Configurator
{
	/// <summary>
	/// Enum to help set what type of product parent/child nests to return.  Use bitwise
	/// operations to easily set what you want returned.  Example:  to get General and
	/// Child nests, set myNestType = NestType.General | NestType.Child
	/// </summary>
	[Flags]
	public enum NestType
	{
		/// <summary>
		/// General (no usages define as parent or child) nests.
		/// </summary>
		General = 0,
		/// <summary>
		/// Parent nests.
		/// </summary>
		Parent = 1,
		/// <summary>
		/// Child nests.
		/// </summary>
		Child = 2,
		/// <summary>
		/// Any nests.
		/// </summary>
		Any = Parent | Child,
		/// <summary>
		/// Same as <see cref="General"/>: no parent or child usage.
		/// </summary>
		Unspecified = General,
		/// <summary>
		/// Same as <see cref="Parent"/>.
		/// </summary>
		ParentOnly = Parent,
		/// <summary>
		/// Same as <see cref="Child"/>.
		/// </summary>
		ChildOnly = Child,
		/// <summary>
		/// Same as <see cref="General"/>: a series that nests in no other.
		/// </summary>
		Standalone = General,
		/// <summary>
		/// Nests at series level.
		/// </summary>
		Series = 4,
		/// <summary>
		/// Nests at site level; series info reads it as <see cref="Series"/>.
		/// </summary>
		Site = 8
	}
}
