// Replacement of the PEG parser runtime (Peg.Base) that the generated DCFormula grammar runs on: the
// enums that came with the product, beside the parser base written from its callers (PegCharParser.cs).
#pragma warning disable 219, 162, 1591

namespace Peg.Base {

	/// <summary>
	/// Members carry implicit values 0, 1 and 2 in declaration order, so inserting a member shifts
	/// every later value.
	/// </summary>
	public enum ECreatorPhase
	{
		eCreate,
		eCreationComplete,
		eCreateAndComplete
	}
	
	/// <summary>
	/// A struct, so assigning or passing a PegTree copies root_, cur_ and addPolicy; changes to a
	/// copy leave the original untouched.
	/// </summary>
	internal struct PegTree 
	{
		internal PegNode root_;
		internal PegNode cur_;
		internal AddPolicy addPolicy;

		internal enum AddPolicy {
			eAddAsChild,
			eAddAsSibling
		}
	}
	
	public enum UnicodeDetection
	{
		notApplicable,
		BOM,
		FirstCharIsAscii
	}

	public enum EncodingClass
	{
		unicode,
		utf8,
		binary,
		ascii
	}
	
	/// <summary>
	/// Every value is explicit, so reordering these members changes nothing.
	/// </summary>
	public enum ESpecialNodes
	{
		eAnonymousNode = -100,	// an anonymous node
		eFatal =-10001,
		eAnonymNTNode = -1000,			// anonymous node in NT-rule
		eAnonymASTNode = -1001			// anonymous node in AST-rule
	}
}
#pragma warning restore 219, 162, 1591
