/*
 * Rewrites a parsed formula tree in place so that certain function calls, literals and table-name
 * tokens take the form the calc engine evaluates. ModifyFormulaTree walks the tree with
 * TreeUtility2.Visit and hands each node to a ModifyFormulaVisitor that holds the data adapter,
 * the formula id and the tree. Function-call nodes are looked up by token in
 * FunctionLists.FunctionParseModifierFuncs, and a found handler inserts or rewrites argument
 * nodes. Literal and special tokens are parsed again and replaced in their parent's slot. A single
 * VisitResult is passed through the whole walk, and each handler ORs its return value into
 * IsModified.
 */
using Renlerio.CalcEngine;
using Renlerio.CalcEngine.Formulas;
using Renlerio.CalcEngine.Formulas.Parsing;
using Renlerio.CalcEngine.Utilities;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.CalcEngine
{
    /// <summary>
    /// Applies per-function and per-token rewrites to a FormulaTree after parsing, using the
    /// adapter to resolve the parent trigger property.
    /// </summary>
    class FormulaParseModifier : IFormulaParseModifier
    {
        /// <summary>
        /// Passed through to each visitor; only the parent-reference handlers read it.
        /// </summary>
        private readonly IConfigDataAdapter _dataAdapter;

        public FormulaParseModifier(IConfigDataAdapter dataAdapter)
        {
            _dataAdapter = dataAdapter;
        }

        /// <summary>
        /// Mutates the given tree and returns true when at least one handler reported a change; a
        /// tree with no matching nodes returns false and stays as it was.
        /// </summary>
        public bool ModifyFormulaTree(string formulaId, FormulaTree tree)
        {
            var result = new VisitResult();

            TreeUtility2.Visit(
                tree.Root,
                (x) => x.Children,
                new ModifyFormulaVisitor(_dataAdapter, formulaId, tree),
                result);

            return result.IsModified;
        }

        /// <summary>
        /// A reference type, so the one instance created per call is shared through recursiveData
        /// and every node's flag update lands on it.
        /// </summary>
        class VisitResult
        {
            public bool IsModified = false;
        }

        internal class ModifyFormulaVisitor : ITreeVisitor2<FormulaNode>
        {
            private readonly IConfigDataAdapter _dataAdapter;
            private readonly string _formulaId;
            private readonly FormulaTree _tree;

            public ModifyFormulaVisitor(IConfigDataAdapter dataAdapter, string formulaId, FormulaTree tree)
            {
                _dataAdapter = dataAdapter;
                _formulaId = formulaId;
                _tree = tree;
            }

            /// <summary>
            /// Dispatches on node type. Each branch ORs its handler's result into the shared
            /// VisitResult, so a later false cannot clear an earlier true. The same result object
            /// is returned as recursiveData for the children.
            /// </summary>
            public object Visit(FormulaNode node, FormulaNode nodeParent, int depth, int childIndex, bool isLastChild, object recursiveData)
            {
                var result = (VisitResult)recursiveData;

                bool skipNodeTextModifications = false;

                switch (node.NodeType)
                {
                    case FormulaNodeType.ExternalFunctionCall:
                        // The && short-circuits: a token with no registered modifier never calls a
                        // handler and leaves IsModified unchanged.
                        result.IsModified |= FunctionLists.FunctionParseModifierFuncs.TryGetValue(node.Token, out var functionParseModifierFunc)
                            && callModifierFunc(functionParseModifierFunc, this, node);
                        break;
                    case FormulaNodeType.LiteralToken:
                        if (skipNodeTextModifications) break;

                        var rawToken = node.Token;
                        // A null parse result leaves the node untouched, as does any literal kind
                        // other than text, bool and number.
                        var literalToken = LiteralFormulaToken.Parse(rawToken);
                        if (literalToken != null)
                        {
                            switch (literalToken)
                            {
                                case LiteralFormulaToken_text lToken1:
                                    result.IsModified |= callModifierFunc(ModifyLiteralTextToken, this, node, nodeParent, childIndex, "literal text", lToken1.Value);
                                    break;
                                case LiteralFormulaToken_bool lToken2:
                                    // The bool becomes the text of its ToString form, and the
                                    // replacement node is typed bool through the generic argument.
                                    result.IsModified |= callModifierFunc(ModifyLiteralNonTextToken<bool>, this, node, nodeParent, childIndex, "literal bool", lToken2.Value.ToString());
                                    break;
                                case LiteralFormulaToken_number lToken3:
                                    // The number's Value is passed on as text, and the replacement
                                    // node is typed double.
                                    result.IsModified |= callModifierFunc(ModifyLiteralNonTextToken<double>, this, node, nodeParent, childIndex, "literal number", lToken3.Value);
                                    break;
                            }
                        }
                        break;
                    case FormulaNodeType.Special:
                        if (skipNodeTextModifications) break;

                        var rawSpecToken = node.Token;
                        // Of the special tokens, only table names are rewritten; a null parse or
                        // any other special token kind leaves the node as is.
                        var specFormulaToken = SpecialFormulaToken.Parse(rawSpecToken);
                        if (specFormulaToken != null)
                        {
                            switch (specFormulaToken)
                            {
                                case SpecialFormulaToken_TableName sToken:
                                    result.IsModified |= callModifierFunc(ModifyTableNameToken, this, node, nodeParent, childIndex, sToken);
                                    break;
                            }
                        }
                        break;
                }

                return result;
            }

            /// <summary>
            /// The three overloads each wrap a handler of a different shape between two Spew trace
            /// lines, one logging the input and one logging the returned flag, and pass the
            /// handler's result through unchanged.
            /// </summary>
            private static bool callModifierFunc(Func<ModifyFormulaVisitor, FormulaNode, bool> functionParseModifierFunc, ModifyFormulaVisitor modifyFormulaVisitor, FormulaNode node)
            {
                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token}");

                var result = functionParseModifierFunc.Invoke(modifyFormulaVisitor, node);

                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token} - returning {result}");

                return result;
            }

            private static bool callModifierFunc(
                Func<ModifyFormulaVisitor, FormulaNode, FormulaNode, int, SpecialFormulaToken_TableName, bool> functionParseModifierFunc, 
                ModifyFormulaVisitor modifyFormulaVisitor, 
                FormulaNode node, 
                FormulaNode nodeParent, 
                int childIndex, 
                SpecialFormulaToken_TableName tableNameToken)
            {
                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token} - (SpecialFormulaToken_TableName) [{tableNameToken.GetDisplayText()}]");

                var result = functionParseModifierFunc.Invoke(modifyFormulaVisitor, node, nodeParent, childIndex, tableNameToken);

                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token} - (SpecialFormulaToken_TableName) [{tableNameToken.GetDisplayText()}] - returning {result}");

                return result;
            }

            private static bool callModifierFunc(
                Func<ModifyFormulaVisitor, FormulaNode, FormulaNode, int, string, bool> functionParseModifierFunc, 
                ModifyFormulaVisitor modifyFormulaVisitor, 
                FormulaNode node, 
                FormulaNode nodeParent, 
                int childIndex, 
                string nodeTypeDesc, 
                string text)
            {
                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token} - ({nodeTypeDesc}) \"{text}\"");

                var result = functionParseModifierFunc.Invoke(modifyFormulaVisitor, node, nodeParent, childIndex, text);

                Spew.WriteLine(() => $"FormulaParseModifier - {node.Token} - ({nodeTypeDesc}) \"{text}\" - returning {result}");

                return result;
            }

            /// <summary>
            /// Prepends three arguments, so a call with arguments (a) becomes (ChildSeriesModelList
            /// reference, "{RESOLVE_CATID}", COLUMN()-1, a). Unlike ModifyHasChildConfiguration it
            /// assumes Children is not null.
            /// </summary>
            static internal bool ModifyChildValue(ModifyFormulaVisitor @this, FormulaNode node)
            {
                node.Children.Insert(0, createNode_propertyReference(AdapterIds.MakeTriggerSidePropRef(null, "ChildSeriesModelList"), false, false));
                node.Children.Insert(1, createNode_stringLiteral("{RESOLVE_CATID}", false, false));
                node.Children.Insert(2, createNode_columnMinus1(false, false));
                return true;
            }

            static internal bool ModifyConcatenateEx(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // Requires at least one argument, and the first must be a CalcProperty node; any
                // other node type throws from convertPropRefNodeToICalcReference.
                node.Children[0] = convertPropRefNodeToICalcReference(node.Children[0]);
                return true;
            }

            static internal bool ModifyCreateList(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // Renames the call to its IF variant and supplies an always-true condition, so (a,
                // b) becomes (TRUE, ROW()-1, "formulaId", a, b). This matches the argument layout
                // ModifyCreateListIf produces.
                node.Token += "IF";
                node.Children.Insert(0, createNode_literal<bool>("TRUE", false, false));
                node.Children.Insert(1, createNode_rowMinus1(false, false));
                node.Children.Insert(2, createNode_stringLiteral(@this._formulaId, false, false));
                return true;
            }

            /// <summary>
            /// Keeps the caller's condition at index 0 and inserts after it, so (cond, a) becomes
            /// (cond, ROW()-1, "formulaId", a). It needs at least one existing argument.
            /// </summary>
            static internal bool ModifyCreateListIf(ModifyFormulaVisitor @this, FormulaNode node)
            {
                node.Children.Insert(1, createNode_rowMinus1(false, false));
                node.Children.Insert(2, createNode_stringLiteral(@this._formulaId, false, false));
                return true;
            }

            static internal bool ModifyHasChildConfiguration(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // A call written with no arguments may have null Children, so the list is created
                // here and the three arguments are appended rather than inserted.
                if (node.Children == null)
                    node.Children = new List<FormulaNode>();

                node.Children.Add(createNode_propertyReference(AdapterIds.MakeTriggerSidePropRef(null, "ChildSeriesModelList"), false, false));
                node.Children.Add(createNode_stringLiteral("{RESOLVE_CATID}", false, false));
                node.Children.Add(createNode_columnMinus1(false, false));
                return true;
            }

            static internal bool ModifyMatchEx(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // A second argument that is itself a PARENTREFERENCE call is left in place; any
                // other second argument must be a CalcProperty node or the conversion throws. Then
                // -1 goes in at index 2, so (a, b, c) becomes (a, b', -1, c). At least two
                // arguments are required.
                if (!StringExt.AreEqual(node.Children[1].Token, "PARENTREFERENCE"))
                {
                    node.Children[1] = convertPropRefNodeToICalcReference(node.Children[1]);
                }
                node.Children.Insert(2, createNode_literal<double>("-1", false, false));
                return true;
            }

            static internal bool ModifyNotifyEval(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // Makes no change to the node and returns false, so it never sets IsModified.
                Spew.WriteLine(() => $"ModifyNotifyEval - ===TODO===");
                return false;
            }

            static internal bool ModifyParentReference(ModifyFormulaVisitor @this, FormulaNode node)
            {
                // Prepends the property reference that the adapter returns for the parent
                // configuration trigger property; ModifyParentValue performs the same insertion.
                node.Children.Insert(0, createNode_propertyReference(@this._dataAdapter.GetSelectionPathForParentConfigTriggerProperty().GetPropertyReference(), false, false));
                return true;
            }

            static internal bool ModifyParentValue(ModifyFormulaVisitor @this, FormulaNode node)
            {
                node.Children.Insert(0, createNode_propertyReference(@this._dataAdapter.GetSelectionPathForParentConfigTriggerProperty().GetPropertyReference(), false, false));
                return true;
            }

            /// <summary>
            /// Like ModifyCreateList, but index 0 is kept for the existing first argument, so (c,
            /// a) becomes (c, TRUE, ROW()-1, "formulaId", a) under the IF-suffixed name.
            /// </summary>
            static internal bool ModifyRuntimeCatCreateList(ModifyFormulaVisitor @this, FormulaNode node)
            {
                node.Token += "IF";
                node.Children.Insert(1, createNode_literal<bool>("TRUE", false, false));
                node.Children.Insert(2, createNode_rowMinus1(false, false));
                node.Children.Insert(3, createNode_stringLiteral(@this._formulaId, false, false));
                return true;
            }

            /// <summary>
            /// Keeps the first two arguments, which are the leading argument and the condition, so
            /// (c, cond, a) becomes (c, cond, ROW()-1, "formulaId", a). At least two arguments must
            /// exist.
            /// </summary>
            static internal bool ModifyRuntimeCatCreateListIf(ModifyFormulaVisitor @this, FormulaNode node)
            {
                node.Children.Insert(2, createNode_rowMinus1(false, false));
                node.Children.Insert(3, createNode_stringLiteral(@this._formulaId, false, false));
                return true;
            }

            /// <summary>
            /// Swaps the raw literal-token node for a string-typed Literal node that holds the
            /// parsed text, and reports a change even when that text is identical.
            /// </summary>
            static internal bool ModifyLiteralTextToken(ModifyFormulaVisitor @this, FormulaNode node, FormulaNode nodeParent, int childIndex, string text)
            {
                replaceNode(
                    @this,
                    node,
                    nodeParent,
                    childIndex,
                    (oldNode) => createNode_stringLiteral(text, false, false));

                return true;
            }

            /// <summary>
            /// T sets the replacement node's value type; the text is copied as given and is not
            /// converted here.
            /// </summary>
            static internal bool ModifyLiteralNonTextToken<T>(ModifyFormulaVisitor @this, FormulaNode node, FormulaNode nodeParent, int childIndex, string valueAsText)
            {
                replaceNode(
                    @this,
                    node,
                    nodeParent,
                    childIndex,
                    (oldNode) => createNode_literal<T>(valueAsText, false, false));

                return true;
            }

            /// <summary>
            /// Turns a table-name token into an external function call that returns the database
            /// name at evaluation time, and replaces the token node in its parent's slot.
            /// </summary>
            static internal bool ModifyTableNameToken(ModifyFormulaVisitor @this, FormulaNode node, FormulaNode nodeParent, int childIndex, SpecialFormulaToken_TableName tableNameToken)
            {
                replaceNode(
                    @this,
                    node,
                    nodeParent,
                    childIndex,
                    (oldNode) => {
                        // The default TableType selects the list-name function, and any other
                        // value selects the lookup-table function.
                        var className = tableNameToken.TableType == default(TableType) ? "GetDbListName" : "GetDbLookupTableName";

                        // Table use adds a second "Table" argument. For example, TableId "T1" with
                        // a non-default TableType and Table use becomes GetDbLookupTableName("T1",
                        // "Table"). Other uses give a single argument.
                        var args = tableNameToken.InternalTableUse == SpecialFormulaToken_TableName.DatabaseObjectType.Table ? new[] { tableNameToken.TableId, "Table" } : new[] { tableNameToken.TableId };
                        var argNodes = args.Select(a => createNode_stringLiteral(a, false, false)).ToArray();

                        return createNode_functionCall(className, true, argNodes);
                    });

                return true;
            }

            /// <summary>
            /// childIndex must be the node's position in nodeParent.Children as supplied by the
            /// traversal. The three callers ignore the oldNode argument and build their replacement
            /// nodes from parsed token values.
            /// </summary>
            private static void replaceNode(ModifyFormulaVisitor @this, FormulaNode oldNode, FormulaNode nodeParent, int childIndex, Func<FormulaNode, FormulaNode> replaceNodeFunc)
            {
                // The parent's child slot is overwritten in place, so the visitor must not rely on
                // the old node after this replacement. A root node has no parent slot, so its
                // replacement becomes the tree's root.
                if (nodeParent == null)
                    @this._tree.Root = replaceNodeFunc(oldNode);
                else
                    nodeParent.Children[childIndex] = replaceNodeFunc(oldNode);
            }

            /// <summary>
            /// Builds a childless Literal node whose token text is the value and whose value type
            /// is T.
            /// </summary>
            private static FormulaNode createNode_literal<T>(string valueAsText, bool isAggregateFunction = false, bool isAggregateArgument = false)
                => new FormulaNode(FormulaNodeType.Literal, valueAsText, typeof(T), isAggregateFunction, isAggregateArgument, (0, 0));

            private static FormulaNode createNode_stringLiteral(string str, bool isAggregateFunction = false, bool isAggregateArgument = false)
                => createNode_literal<string>(str, isAggregateFunction, isAggregateArgument);

            /// <summary>
            /// Builds the subtree for ROW()-1: an Operator "-" node with a ROW() call and the
            /// literal 1 as children, all typed double.
            /// </summary>
            private static FormulaNode createNode_rowMinus1(bool isAggregateFunction = false, bool isAggregateArgument = false)
                => new FormulaNode(
                    FormulaNodeType.Operator, "-", typeof(double), isAggregateFunction, isAggregateArgument, (0, 0),
                    new FormulaNode(FormulaNodeType.ExternalFunctionCall, "ROW", typeof(double), false, false, (0, 0)),
                    new FormulaNode(FormulaNodeType.Literal, "1", typeof(double), false, false, (0, 0)));

            /// <summary>
            /// Same shape as createNode_rowMinus1, with COLUMN() in place of ROW().
            /// </summary>
            private static FormulaNode createNode_columnMinus1(bool isAggregateFunction = false, bool isAggregateArgument = false)
                => new FormulaNode(
                    FormulaNodeType.Operator, "-", typeof(double), isAggregateFunction, isAggregateArgument, (0, 0),
                    new FormulaNode(FormulaNodeType.ExternalFunctionCall, "COLUMN", typeof(double), false, false, (0, 0)),
                    new FormulaNode(FormulaNodeType.Literal, "1", typeof(double), false, false, (0, 0)));

            private static FormulaNode createNode_propertyReference(string catId, string propId, bool isAggregateFunction = false, bool isAggregateArgument = false) 
                => createNode_propertyReference(new PropertyReference(catId, propId, false), isAggregateFunction, isAggregateArgument);

            /// <summary>
            /// The node's token is the reference's string form, and no value type is set.
            /// </summary>
            private static FormulaNode createNode_propertyReference(PropertyReference propRef, bool isAggregateFunction = false, bool isAggregateArgument = false)
                => new FormulaNode(FormulaNodeType.CalcProperty, $"{propRef}", null, isAggregateFunction, isAggregateArgument, (0, 0));

            /// <summary>
            /// The flag selects between external and internal function-call nodes. The arguments
            /// array gives the new node's children in order.
            /// </summary>
            private static FormulaNode createNode_functionCall(string functionName, bool isExternalFunction, FormulaNode[] arguments)
                => new FormulaNode(isExternalFunction ? FormulaNodeType.ExternalFunctionCall : FormulaNodeType.InternalFunctionCall, functionName, (0, 0), arguments);

            /// <summary>
            /// Keeps the node as a CalcProperty but retypes it to IPropertyReference. Any other
            /// node type throws NotImplementedException, which propagates out of the calling
            /// handler.
            /// </summary>
            private static FormulaNode convertPropRefNodeToICalcReference(FormulaNode node)
            {
                if (node.NodeType == FormulaNodeType.CalcProperty)
                    return node.ChangeType(FormulaNodeType.CalcProperty, typeof(Renlerio.CalcEngine.IPropertyReference));
                else
                    throw new NotImplementedException($"===TODO EAT");
            }
        }
    }
}
