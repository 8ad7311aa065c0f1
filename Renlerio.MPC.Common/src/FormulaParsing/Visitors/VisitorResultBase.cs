/*
 * Base for visitor results: it holds the produced value untyped in ObjectValue, and the copy
 * constructor reuses another result's ObjectValue.
 */
namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
    public abstract class VisitorResultBase
    {
        public object ObjectValue { get; protected set; }
        protected VisitorResultBase(object objectValue) => this.ObjectValue = objectValue;
        protected VisitorResultBase(VisitorResultBase otherResult) : this(otherResult.ObjectValue) { }
    }
}
