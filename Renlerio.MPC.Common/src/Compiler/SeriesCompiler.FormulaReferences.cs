/*
 * Turns stored formula text into sheet formulas for a series compile, and also builds lookup and
 * global-aggregate formulas. compileFormula walks a formula token by token. It rewrites property
 * codes into D-column cell references, expands the custom child, parent and property functions
 * with injected arguments, flags the referenced rows on _fps, and stores the rebuilt text with
 * SetFormula. Small predicates (isAnyFunction and its wrappers, isPropCode, isAggregateArgument)
 * decide how each token is treated, and injectArguments then adds the row number to internal date
 * and time calls. compileGlobalAggregates finds its work through the AllCat flag that
 * compileFormula sets, so it sees only formulas compiled before it runs. The remaining methods
 * store category row offsets and read state-formula and set-rule maps from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.Utility;
using Renlerio.RegexLib.Common;

namespace Renlerio.MPC.Common.Compiler
{
    #region Implementation

    public sealed partial class SeriesCompiler : CompilerBase
    {
        #region Private / Internal Methods

        /// <summary>
        /// Rewrites one formula for row rf, column cf. The formula is converted, split into
        /// non-whitespace tokens, and each token is rewritten and appended to fg, which is then
        /// stored on _fps. formulaRefType reports which kinds of property reference were seen. The
        /// flags declared below carry state from token to token, so a function name seen early
        /// changes how later property codes in the same formula are emitted.
        /// </summary>
        private void compileFormula(string catId, string formula, String formulaName, int rf, int cf, out FormulaRefType formulaRefType)
        {
            // Set only by MATCHEX, not MATCH. It turns on comma counting and the extra
            // SalesCode-row argument.
            Boolean isMatch = false;
            Boolean isMatchFoundInFormula = false;
            Boolean isSumIfFoundInFormula = false;
            Boolean isRangeFunctionFoundInFormula = false;
            Boolean isPropChangeNotifyFoundInFormula = false;
            Boolean isCalcValFoundInFormula = false;
            Boolean isParentReferenceInFormula = false;
            Boolean isBlankFormulaMatched = false;
            // Comma counters for MATCHEX, SUMIF and PROPCHANGENOTIFY. A property code's argument
            // position is read from how many commas came before it: after two commas inside SUMIF,
            // the next reference is the third argument.
            Int32 cMatches = 0;
            Int32 cSumIfs = 0;
            Int32 cNotifies = 0;
            String ch;
            String fg = string.Empty;
            String cat = PropSheet.PropRefCatId(catId);
            // back1 and back2 hold the last and second-to-last tokens appended to fg, after
            // rewriting. isAggregateArgument uses them to see which function opens just before the
            // current token.
            String back1 = string.Empty;
            String back2 = string.Empty;

            // Both conversions run before tokenizing, so all matching below works on the converted
            // text rather than the stored text.
            formula = PropSheetUtil.ConvertFormula(PropSheetUtil.ConvertFormulaTokens(formula));

            Debug.WriteLine("Compiling " + formulaName + ": " + formula);

            // Starts as Pure and gains flags as reference kinds are found, both here and when
            // own-category references are emitted.
            formulaRefType = FormulaRefType.Pure;

            // Matches an underscore, one or more word characters or hyphens, then a dot, as in
            // _UGRW.Qty_. The relative form _. has nothing between the underscore and the dot, so
            // it does not match and is tested separately.
            var regHasExplicitCatCodeRef = new Regex("_[-\\w]+\\.", RegexOptions.Singleline);

            if (regHasExplicitCatCodeRef.IsMatch(formula))
                formulaRefType |= FormulaRefType.HasExplicitPropRef;
            if (formula.Contains("_."))
                formulaRefType |= FormulaRefType.HasRelativePropRef;

            Match m = null;

            // Each match is one token. fg is rebuilt by joining the rewritten tokens with single
            // spaces, so the original spacing is not kept.
            for (m = new RegNonWhitespace().Match(formula);
                    m.Success;
                    m = m.NextMatch())
            {
                ch = m.Groups[0].Value;
                Boolean bAddedLongDescription = false;

                #region Property References

                // Tokens containing ALL_CATEGORIES skip all property handling and are only
                // parenthesised in the else branch.
                if (Renlerio.Core.Utility.StringExt.IndexOf(ch, "ALL_CATEGORIES") < 0)
                {
                    Int32 rowRef = 0;

                    if (isPropCode(ch))
                    {
                        // A LongDescription reference resolves to the SalesCode row and is wrapped
                        // in LongDescription ( ... ). The closing paren is added after the token
                        // is rewritten, through bAddedLongDescription.
                        if (ch.EndsWith(".LongDescription_"))
                        {
                            fg += "LongDescription (";
                            ch = ch.Replace("LongDescription", "SalesCode");
                            bAddedLongDescription = true;
                        }

                        // A relative code gets the current category inserted, e.g. with cat X,
                        // _.Qty_ becomes _X.Qty_, so GetCellRow can resolve it.
                        if (ch.Substring(0, 2) == "_.")
                        {
                            ch = "_" + cat + ch.Substring(1);
                        }

                        // A result of zero or less is handled further down as an unresolved
                        // reference, in the isPropCode branch.
                        rowRef = _fps.GetCellRow(ch);

                        _fps.AddFlag(rowRef, PropSheetFlag.HasRef);
                    }
                    else if (isMatchExFunction(formula, ch))
                    {
                        // A second MATCH or MATCHEX in the same formula throws, whichever kind
                        // came first.
                        if (isMatchFoundInFormula)
                            throw new System.ArgumentException("Only one MATCH function per formula is supported.");
                        isMatch = true;
                        isMatchFoundInFormula = true;
                    }
                    else if (isMatchFunction(formula, ch))
                    {
                        if (isMatchFoundInFormula)
                            throw new System.ArgumentException("Only one MATCH function per formula is supported.");
                        isMatchFoundInFormula = true;
                    }
                    else if (isSumIfFunction(formula, ch))
                        isSumIfFoundInFormula = true;
                    else if (supportsRangeFunction(formula, ch))
                        isRangeFunctionFoundInFormula = true;
                    else if (isHasChildConfigurationFunction(formula, ch))
                    {
                        // Both the formula row and its enclosing category row (found by scanning
                        // upward) are flagged.
                        _fps.AddFlag(rf, PropSheetFlag.HasChildRef);
                        _fps.AddFlag(findCatRow(rf), PropSheetFlag.HasChildRef);

                        int Row;
                        if (tryGetTriggerRow(catId, out Row))
                        {
                            // Replaces the function name with an opening that already carries the
                            // trigger cell, the quoted category id and COLUMN() - 1. For example,
                            // trigger row 43 gives HASCHILDCONFIGURATION(D$44, "CAT", COLUMN() -
                            // 1, and the formula's own closing paren ends the call.
                            ch = 
                                "HASCHILDCONFIGURATION(" + 
                                "D$" + (Row + 1).ToString() + ", " + 
                                "\"" + catId + "\"" + ", " +
                                "COLUMN() - 1";
                            
                            // Consumes input tokens up to and including the original '(' so it is
                            // not emitted twice. The loop's NextMatch then continues after it.
                            m = readToParen(m);
                        }
                        else
                        {
                            throw nonConfigurableCategory(catId, "HASCHILDCONFIGURATION");
                        }
                    }
                    else if (isChildValueFunction(formula, ch))
                    {
                        _fps.AddFlag(rf, PropSheetFlag.HasChildRef);
                        _fps.AddFlag(findCatRow(rf), PropSheetFlag.HasChildRef);

                        int Row;
                        if (tryGetTriggerRow(catId, out Row))
                        {
                            // Unlike HASCHILDCONFIGURATION, this opening ends with a comma, so the
                            // formula's own arguments follow the injected ones.
                            ch =
                                "CHILDVALUE(" +
                                "D$" + (Row + 1).ToString() + ", " +
                                "\"" + catId + "\"" + ", " + 
                                "COLUMN() - 1, ";
                            
                            m = readToParen(m);
                        }
                        else
                        {
                            throw nonConfigurableCategory(catId, "CHILDVALUE");
                        }
                    }
                    else if (isParentValueFunction(formula, ch))
                    {
                        _fps.AddFlag(rf, PropSheetFlag.HasParentRef);
                        _fps.AddFlag(findCatRow(rf), PropSheetFlag.HasParentRef);
                        // The parent functions get $E$1 as their injected first argument. No
                        // trigger row lookup is made for them.
                        ch = "PARENTVALUE(" + "$E$1" + ", ";
                        m = readToParen(m);
                    }
                    else if (isParentReferenceFunction(formula, ch))
                    {
                        _fps.AddFlag(rf, PropSheetFlag.HasParentRef);
                        _fps.AddFlag(findCatRow(rf), PropSheetFlag.HasParentRef);
                        ch = "PARENTREFERENCE(" + "$E$1" + ", ";
                        m = readToParen(m);
                        // Stays true until an emitted token ends in ')'. Meanwhile it stops
                        // MATCHEX comma counting.
                        isParentReferenceInFormula = true;
                    }
                    else if (isCalculatedValueFunction(formula, ch))
                    {
                        // The function name itself is dropped from fg, and back1 and back2 are not
                        // updated; the following '(' passes through unchanged. The flag is never
                        // cleared, so every later property reference in this formula is redirected
                        // to its CalculatedValue data row.
                        isCalcValFoundInFormula = true;
                        continue;
                    }
                    else
                    {
                        if (isPropValueFunction(formula, ch))
                        {
                            // Puts the quoted category id and COLUMN() - 1 ahead of the formula's
                            // own arguments.
                            ch = "PROPVALUE(\"" + catId + "\", COLUMN() - 1, ";
                            m = readToParen(m);
                        }
                        else if (isPropChangeNotify(formula, ch))
                        {
                            // Only marks the formula. The token is appended unchanged so that its
                            // commas can be counted.
                            isPropChangeNotifyFoundInFormula = true;
                        }
                        else
                            ch = replaceWithInternalFunction(formula, ch);
                    }

                    // Counting happens after the token is classified, and comma tokens are never
                    // property codes. A property reference therefore sees only the commas that
                    // came before it.
                    if (isMatch && isParentReferenceInFormula == false && "," == ch)
                        cMatches += 1;

                    if (isSumIfFoundInFormula && "," == ch)
                        cSumIfs += 1;

                    if (isPropChangeNotifyFoundInFormula && "," == ch)
                        cNotifies += 1;

                    if (0 < rowRef)
                    {
                        if (isCalcValFoundInFormula)
                        {
                            // Swaps the property row for its CalculatedValue data row before the
                            // flag checks, so those checks read the data row.
                            rowRef = _fps.GetPropDataRow(PropData.CalculatedValue, rowRef);
                        }

                        // Both flags are read on the possibly redirected row. isAggArg also
                        // requires the preceding tokens to open one of the functions listed in
                        // isAggregateArgument.
                        Boolean isWebCategoryOnlyPropData = _fps.HasFlag(rowRef, 2199023255552L);
                        Boolean isAgg = _fps.HasFlag(rowRef, 8192L);
                        Boolean isAggArg = isAgg && isAggregateArgument(back1, back2);
                        string catFromPropCode = PropSheet.GetCatFromPropCode(ch);
                        // A same-category reference stays relative unless the row has the web-only
                        // flag, it is SUMIF's third argument (two commas seen), it is
                        // PROPCHANGENOTIFY's second argument (one comma), or it is an aggregate
                        // argument or inside a MATCH formula. In MATCH formulas it stays relative
                        // when 0 or 6 commas have been counted, and with plain MATCH cMatches
                        // stays 0.
                        bool useOwnCatReference =
                                cat.Equals(catFromPropCode, StringComparison.CurrentCultureIgnoreCase) &&
                                !isWebCategoryOnlyPropData &&
                                (!isSumIfFoundInFormula || cSumIfs != 2) &&
                                (!isPropChangeNotifyFoundInFormula || cNotifies != 1) &&
                                //isAggArg is used to detect cases where all or some of the formula
                                //is pasted into the aggregate, and should therefore not be rewritten.
                                (!(isAggArg || isMatchFoundInFormula) ||
                                  (isMatchFoundInFormula && (cMatches == 0 || cMatches == 6))
                                );

                        if (useOwnCatReference)
                        {
                            //	keep it as a relative reference - any non-prop ref results in absolute reference,
                            //	so since we know this is a prop ref, we can set it immediately
                            ch = "D" + (rowRef + 1).ToString();
                            formulaRefType |= FormulaRefType.HasOwnCategoryPropRef;
                        }
                        else if (isAgg && !isWebCategoryOnlyPropData)
                        {
                            // An aggregated row that is the first token, or not an aggregate
                            // function's argument, is wrapped in INDEX(..., 1, 1) to take its
                            // first cell. This is skipped when the formula uses MATCH, SUMIF, a
                            // range function or PROPCHANGENOTIFY, or when its name starts with
                            // AutoPart_. The reference stays in property-code form here, not as a
                            // D-column cell.
                            if (back1.Length == 0 || !isAggArg)
                            {
                                if (isMatchFoundInFormula == false &&
                                    isSumIfFoundInFormula == false &&
                                    isRangeFunctionFoundInFormula == false &&
                                    isPropChangeNotifyFoundInFormula == false &&
                                    formulaName.StartsWith("AutoPart_") == false)
                                {
                                    ch = "INDEX(" + ch + ", 1, 1)";
                                }
                            }

                            // The referenced row is marked whether or not it was wrapped.
                            _fps.AddFlag(rowRef, 4194304L);
                        }
                        else
                        {
                            // Every other resolved reference becomes absolute, e.g. row 12 gives
                            // $D$13.
                            ch = "$D$" + (rowRef + 1).ToString();
                        }

                        // With MATCHEX, a reference seen while exactly one comma has been counted
                        // gets the row number of its category's SalesCode appended as an extra
                        // argument. isBlankFormulaMatched then stops the -1 from being appended
                        // later.
                        if (isMatch && 1 == cMatches)
                        {
                            ch += " , " + _fps.GetCellRow(catFromPropCode, "SalesCode").ToString();
                            isBlankFormulaMatched = true;
                        }
                    }
                    else if (isPropCode(ch))
                    {
                        //	invalid ref (maybe property does not apply to this category)
                        String sql = "SELECT TypeData FROM CV_CatPropType WHERE PublishSetID=@publishSetID AND CatID=@catID AND PropID=@propID";

                        // Reached for property codes that did not resolve to a row, e.g. a
                        // property that does not apply to that category. The property's TypeData
                        // decides what replaces it.
                        Object ret = 
                            _db.GetValue<Object>(sql, 
                                DBNull.Value, 
                                _db.Param("@publishSetID", null),
                                _db.Param("@catID", PropSheet.GetCatFromPropCode(ch)),
                                _db.Param("@propID", PropSheet.GetPropFromPropCode(ch))
                            );

                        // A null or DBNull result gives an empty string and leaves the code as it
                        // is. Text becomes BlankText, and any other type becomes 0.
                        switch (ret == null ? DBNull.Value.ToString() : ret.ToString())
                        {
                            case "":
                                break;
                            case "Text":
                                ch = BlankText;
                                break;
                            default:
                                ch = "0";
                                break;
                        }
                    }
                }

                #endregion // Property References
                #region All Categories References

                else
                {
                    // Marks the formula row so compileGlobalAggregates expands it later. The
                    // parens added here are the ones compileGlobalAggregates strips when it cuts
                    // the formula apart.
                    _fps.AddFlag(rf, PropSheetFlag.AllCat);
                    ch = "(" + ch + ")";
                }

                #endregion // All Categories References

                // Closes the LongDescription ( opened before the SalesCode reference.
                if (bAddedLongDescription)
                    ch += ")";

                // The first emitted token ending in ')' after PARENTREFERENCE clears the flag. If
                // a MATCHEX argument with one comma counted got no SalesCode row, -1 is appended
                // instead.
                if (isParentReferenceInFormula && ch.EndsWith(")"))
                {
                    isParentReferenceInFormula = false;
                    if (isMatch && isBlankFormulaMatched == false && cMatches == 1)
                    {
                        ch += " , -1";
                        isBlankFormulaMatched = true;
                    }
                }

                fg += " " + ch;

                // Shifts the two-token window. Tokens skipped by continue never enter it.
                back2 = back1;
                back1 = ch;
            }

            // Post-processing runs in a fixed order: text parameters are rewritten, then internal
            // date and time calls get the row number, then the formula is stored.
            fg = Renlerio.MPC.Common.Utility.FormulaUtil.RewriteTextParameters(fg);
            
            fg = injectArguments(fg, rf);

            Debug.WriteLine(rf.ToString() + " " + cf.ToString() + " " + fg);

            try
            {
                // A failure in SetFormula is rethrown with the formula name added to the message,
                // and the original is kept as the inner exception.
                _fps.SetFormula(rf, cf, fg);
            }
            catch (Exception ex)
            {
                string msg = string.Format("{0} (Formula Name: {1})", ex.Message, formulaName);
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Inserts rowNumber as the first argument of internal date and time calls. TODAY and NOW
        /// must have empty parentheses. The others keep their own arguments after the injected one:
        /// with row 7, INTERNALTIME ( h , m , s ) becomes the prefix followed by TIME ( 7,  h , m ,
        /// s ).
        /// </summary>
        private string injectArguments(string currentFormula, int rowNumber)
        {
            String result = currentFormula;

            // Nothing is rewritten unless the prefix appears somewhere in the formula.
            if (result.Contains(InternalFunctionPrefix))
            {
                result = 
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALTODAY *\\( *\\)",
                        string.Format("{0}TODAY ( {1} )", InternalFunctionPrefix, rowNumber)
                    );
                result =
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALNOW *\\( *\\)",
                        string.Format("{0}NOW ( {1} )", InternalFunctionPrefix, rowNumber)
                    );
                // The pattern needs spaces or '(' right after DATE, so INTERNALDATEVALUE is not
                // caught here. In the same way, the TIME pattern does not catch INTERNALTIMEVALUE.
                result =
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALDATE *\\(",
                        string.Format("{0}DATE ( {1}, ", InternalFunctionPrefix, rowNumber)
                    );
                result =
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALDATEVALUE *\\(",
                        string.Format("{0}DATEVALUE ( {1}, ", InternalFunctionPrefix, rowNumber)
                    );
                result =
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALTIME *\\(",
                        string.Format("{0}TIME ( {1}, ", InternalFunctionPrefix, rowNumber)
                    );
                result =
                    System.Text.RegularExpressions.Regex.Replace(
                        result,
                        "INTERNALTIMEVALUE *\\(",
                        string.Format("{0}TIMEVALUE( {1}, ", InternalFunctionPrefix, rowNumber)
                    );
            }
            return result;
        }

        /// <summary>
        /// Advances to the next '(' token, or to a failed match if none remains. The returned match
        /// is the last one consumed, so the caller's NextMatch resumes after it.
        /// </summary>
        private static Match readToParen(Match m)
        {
            for (; m.Success && m.Value != "("; m = m.NextMatch()) ;
            return m;
        }

        /// <summary>
        /// Identify the parent category of a row that contains a category property.
        /// 
        /// If none is found, returns zero.
        /// 
        /// </summary>
        /// <param name="propRow"></param>
        /// <returns></returns>
        private int findCatRow(int propRow)
        {
            int parentCatRow = 0;
            //	find category this is in
            for (int i = propRow; i >= 0; i--)
            {
                // The scan includes propRow itself, so a category row returns its own index.
                if (_fps.HasFlag(i, PropSheetFlag.IsCategory))
                {
                    parentCatRow = i;
                    break;
                }
            }
            return parentCatRow;
        }

        private Exception nonConfigurableCategory(string catId, string functionName)
        {
            // The message names ChildSeriesModelList because tryGetTriggerRow starts its search
            // from that property's row.
            string errorMsg = string.Format("Unable to locate trigger row for category: {0}; category is not configurable.  Please ensure that the {1} property is assigned to the category, or remove the function calls for: {2} in category: {0}.", 
                catId, "ChildSeriesModelList", functionName);
            Exception ex = new System.ArgumentException(errorMsg);
            return ex;
        }

        private bool tryGetTriggerRow(string catId, out int result)
        {
            // Scans down from the row after the category's ChildSeriesModelList property. It
            // succeeds at the first row whose info is TRIGGER and fails at the first row that has
            // a property id. For example, with the list at row 40, empty rows 41-42 and TRIGGER at
            // 43, the result is 43.
            var rowChildModelList = _fps.GetCellRow(catId, "ChildSeriesModelList");
            var r = rowChildModelList + 1;
            for (; true; r++)
            {
                if (_fps.GetPropId(r).Length > 0)
                {
                    result = -1;
                    break;
                }

                var info = _fps.GetInfo(r);
                if ("TRIGGER" == info)
                {
                    result = r;
                    break;
                }
            }

            return result != -1;
        }

        private static Boolean isPropCode(String q)
        {
            if (string.IsNullOrEmpty(q))
                return false;

            // Accepts the _CAT.Prop_ and [CAT.Prop] forms when a dot follows the first character.
            // For example, _.Qty_ and [A.B] are true, while _Qty_ and Qty are false.
            return ((q[0] == '_' && q.EndsWith("_")) || (q[0] == '[' && q.EndsWith("]"))) && q.IndexOf('.', 1) >= 0;
        }

        private static bool isAggregateArgument(String back1, String back2)
        {
            // Decides whether the current token is an argument of one of the listed functions,
            // judged only from the two tokens emitted before it.
            string backSrchCompare;

            string[] aggFunctionList =
            {
                "CHOOSE(",
                "CONCATENATEEX(",
                "COUNT(",
                "COUNTA(",
                "COUNTIF(",
                "PRODUCT(",
                "STDEV(",
                "STDEVP(",
                "SUMIF(",
                "SUMSQ(",
                "VAR(",
                "VARP(",
                "SUM(",
                "AVERAGE(",
                "MIN(",
                "MINA(",
                "MAX(",
                "MAXA(",
                "INDEX(",
                "MATCH(",
                "MATCHEX(",
                "COUNTDISTINCT(",
                "LCM(",
                "GCD(",
                "LARGE(",
                "SMALL(",
                "DUPCHECK(",
                "ISINRANGE("
            };

            //Two checks are made in this function.
            //The first is whether the first argument passed to an aggregate function
            //is == "(".  When we are dealing with a function that begins with a prop code,
            //the paren will be back1.  If back1 is not "(", then the argument may be a function
            //that contains a prop reference, for example: 
            //"SUM(IF(_UGRW.Qty_ =="3", 100, 0))".  In this case the argument to the SUM
            //function will be the IF function, and the backSrchCompare should be _UGRW_Qty_.
            if (back1 == "(")
            {
                //Get rid of any leading "-" or "+" prefix.
                Match mBack = _regRemoveInsignificantPrefix.Match(back2);

                // When the regex matches back2, only its matched text plus ( is compared;
                // otherwise all of back2 plus ( is compared. For example, back2 SUM with back1 (
                // gives SUM(.
                backSrchCompare = 
                    mBack.Success ? mBack.Groups[0].Value + "(" : back2 + "(";
            }
            else
            {
                // Otherwise the previous token itself must be one of the listed names ending in
                // '('.
                backSrchCompare = back1;
            }

            // A match with any entry in the list counts, using AreEqual for the comparison.
            var result =
                   aggFunctionList
                       .Any(backSrchValue => backSrchCompare.AreEqual(backSrchValue));

            return result;
        }

        private static Boolean isMatchExFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "MATCHEX");
        }

        private static Boolean isMatchFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "MATCH");
        }

        private static Boolean supportsRangeFunction(String formula, String q)
        {
            //+-+ EL-5921 Adding DUPCHECK function
            return
                isAnyFunction
                (
                    formula,
                    q, 
                    "NPV", 
                    "MIRR", 
                    "DUPCHECK"          //+-+ EL-5921
                );
        }

        private static Boolean isSumIfFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "SUMIF");
        }

        // EL-5294 - Added new "CHILDVALUE" function
        // EL-5711 - Changed "CHILDVALUE" function from require PropCode to Category - but impelmented with PropCode
        private static Boolean isChildValueFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "CHILDVALUE");
        }

        // EL-5711 - Added new "HASCHILDCONFIGURATION" function		  
        private static Boolean isHasChildConfigurationFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "HASCHILDCONFIGURATION");
        }

        // EL-5708 - Added new "PARENTVALUE" function
        private static Boolean isParentValueFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "PARENTVALUE");
        }

        // EL-5708 - Added new "PARENTREFERENCE" function
        private static Boolean isParentReferenceFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "PARENTREFERENCE");
        }

        // EL-5817 - Added new "CALCULATEDVALUE" function
        private static Boolean isCalculatedValueFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "CALCULATEDVALUE");
        }

        // EL-6303 - Added new "PROPVALUE" function
        private static Boolean isPropValueFunction(String formula, String q)
        {
            return isAnyFunction(formula, q, "PROPVALUE");
        }

        // EL-8691 - Added new "PROPCHANGENOTIFY" function
        private static Boolean isPropChangeNotify(String formula, String q)
        { 
            return isAnyFunction(formula, q, "PROPCHANGENOTIFY");
        }

        // EL-500001
        private static String replaceWithInternalFunction(String formula, String q)
        {
            // Each listed name, when it is also used as a function call in the formula, becomes
            // InternalFunctionPrefix plus the upper-cased token. Other tokens are returned
            // unchanged.
            return
                isAnyFunction
                (
                    formula,
                    q,
                    "DATE",
                    "DATEVALUE",
                    "NOW",
                    "TIME",
                    "TIMEVALUE",
                    "TODAY",
                    "MID",
                    "IRR",      //+-+ EL-505918 (QQ00640473 - IRR Behavior)
                    "IRRIF"     //+-+ EL-505918 (QQ00640473 - IRR Behavior)
                )
                ? InternalFunctionPrefix + q.ToUpper()
                : q;
        }

        private static Boolean isAnyFunction(String formula, String q, params String[] functionNames)
        {
            // True when q equals one of the names and the formula contains that name as a whole
            // word followed by optional whitespace and '('. The check runs against the whole
            // formula, not the position of q. Because the pattern needs '(' right after the name,
            // MATCHEX( in the formula does not qualify the token MATCH.
            Boolean isMatch = false;
            foreach (String func in functionNames)
            {
                if (q.IsEqualTo(func))
                {
                    // A new Regex is built for each candidate name on every call.
                    Regex reg = new Regex(@"\b" + func + @"\s*\(", RegexOptions.IgnoreCase);
                    if (reg.IsMatch(formula))
                    {
                        isMatch = true;
                        break;
                    }
                }
            }
            return isMatch;
        }

        private void compileLookup(int r, String catId, String propId, String lookupTableName, String lookupFieldName, CaseInsensitiveDictionary<HashSet<string>> dictDateTimeIndexColumns)
        {
            HashSet<String> dateTimeIndexColumns;

            // Builds a DBLookup formula for row r from the lookup's index columns. It returns
            // without setting a formula when the table or field name is empty.
            if (string.IsNullOrEmpty(lookupTableName) || string.IsNullOrEmpty(lookupFieldName))
                return;

            // dictDateTimeIndexColumns must list the lookup table. Its set says which index
            // columns hold date and time values.
            if (!dictDateTimeIndexColumns.TryGetValue(lookupTableName, out dateTimeIndexColumns))
            {
                throw new Exception("Unable to resolve Lookup table for [" + catId + "." + propId + "]: " + lookupTableName);
            }

            // The lookup's comparison operator decides the WHERE operators and the ordering built
            // below.
            String comparisonOp = _db.GetValue<String>(
                "SELECT ComparisonOp FROM CT_LookupMaster WHERE PublishSetID = @publishSetID AND LookupID = @lookupID",
                null,
                _db.Param("@publishSetID", null),
                _db.Param("@lookupID", lookupTableName)
            );

            // Index columns in SeqNo order, each paired with the cell reference or property code
            // whose value is passed for it.
            List<IndexColumnMap> indexMap = new List<IndexColumnMap>();

            VoidDataReaderCallback procCallBack = (dr) =>
            {
                while (dr.Read())
                {
                    String sourceColumnName = dr.GetString(0);
                    String indexPropCode = dr.IsDBNull(1) ? null : dr.GetString(1);

                    // Rows with no index property are logged and left out of the WHERE clause.
                    if (string.IsNullOrEmpty(indexPropCode))
                    {
                        Renlerio.Common.Utility.Log.WriteWarning ("Unexpected NULL or EMPTY value processing CT_CatPropLookup during compile for [" + catId + "." + propId + "], source column: " + sourceColumnName + "; ignoring data.");

                        continue;
                    }

                    {
                        int i = indexPropCode.IndexOf('.');
                        // The category is the text between the first character and the first dot,
                        // e.g. _UGRW.Qty_ gives UGRW.
                        string indexCategory = indexPropCode.Substring(1, i - 1);
                        indexPropCode = PropSheetUtil.ConvertFormula(indexPropCode).Trim();

                        //	adjust reference to this category
                        if (indexCategory.AreEqual(catId))
                        {
                            // Own-category codes and codes without a category become relative D
                            // cells. Codes for other categories keep their converted form.
                            var r2 = _fps.GetCellRow(indexPropCode);
                            indexPropCode = "D" + (r2 + 1).ToString();
                        }
                        else if (string.IsNullOrEmpty(indexCategory))
                        {
                            indexPropCode = PropSheetUtil.ConvertFormula("_" + catId + indexPropCode.TrimStart(new char[] { '_' })).Trim();
                            var r2 = _fps.GetCellRow(indexPropCode);
                            indexPropCode = "D" + (r2 + 1).ToString();
                        }

                        // IsDateTime makes the argument go through InternalSqlDateTimeFormat when
                        // args are built.
                        indexMap.Add(new IndexColumnMap(sourceColumnName, indexPropCode, dateTimeIndexColumns.Contains(sourceColumnName)));
                    }
                }
            };

            _db.GetData(
                "SELECT IndexColumnName, IndexPropID FROM {SCHEMA}CT_CatPropLookup WHERE PublishSetID = @publishSetID AND CatID = @catID AND PropID = @propID ORDER BY SeqNo", procCallBack,
                _db.Param("@publishSetID", null), _db.Param("@catID", catId), _db.Param("@propID", propId)
            );

            // Table and column names are bracketed with ] doubled inside them, and {PUBSETID} is
            // left in the table name as a token.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT TOP 1 [");
            sb.Append(lookupFieldName.Replace("]", "]]"));
            sb.Append("] FROM dbo.[lookv{PUBSETID}_");
            sb.Append(lookupTableName.Replace("]", "]]"));
            sb.Append("]");

            DelimitedString args = new DelimitedString(",");

            bool hasWhereClause = false;

            // Maps the lookup operator to the SQL operator used with the column on the left: <=
            // and <=& become >=, >= becomes <=, and anything else is unchanged.
            string invertedComparisonOp = "<=" == comparisonOp || "<=&" == comparisonOp ? ">=" : ">=" == comparisonOp ? "<=" : comparisonOp;

            for (var columnIndex = 0; columnIndex < indexMap.Count; columnIndex++)
            {
                var idxMap = indexMap[columnIndex];

                sb.Append(hasWhereClause ? " AND [" : " WHERE [");
                hasWhereClause = true;
                sb.Append(idxMap.SourceColumnName.Replace("]", "]]"));
                sb.Append("] ");

                // For = and <=&, every column uses the mapped operator. For <= and >=, all columns
                // but the last must be equal and only the last uses the range operator. Any other
                // operator appends nothing.
                switch (comparisonOp)
                {
                    case "=":
                    case "<=&":
                        sb.Append(invertedComparisonOp);
                        break;
                    case "<=":
                    case ">=":
                        sb.Append(columnIndex < indexMap.Count - 1 ? "=" : invertedComparisonOp);
                        break;
                    default:
                        break;
                }

                // Parameters are named by position (@0, @1, ...), matching the order in which
                // values are added to args.
                sb.Append(" @");
                sb.Append(columnIndex);
                args.Append(idxMap.IsDateTime ? "InternalSqlDateTimeFormat(" + idxMap.IndexPropCode + ")" : idxMap.IndexPropCode);
            }

            // Range lookups order by all index columns so that TOP 1 takes the nearest row:
            // ascending for >=, descending for <=. For example, <= over A and B gives WHERE [A] =
            // @0 AND [B] >= @1 ORDER BY [A], [B].
            if (invertedComparisonOp != "=")
            {
                sb.Append(" ORDER BY ");
                for (int i = 0; i < indexMap.Count; i++)
                {
                    sb.Append("[");
                    sb.Append(indexMap[i].SourceColumnName.Replace("]", "]]"));
                    sb.Append(i < indexMap.Count - 1 ? "], " : "]");
                }
                if ("<=" == invertedComparisonOp)
                    sb.Append(" DESC");
            }

            // The finished SQL is quoted as the first DBLookup argument, and the comma-joined
            // values follow it.
            String formula = string.Format(
                "DBLookup(\"{0}\", {1})", sb, args);
            _fps.SetFormula(r, formula);
        }

        /// <summary>
        /// Builds helper rows below bottomRow for formulas that refer to _ALL_CATEGORIES, advancing
        /// newRow as rows are used. Each helper row holds up to 255 references to the matching
        /// property across categories. Column 0 of each row combines them with the formula's own
        /// function, and the source formula is replaced by a reference to the helper rows.
        /// </summary>
        private void compileGlobalAggregates(ref Int32 newRow)
        {
            Int32 i = 0;
            Int32 pos, endAt,
                bottomRow = newRow,
                conRow,
                n;
            String fcA,
                fcB,
                fc,
                ch,
                propID,
                catID = "";
            String left;
            Boolean noGAPropsFound = true;

            // The first pass, at CategoryTop, uses a fixed SUM over ExtPrice and writes its result
            // to row 1 instead of to row n.
            n = _fps.CategoryTop;
            while (n <= bottomRow)
            {
                if (_fps.HasFlag(n, PropSheetFlag.AllCat) | noGAPropsFound)
                {
                    i = 0;
                    conRow = newRow;
                    if (_fps.HasFlag(n, PropSheetFlag.Overridable))
                        n += 1;
                    // For SUM( (_ALL_CATEGORIES.ExtPrice_) ), the cuts below give: left is SUM(
                    // without the paren added by compileFormula, ch is ExtPrice without its
                    // trailing underscore, and fc is the remaining ).
                    fcA = noGAPropsFound ? "SUM( (_ALL_CATEGORIES.ExtPrice_) )" : _fps.GetFormula(n, 3);
                    Debug.WriteLine(fcA);
                    pos = Renlerio.Core.Utility.StringExt.IndexOf(fcA, "_ALL_CATEGORIES.");
                    if (pos > 0)
                    {
                        // The extra column and the top of the helper area are set up only when the
                        // first helper row is created.
                        if (_fps.GlobalAggregatesTop == 0)
                        {
                            _fps.AllocateColumn(5);
                            _fps.GlobalAggregatesTop = newRow + 1;
                        }
                        left = fcA.Substring(0, pos - 1);
                        fc = fcA.Substring(pos + 16);
                        pos = fc.IndexOf(')');
                        // The property id is the text before the first ')' minus its last
                        // character, which drops the trailing underscore of the code.
                        ch = fc.Substring(0, pos - 1);
                        fc = fc.Substring(pos + 1);
                        Boolean GAPointPropFound = false;
                        // Walks every row below CategoryTop, tracking the current category through
                        // category rows, and collects each row whose property id matches.
                        for (Int32 n2 = _fps.CategoryTop + 1; n2 <= bottomRow; n2++)
                        {
                            propID = _fps.GetPropId(n2);
                            if (_fps.HasFlag(n2, PropSheetFlag.IsCategory))
                                catID = propID;
                            else if (ch.AreEqual(propID))
                            {
                                GAPointPropFound = true;
                                fcB = PropSheet.PropCode(catID, propID);
                                // The first match for this formula starts a new helper row.
                                if (i == 0)
                                    newRow = newRow + 1;				//	if first, then move down
                                i++;
                                _fps.AllocateColumn(i);
                                // Rows carrying the flag that compileFormula reads as isAgg get
                                // the enclosing function around their code; other rows get the
                                // bare code.
                                if (_fps.HasFlag(n2, 8192L))
                                    _fps.SetFormula(newRow, i, left + fcB + fc);
                                else
                                    _fps.SetFormula(newRow, i, fcB);
                                // A full row of 255 references gets its own column-0 formula, and
                                // the next match starts a new row.
                                if (i == 255)
                                {
                                    _fps.SetFormula(newRow, 0, left + PropSheetUtil.MakeCellRef(newRow, 1, false) + ":" + PropSheetUtil.MakeCellRef(newRow, 255, false) + fc);
                                    i = 0;
                                }
                                _fps.AddFlag(n2, PropSheetFlag.HasRef);
                            }
                        }
                        // A formula after the first pass whose property is found in no category is
                        // cleared, and its column-3 value is set to 0.
                        if (noGAPropsFound == false && GAPointPropFound == false)
                        {
                            _fps.SetFormula(n, null);
                            _fps.SetCellValueDirect(n, 3, 0, false);
                        }
                        else
                        {
                            // Column 0 of the last, partly filled row combines columns 1 to i.
                            if ((i > 0))
                            {
                                fcA = left + PropSheetUtil.MakeCellRef(newRow, 1, false) + ":" + PropSheetUtil.MakeCellRef(newRow, i, false) + fc;
                                Debug.WriteLine(fcA);
                                _fps.SetFormula(newRow, 0, fcA);
                            }
                            // A single helper row is referenced directly. Several rows are
                            // combined with the same function over their column-0 cells, e.g.
                            // three rows give left plus that three-cell range plus fc.
                            if ((newRow == conRow + 1))
                                fcA = PropSheetUtil.MakeCellRef(newRow, 0, true);
                            else
                                fcA = left + PropSheetUtil.MakeCellRef(conRow + 1, 0, true) + ":" + PropSheetUtil.MakeCellRef(newRow, 0, true) + fc;
                            // The first pass writes to row 1, and later passes write to the
                            // formula row n.
                            endAt = noGAPropsFound ? 1 : n;
                            _fps.SetFormula(endAt, fcA);
                        }
                    }
                }
                noGAPropsFound = false;
                n++;
            }

            // The last column is allocated and the bottom recorded only when at least one helper
            // row was created.
            if ((_fps.GlobalAggregatesTop > 0))
            {
                _fps.AllocateColumn(6);
                _fps.GlobalAggregatesBottom = newRow;
            }
        }
        #endregion // Private / Internal Methods 

        #region Internal Methods

        // if the code did not generate arguments get remaining text
        // EL-6389 - Don't want it to stop at a comma because of possible nested arguments
        // EL-11269 - Want it to stop at nested arguments - ()
        internal static string GetRemainingArgs(string sRight)
        {
            // Returns the part of sRight before the first ')' that closes a paren opened before
            // sRight began; nested pairs are kept. For example, 1, (2+3)) + 4 gives 1, (2+3). With
            // no unmatched ')' the whole string is returned.
            int iCutAt = 0;
            int parenCount = 0;

            string sBig = sRight;

            for (int i = 0; i < sBig.Length; i++)
            {
                char c = sBig[i];
                switch (c)
                {
                    case '(': parenCount++; break;
                    case ')': parenCount--; break;
                    default:
                        break;
                }

                if (parenCount < 0)
                {
                    break;
                }
                iCutAt++;
            }

            return sRight.Substring(0, iCutAt);
        }
       
        // EL-5711 - Added childConfigTriggerRow to allow config series to have one category as a HASH with multiple categories
        //			 to check for 
        private void setCategoryRange(String catId, int topRow, int botMultRow, int botRow, int optionRow,
            int descRow, int ruleFlagRow, int priceRow, int qtyRow, int catIdRow, int subcatIdRow, int supercatIdRow,
            int catDescRow, int catSeqNoRow, int subCatDescRow, int superCatDescRow, int recordIdRow,
            int savedPriceRow, int fixedRow, int firstPropRow, int catStateFormulaRow, int catRuntimeFormulaRow,
            int hostOptionIdRow, int catHasErrorsRow, int firstStaticRow, int optionStateRow,
            int childConfigTriggerRow, int childControlStateRow)
        {
            // A zero botMultRow falls back to botRow before it is stored.
            if (botMultRow == 0)
                botMultRow = botRow;

            // Design-center databases keep the offsets in the category's precompiled data. All
            // other databases update the CT_SeriesCat row for this category.
            if (_db.IsDesignCenterDb)
            {
                var r = _result.PrecompiledDataPerCat[catId].RowOffsets;

                r.TopRow = topRow;
                r.BotMultRow = botMultRow;
                r.BotRow = botRow;
                r.OptionRow = optionRow;
                r.DescRow = descRow;
                r.RuleFlagRow = ruleFlagRow;
                r.PriceRow = priceRow;
                r.SavedPriceRow = savedPriceRow;
                r.QtyRow = qtyRow;
                r.CatIdRow = catIdRow;
                r.SubCatIdRow=subcatIdRow;
                r.SuperCatIdRow =  supercatIdRow;
                r.CatDescRow = catDescRow;
                r.CatSeqNoRow = catSeqNoRow;
                r.SubCatDescRow = subCatDescRow;
                r.SuperCatDescRow = superCatDescRow;
                r.RecordIdRow = recordIdRow;
                r.FixedRow = fixedRow;
                r.FirstPropRow= firstPropRow;
                r.CatStateFormulaRow = catStateFormulaRow;
                r.CatRuntimeFormulaRow = catRuntimeFormulaRow;
                r.HostOptionIdRow = hostOptionIdRow;
                r.CatHasErrorsRow = catHasErrorsRow;
                r.FirstStaticRow = firstStaticRow;
                r.OptionStateRow = optionStateRow;
                r.ChildConfigTriggerRow = childConfigTriggerRow;
                r.ChildControlStateRow = childControlStateRow;
            }
            else
            {
                _db.Execute(
                    "UPDATE CT_SeriesCat " +
                    "SET TopRow=@topRow, BotMultRow=@botMultRow, BotRow=@botRow, OptionRow=@optionRow, DescRow=@descRow, RuleFlagRow=@ruleFlagRow, PriceRow=@priceRow, SavedPriceRow=@savedPriceRow, QtyRow=@qtyRow, " +
                    "CatIDRow=@catIdRow, SubCatIDRow=@subCatIdRow, SuperCatIDRow=@superCatIdRow, CatDescRow=@catDescRow, CatSeqNoRow=@catSeqNoRow, " +
                    "SubCatDescRow=@subCatDescRow, SuperCatDescRow=@superCatDescRow, RecordIDRow=@recordIdRow, FixedRow=@fixedRow, FirstPropRow=@firstPropRow, " +
                    "CatStateFormulaRow=@catStateFormulaRow, CatRuntimeFormulaRow=@catRuntimeFormulaRow, HostOptionIDRow=@hostOptionIdRow, HasErrorsRow=@catHasErrorsRow, " +
                    "FirstStaticRow=@firstStaticRow, OptionStateRow=@optionStateRow, ChildConfigTriggerRow=@childConfigTriggerRow, ChildControlStateRow=@childControlStateRow " +
                    "WHERE SeriesID=@seriesID AND CatID=@catID",
                    _db.Param("@topRow", topRow),
                    _db.Param("@botMultRow", botMultRow),
                    _db.Param("@botRow", botRow),
                    _db.Param("@optionRow", optionRow),
                    _db.Param("@descRow", descRow),
                    _db.Param("@ruleFlagRow", ruleFlagRow),
                    _db.Param("@priceRow", priceRow),
                    _db.Param("@savedPriceRow", savedPriceRow),
                    _db.Param("@qtyRow", qtyRow),
                    _db.Param("@catIdRow", catIdRow),
                    _db.Param("@subCatIdRow", subcatIdRow),
                    _db.Param("@superCatIdRow", supercatIdRow),
                    _db.Param("@catDescRow", catDescRow),
                    _db.Param("@catSeqNoRow", catSeqNoRow),
                    _db.Param("@subCatDescRow", subCatDescRow),
                    _db.Param("@superCatDescRow", superCatDescRow),
                    _db.Param("@recordIdRow", recordIdRow),
                    _db.Param("@fixedRow", fixedRow),
                    _db.Param("@firstPropRow", firstPropRow),
                    _db.Param("@catStateFormulaRow", catStateFormulaRow),
                    _db.Param("@catRuntimeFormulaRow", catRuntimeFormulaRow),
                    _db.Param("@hostOptionIdRow", hostOptionIdRow),
                    _db.Param("@catHasErrorsRow", catHasErrorsRow),
                    _db.Param("@firstStaticRow", firstStaticRow),
                    _db.Param("@optionStateRow", optionStateRow),
                    _db.Param("@childConfigTriggerRow", childConfigTriggerRow),
                    _db.Param("@seriesID", null),
                    _db.Param("@catID", catId),
                    _db.Param("@childControlStateRow", childControlStateRow)
                );
            }
        }

        private CaseInsensitiveDictionary<CatStateFormulaData> getCategoryStateFormulaMap()
        {
            // Maps each category id to its state formula id and type. The inner join leaves out
            // categories whose formula has no CT_Formula row.
            CaseInsensitiveDictionary<CatStateFormulaData> result = new CaseInsensitiveDictionary<CatStateFormulaData>();

            VoidDataReaderCallback procCallBack = (dr) =>
            {
                while (dr.Read())
                    result.Add(dr.GetString(0), new CatStateFormulaData() { FormulaId = dr.GetString(1), FormulaType = dr.GetString(2) });
            };

            _db.GetData(
                "SELECT sc.CatID, sc.CatStateFormula, f.FormulaType " +
                "FROM CT_SeriesCat sc INNER JOIN CT_Formula f ON sc.PublishSetID = f.PublishSetID AND sc.CatStateFormula = f.FormulaID " +
                "WHERE sc.PublishSetID = @publishSetID AND sc.SeriesID = @seriesID", procCallBack,
                _db.Param("@publishSetID", null), _db.Param("@seriesID", null)
            );
            return result;
        }

        private CaseInsensitiveDictionary<PropStateFormulaData> getPropertyStateFormulaMap(string catId)
        {
            // Maps each property id of the category to its hide formula id and type. The inner
            // join leaves out properties whose formula has no CT_Formula row.
            CaseInsensitiveDictionary<PropStateFormulaData> result = new CaseInsensitiveDictionary<PropStateFormulaData>();

            VoidDataReaderCallback procCallBack = (dr) =>
            {
                while (dr.Read())
                    result.Add(dr.GetString(0), new PropStateFormulaData() { FormulaId = dr.GetString(1), FormulaType = dr.GetString(2) });
            };

            _db.GetData(
                "SELECT cp.PropID, cp.HideFormula, f.FormulaType " +
                "FROM CT_CatProp cp INNER JOIN CT_Formula f ON cp.PublishSetID = f.PublishSetID AND cp.HideFormula = f.FormulaID " +
                "WHERE cp.PublishSetID = @publishSetID AND cp.CatID = @catID", procCallBack,
                _db.Param("@publishSetID", null), _db.Param("@catID", catId)
            );

            return result;
        }

        private CaseInsensitiveDictionary<string> getSetRuleMap(string catId)
        {
            // Holds the distinct set-rule target property ids for the category, each mapped to
            // catId, so it serves as a set keyed by property id.
            CaseInsensitiveDictionary<String> result = new CaseInsensitiveDictionary<String>();

            VoidDataReaderCallback procCallBack = (dr) =>
            {
                while (dr.Read())
                    result.Add(dr.GetString(0), catId);
            };

            _db.GetData(
                "SELECT DISTINCT PropID FROM CT_SetRuleTarget " +
                "WHERE PublishSetID = @publishSetID AND CatID = @catID", procCallBack,
                _db.Param("@publishSetID", null),
                _db.Param("@catID", catId));

            return result;
        }

        #endregion // Internal Methods 
    }

    #endregion // Implementation
}
