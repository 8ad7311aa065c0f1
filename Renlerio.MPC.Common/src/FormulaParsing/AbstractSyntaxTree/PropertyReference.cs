/*
 * A leaf node for a formula's reference to a property: it keeps the category and property ids and
 * passes "catId.propId" as the node value, so "A" and "B" give "A.B". Accept hands the node to the
 * visitor's Visit overload.
 */
using System.Diagnostics;
using Renlerio.MPC.Common.FormulaParsing.Visitors;

namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
	[DebuggerDisplay("PropertyReference: {Value}")]
	public sealed class PropertyReference : FormulaSyntaxTreeLeafNode {
		public string CatId { get; private set; }
		
		public string PropId { get; private set; }

		public PropertyReference(string catId, string propId) : base(string.Concat(catId, ".", propId)) {
			CatId = catId;
			PropId = propId;
		}

		public override VisitorResultBase Accept(IFormulaSyntaxTreeVisitor visitor) {
			return visitor.Visit(this);
		}
	}
}
