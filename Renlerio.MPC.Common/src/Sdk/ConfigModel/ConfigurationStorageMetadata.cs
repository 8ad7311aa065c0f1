/*
 * Describes how a category takes part in a bill of materials, with one subclass per usage.
 * BomInfo.Create maps a usage to a descriptor. Assembly descriptors keep the given category id,
 * sequence and parent link. Material and operation descriptors keep the id and sequence but always
 * report no parent link. Line-item and unrecognised usages get shared singletons whose properties
 * are fixed and whose setters discard writes, so no category can change the instance others share.
 */
using Renlerio.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class AssemblyBomInfo : BomInfo, IAssemblyBomInfo
	{
		public override CategoryUsage Usage => CategoryUsage.Assembly;
	}

	public sealed class MaterialBomInfo : BomInfo, IComponentBomInfo
	{
		public override CategoryUsage Usage => CategoryUsage.Material;

		public override bool LinkToParent
		{
			// Components never link to their parent; writes to this property are ignored.
			get => false;
			set { /* do nothing */ }
		}
	}

	public sealed class OperationBomInfo : BomInfo, IComponentBomInfo
	{
		public override CategoryUsage Usage => CategoryUsage.Operation;

		public override bool LinkToParent
		{
			get => false;
			set { /* do nothing */ }
		}
	}

	public abstract class BomInfo : IBomInfo
	{
		public abstract CategoryUsage Usage { get; }

		internal static BomInfo Create(CategoryUsage usage, string assyCatId, int seq, bool linkToParent)
		{
			switch (usage)
			{
				case CategoryUsage.LineItem:
					// Returns the shared instance, so the id, sequence and link arguments are not
					// used.
					return LineItem;
				case CategoryUsage.Assembly:
					return new AssemblyBomInfo { AssemblyCategoryId = assyCatId, Seq = seq, LinkToParent = linkToParent };
				case CategoryUsage.Material:
					return new MaterialBomInfo { AssemblyCategoryId = assyCatId, Seq = seq };
				case CategoryUsage.Operation:
					return new OperationBomInfo { AssemblyCategoryId = assyCatId, Seq = seq };
				// Any other usage, including Empty, yields the shared empty descriptor.
				default:
					return Empty;
			}
		}

		/// <summary>
		/// Shared across every caller; their overridden setters discard every write.
		/// </summary>
		public static BomInfo Empty { get; } = new EmptyBomInfo();
		public static BomInfo LineItem { get; } = new LineItemBomInfo();

		public virtual string AssemblyCategoryId { get; set; }
		public virtual int Seq { get; set; }
		public virtual bool LinkToParent { get; set; }
	}

	/// <summary>
	/// Represents BOM data for an uninitialized IBomInfo
	/// </summary>
	public sealed class EmptyBomInfo : BomInfo
	{
		public override CategoryUsage Usage => CategoryUsage.Empty;

		public override string AssemblyCategoryId
		{
			get => null;
			set { /* do nothing */ }
		}

		public override int Seq
		{
			get => 0;
			set { /* do nothing */ }
		}

		public override bool LinkToParent
		{
			get => false;
			set { /* do nothing */ }
		}
	}

	/// <summary>
	/// Represents BOM data for a category configured at the LineItem usage level
	/// </summary>
	public sealed class LineItemBomInfo : BomInfo
	{
		public override CategoryUsage Usage => CategoryUsage.LineItem;

		public override string AssemblyCategoryId
		{
			get => null;
			set { /* do nothing */ }
		}

		public override int Seq
		{
			get => 0;
			set { /* do nothing */ }
		}

		public override bool LinkToParent
		{
			get => false;
			set { /* do nothing */ }
		}
	}
}
