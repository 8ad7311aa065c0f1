/*
 * Finds the output column names of the first SELECT in a T-SQL script that may contain {…}
 * substitution markers. scrubSqlScript rewrites those markers so that ScriptDom's TSql120Parser
 * can read the text. If the parse fails, a second attempt is made after cutting off the last WHERE
 * clause. The resulting tree is searched for the first top-level SELECT, or the first IF whose
 * THEN branch is a SELECT. For UNION-style queries, only the leftmost query is used. Each select
 * element becomes an alias, a column name, a variable name, a literal or an "(exprN) …" label.
 * Parse errors are kept per thread and read through ParsingErrors.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System.Text;
using System.Text.RegularExpressions;

namespace Renlerio.TableDesigner.Support.Util
{
    public static class SqlParser
    {
        /// <summary>
        /// The errors of the last ExtractColumns call made on the current thread.
        /// </summary>
        [ThreadStatic]
        private static IList<ParseError> _errors;
        /// <summary>
        /// The value is null on a thread that has not called ExtractColumns. After a retry, it
        /// holds the errors of the second attempt.
        /// </summary>
        public static IList<ParseError> ParsingErrors => _errors;
        
        /// <summary>
        /// This matches TOP, then spaces and an optional opening parenthesis (the PRE group), then
        /// a brace-wrapped number (the NUM group). For example, in "TOP ({25})", PRE is "TOP (" and
        /// NUM is "{25}".
        /// </summary>
        private static readonly Regex _topClauseRegex = new Regex("(?'PRE'\\bTOP\\s+[\\(\\s]*\\s*)(?'NUM'\\{\\d+\\})", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture);
        
        /// <summary>
        /// The method never returns null. A null or empty script, or a script that cannot be
        /// parsed, gives an empty list.
        /// </summary>
        public static IEnumerable<string> ExtractColumns(string sql)
        {
            string scrubbedSql = scrubSqlScript(sql);

            TSql120Parser parser = new TSql120Parser(false);
            List<string> columns = new List<string>();
            // Clearing empties any list that an earlier ParsingErrors caller still holds. The out
            // argument below then replaces the field with a new list.
            _errors?.Clear();

            StatementList statementList = parser.ParseStatementList(new StringReader(scrubbedSql), out _errors);
            if (statementList == null && _errors is { Count: > 0 })
            {
                // The retry scrubs the original text again, this time with removeWhereClause set.
                // The first scrubbed result is not reused.
                statementList = parser.ParseStatementList(new StringReader(scrubSqlScript(sql, true)), out _errors);
            }

            if (statementList == null)
            {
                return columns;
            }
            
            columns.AddRange(parseStatementList(statementList));
            return columns;
        }

        private static List<string> parseStatementList(StatementList statementList)
        {
            // Only the first statement that matches decides the result. Later statements, and the
            // ELSE branch of an IF, are never looked at. A BEGIN…END block under IF returns its
            // own result even when that result is empty.
            foreach (var stt in statementList.Statements)
            {
                var selectStatement = stt as SelectStatement;
                // Exact type comparisons are used here, so subclasses of SelectStatement or
                // IfStatement do not match.
                if (stt.GetType() == typeof(SelectStatement))
                {
                    return parseSelectStatement(selectStatement);
                }

                if (stt.GetType() != typeof(IfStatement))
                {
                    continue;
                }

                var ifStatement = stt as IfStatement;
                
                if (ifStatement.ThenStatement.GetType() == typeof(BeginEndBlockStatement))
                {
                    var beginStatement = ifStatement.ThenStatement as BeginEndBlockStatement;
                    
                    return parseStatementList(beginStatement.StatementList);
                }

                if (ifStatement.ThenStatement.GetType() == typeof(SelectStatement))
                {
                    selectStatement = ifStatement.ThenStatement as SelectStatement;
                    return parseSelectStatement(selectStatement);
                }
            }

            
            return new List<string>();
        }

        private static List<string> parseSelectStatement(SelectStatement selectStatement)
        {
            if (selectStatement != null)
            {
                var queryType = selectStatement.QueryExpression.GetType();

                if (queryType == typeof(BinaryQueryExpression))
                {
                    return parseBinaryQueryExpression(selectStatement.QueryExpression as BinaryQueryExpression);
                }

                if (queryType == typeof(QuerySpecification))
                {
                    return parseQuerySpecification(selectStatement.QueryExpression as QuerySpecification);
                }

                if (queryType == typeof(QueryParenthesisExpression))
                {
                    var queryParenExpression = selectStatement.QueryExpression as QueryParenthesisExpression;
                    var querySpecification = queryParenExpression.QueryExpression as QuerySpecification;
                    if (querySpecification == null)
                    {
                        // If the parentheses hold something other than a plain query, the inner
                        // expression is wrapped in a new SelectStatement and dispatched again. For
                        // example, "(SELECT a UNION SELECT b)" goes on to the binary branch.
                        return parseSelectStatement(new SelectStatement { QueryExpression = queryParenExpression.QueryExpression });
                    }
                    
                    return parseQuerySpecification(querySpecification);
                }
            }

            return new List<string>();
        }

        private static List<string> parseBinaryQueryExpression(BinaryQueryExpression binaryExpression)
        {
            var columns = new List<string>();

            // The code walks down the left operands until it reaches the leftmost query. Its
            // select list supplies the column names, as it does for the result of a UNION in SQL
            // Server.
            if (binaryExpression.FirstQueryExpression.GetType() == typeof(BinaryQueryExpression))
            {
                return parseBinaryQueryExpression(binaryExpression.FirstQueryExpression as BinaryQueryExpression);
            }

            if (binaryExpression.FirstQueryExpression.GetType() == typeof (QuerySpecification))
            {
                columns.AddRange(parseQuerySpecification(binaryExpression.FirstQueryExpression as QuerySpecification));
            }

            return columns;
        }

        private static List<string> parseQuerySpecification(QuerySpecification specification)
        {
            var selectElements = specification.SelectElements;
            var columns = new List<string>();
            if (selectElements == null)
            {
                return columns;
            }

            // Unnamed expressions are numbered from 1 across this select list. For example,
            // "SELECT a, 1+2, GETDATE()" gives "a", then "(expr1) 1+2", then "(expr2) GETDA...".
            int noColumnNameCount = 1;
            foreach (var selectElement in selectElements)
            {
                // SELECT * and "SELECT @v = x" elements are not SelectScalarExpression, so they
                // add no column.
                if (!(selectElement is SelectScalarExpression scalarExpression))
                {
                    continue;
                }

                // An alias wins over the expression, so "x AS Total" gives "Total".
                if (scalarExpression.ColumnName is { Value.Length: > 0 })
                {
                    columns.Add(scalarExpression.ColumnName.Value);
                    continue;
                }

                var scalarExpressionValue = scalarExpression.Expression;
                var expressionType = scalarExpressionValue.GetType();

                // A marker in the select list arrives here as a bracketed column. For example,
                // "SELECT {12} FROM t" is scrubbed to "[{12}]", and the identifier value "{12}"
                // becomes the column name.
                if (expressionType == typeof(ColumnReferenceExpression))
                {
                    columns.Add(parseColumnReferenceExpression(scalarExpressionValue as ColumnReferenceExpression));
                }
                else if (expressionType == typeof(VariableReference))
                {
                    var variableReferenceExpression = scalarExpressionValue as VariableReference;
                    columns.Add(variableReferenceExpression.Name);
                }
                else if (expressionType == typeof(StringLiteral))
                {
                    var stringLiteralExpression = scalarExpressionValue as StringLiteral;
                    // A literal containing both braces is treated as a substitution and kept as it
                    // is. Other literals get a numbered label.
                    if (stringLiteralExpression.Value.Contains("{") && stringLiteralExpression.Value.Contains("}"))
                    {
                        columns.Add(stringLiteralExpression.Value);
                    }
                    else
                    {
                        columns.Add(constructExpressionPlaceholder(parseExpressionText(scalarExpressionValue), ref noColumnNameCount));
                    }
                }
                else if (expressionType == typeof(ParenthesisExpression))
                {
                    var parenthesisExpression = scalarExpressionValue as ParenthesisExpression;

                    if (parenthesisExpression.Expression.GetType() == typeof(ColumnReferenceExpression))
                    {
                        columns.Add(parseColumnReferenceExpression(parenthesisExpression.Expression as ColumnReferenceExpression));
                    }
                    else
                    {
                        columns.Add(constructExpressionPlaceholder(parseExpressionText(scalarExpressionValue), ref noColumnNameCount));
                    }
                }
                else if (expressionType == typeof(BinaryExpression))
                {
                    columns.Add(constructExpressionPlaceholder(parseExpressionText(scalarExpressionValue), ref noColumnNameCount));
                }
                else if (scalarExpressionValue is PrimaryExpression)
                {
                    columns.Add(constructExpressionPlaceholder(parseExpressionText(scalarExpressionValue), ref noColumnNameCount));
                }
            }

            return columns;
        }

        private static string constructExpressionPlaceholder(string expression, ref int noColumnNameCount)
        {
            // The number is written first and then incremented for the next unnamed expression. An
            // empty expression gives just "(expr1)".
            var expressionPlaceholder = new StringBuilder(string.Format("(expr{0})", noColumnNameCount++));
            
            if (string.IsNullOrEmpty(expression))
            {
                return expressionPlaceholder.ToString();
            }

            // we don't want the whole expression to show. so we'll just put the first 5 characters and elipses
            if (expression.Length > 5)
            {
                expressionPlaceholder.Append(" ");
                expressionPlaceholder.Append(expression.Substring(0, 5));
                expressionPlaceholder.Append("...");
            }
            else
            {
                expressionPlaceholder.Append(" ");
                expressionPlaceholder.Append(expression);
            }

            return expressionPlaceholder.ToString();
        }
        
        private static string parseExpressionText(ScalarExpression scalarExpression)
        {
            var expression = new StringBuilder();
            if (scalarExpression != null)
            {
                // The loop joins every token from the first to the last token of the expression,
                // including whitespace and comment tokens between them. The text is therefore the
                // scrubbed source span, for example "a + b".
                for (var j = scalarExpression.FirstTokenIndex; j <= scalarExpression.LastTokenIndex; j++)
                {
                    expression.Append(scalarExpression.ScriptTokenStream[j].Text);
                }
            }

            return expression.ToString();
        }

        private static string parseColumnReferenceExpression(ColumnReferenceExpression columnExpression)
        {
            var columnName = string.Empty;

            if (columnExpression != null)
            {
                var multipart = columnExpression.MultiPartIdentifier;
                // Both branches give the last identifier, so "dbo.t.Name" and "Name" both give
                // "Name". The Value of an identifier has its square brackets removed.
                if (multipart.Identifiers.Count == 1)
                {
                    columnName = multipart.Identifiers.First().Value;
                }
                else
                {
                    columnName = multipart.Identifiers.Last().Value;
                }
            }
                
            return columnName;
        }

        private static string scrubSqlScript(string sql, bool removeWhereClause = false)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return string.Empty;
            }

            // The steps below run only when a marker is present. A script without braces is
            // therefore scrubbed the same way on both attempts, and removeWhereClause has no
            // effect on it.
            if (sql.Contains("{")) // parsing substitions gets tricky so let's do some premunging first...
            {
                // TOP markers must become numbers before the general rewrite. Otherwise "TOP {5}"
                // would be bracketed like a column, because it comes before FROM.
                sql = scrubTopClauses(sql); // sometimes there's a topclause like "SELECT top {1234}". This code will replace the placeholder with the digit '1'.

                var indexOfFrom = sql.IndexOf("From", StringComparison.OrdinalIgnoreCase);
                var lastIndexOfWhere = sql.LastIndexOf("Where", StringComparison.OrdinalIgnoreCase); // need the last index here because the user could have a "where u.name" in the select clause

                // The WHERE clause is cut only on the retry. isWhereInSubQuery is checked against
                // the text from that last WHERE onward.
                if (removeWhereClause && lastIndexOfWhere != -1 && !isWhereInSubQuery(sql.Substring(lastIndexOfWhere)) && lastIndexOfWhere > -1)
                {
                    // when removing the where clause, everything after the last "where" is dropped; sometimes a valid column parse needs the where clause gone (especially for certain types of nested queries)
                    sql = sql.Substring(0, lastIndexOfWhere);
                }

                
                // The indexes are taken before any rewrite. The loop runs from the last marker
                // back to the first, so lengthening one marker never moves the start positions
                // still waiting to be processed. For example, "SELECT {1}, x FROM t WHERE id =
                // {2}" becomes "SELECT [{1}], x FROM t WHERE id = placeholder".
                var allCurlyOpenBraceIndexes = AllIndexesOf(sql, "{").ToList();

                for (var j = allCurlyOpenBraceIndexes.Count - 1; j > -1; j--)
                {
                    var indexCurlyClose = sql.IndexOf("}", allCurlyOpenBraceIndexes[j], StringComparison.OrdinalIgnoreCase);
                    if (indexCurlyClose != -1)
                    {
                        // For example, in "{a {b}" the first brace has no close before the next
                        // open brace, so it is left as it is.
                        if (indexCurlyClose < (j + 1 <= allCurlyOpenBraceIndexes.Count - 1 ? allCurlyOpenBraceIndexes[j+1] : int.MaxValue)) // making sure that the we don't go outside the scope of our substitutions
                        {
                            var length = indexCurlyClose + 1 - allCurlyOpenBraceIndexes[j]; // plus one for the curly brace

                            if (indexOfFrom == -1 || allCurlyOpenBraceIndexes[j] < indexOfFrom) // a substitution before the "from" is most likely in the select list, so it becomes a column name in square brackets like [{1234}]; any later substitution is replaced with the word "placeholder"
                            {
                                sql = sql.ReplaceAt(allCurlyOpenBraceIndexes[j], length, "[" + sql.Substring(allCurlyOpenBraceIndexes[j], length) + "]");
                            }
                            else
                            {
                                sql = sql.ReplaceAt(allCurlyOpenBraceIndexes[j], length, "placeholder");
                            }
                        }
                    }
                }
            }

            // Only the two dashes are removed. The rest of that first line stays in the text as
            // script.
            if (sql.StartsWith("--"))
            {
                sql = sql.Substring(2);
            }

            return sql;
        }

        private static string scrubTopClauses(string targetString)
        {
            return _topClauseRegex.Replace(targetString, "${PRE}1");
        }

        private static bool isWhereInSubQuery(string sqlStartingFromWhere)
        {
            // The result is true only when the first lowercase "where" lies after the first "("
            // and before the first ")". For example, "where a in (select …)" gives a where index
            // of 0, which is not after the "(", so the result is false.
            var leftParen = sqlStartingFromWhere.IndexOf("(");
            var rightParen = sqlStartingFromWhere.IndexOf(")");
            var whereInstance = sqlStartingFromWhere.IndexOf("where");

            return whereInstance < rightParen && whereInstance > leftParen;
        }

        /// <summary>
        /// This is an iterator, so the ArgumentException is raised on first enumeration, not at the
        /// call. Matches do not overlap, because the search moves past each hit by value.Length.
        /// For example, "{{" gives 0 and 1.
        /// </summary>
        public static IEnumerable<int> AllIndexesOf(this string source, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new System.ArgumentException("The string to find may not be empty.", "value");

            int index = 0;
            while (true)
            {
                index = source.IndexOf(value, index, StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                    break;
        
                yield return index;

                index += value.Length;
            }
        }

        public static string ReplaceAt(this string str, int index, int length, string replace)
        {
            // The removal length is clamped to the end of the string, so "abc".ReplaceAt(1, 10,
            // "X") gives "aX".
            return str.Remove(index, Math.Min(length, str.Length - index))
                .Insert(index, replace);
        }
    }
}
