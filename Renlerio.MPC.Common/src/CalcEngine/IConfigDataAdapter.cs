using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.CalcEngine;
using Renlerio.MPC.Common.BoolExprParser.Visitors;
using Renlerio.MPC.Common.ConfigurationParsing;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.FormulaParsing;
using Renlerio.MPC.Common.FormulaParsing.Checking;
using Renlerio.MPC.Common.Properties;
using Renlerio.MPC.Common.StateManagement;
using Microsoft.Win32.SafeHandles;

namespace Renlerio.MPC.Common.CalcEngine
{
    /// <summary>
    /// Provides methods to access a configuration in a structured fashion.
    /// </summary>
    /// <remarks>
    /// The idea is that Renlerio.CalcEngine.WorkSheet supports other collections starting at row index zero.
    /// This interface provides extension methods to access values that start at row 0. The formula parser will
    /// use this as the data adapter. This method may be replaced by further refactoring but it delivers a middle
    /// ground between option objects and formula syntax tree variables.
    /// </remarks>
    [CLSCompliant(false)]
    public interface IConfigDataAdapter
    {
        #region query methods
        /// <summary>
        /// Widest column count over all rows; an upper bound for the zero-based column arguments
        /// below.
        /// </summary>
        int MaxColumnCount { get; }

        /// <summary>
        /// Gets a map of category names to property range information.
        /// </summary>
        /// <remarks>
        /// The start row index of category in practical terms is one because the worksheet starts with
        /// a formula collection. However, it is possible other extensions in the future will change this.
        /// </remarks>
        IDictionary<int, int> RowLayout { get; }

        /// <summary>
        /// Gets a map of property row indicies to flags.
        /// </summary>
        IDictionary<int, long> RowFlags { get; }

        /// <summary>
        /// Gets a mapping of row indexes (same as RowLayout) to types. The type is the property's
        /// data type if it's a property row. The type is null otherwise.
        /// </summary>
        IDictionary<int, object> Info { get; }

        /// <summary>
        /// System property defaults keyed by name; the values are untyped, so callers must cast.
        /// </summary>
        IDictionary<string, object> SystemDefaults { get; }

        /// <summary>
        /// Gets a list of category ids for the model being configured.
        /// </summary>
        IEnumerable<string> Categories { get; }

        /// <summary>
        /// Provides the properties for the model being configured as <see cref="PropertyReference"/> objects.
        /// </summary>
        IEnumerable<PropertyReference> Properties { get; }

        /// <summary>
        /// Properties whose values come from formulas rather than from user input.
        /// </summary>
        IList<PropertyReference> CalculatedProperties { get; }

        /// <summary>
        /// Calculated properties kept apart from CalculatedProperties so they can be handled
        /// separately.
        /// </summary>
        IList<PropertyReference> SpecialCalculatedProperties { get; }

        #endregion
        #region access methods

        /// <summary>
        /// Gets the property reference for the given worksheet row.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        PropertyReference GetPropertyReference(int row);

        /// <summary>
        /// For accessing property values, this will return a SelectionPath for use with CalcEngine to indicate
        /// the settings for the given row and column using zero based indexes.
        /// </summary>
        /// <param name="row">The row index, starting from 0.</param>
        /// <param name="column">The column index, starting from 0.</param>
        /// <returns></returns>
        SelectionPath GetSelectionPathForProperty(int row, int column);

        /// <summary>
        /// Like GetSelectionPathForProperty, with zero-based row and column, but addresses the
        /// selection cell instead of the property value.
        /// </summary>
        SelectionPath GetSelectionPathForSelection(int row, int column);

        /// <summary>
        /// Zero-based row and column of a rule flag property cell, as listed by
        /// GetRuleFlagPropInitValues.
        /// </summary>
        SelectionPath GetSelectionPathForRuleFlagPropValue(int row, int column);

        /// <summary>
        /// Takes only a row because a runtime category trigger has one cell per row.
        /// </summary>
        SelectionPath GetSelectionPathForRuntimeCategoryTriggerProperty(int row);

        /// <summary>
        /// Takes no arguments because a configuration has a single parent trigger.
        /// </summary>
        SelectionPath GetSelectionPathForParentConfigTriggerProperty();

        /// <summary>
        /// Row is the same zero-based index used by GetPropertyReference.
        /// </summary>
        string GetPropertyKey(int row);

        /// <summary>
        /// Id of the rule formula held on the given row.
        /// </summary>
        string GetRuleFormulaId(int row);

        (int row, int column) GetRowColumn(SelectionPath selectionPath);

        /// <summary>
        /// Retrieves a worksheet reference row if the property reference row has a reference. If not a ConfigParsingException is thrown.
        /// </summary>
        int GetRow(PropertyReference propertyReference);

        /// <summary>
        /// Retrieves a worksheet row reference = The row index + 1. If not a ConfigParsingException is thrown.
        /// </summary>
        int GetRow(SelectionPath selectionPath);

        /// <summary>
        /// Retrieves a worksheet reference row column = The column index + 1. If not a ConfigParsingException is thrown.
        /// </summary>
        int GetColumn(SelectionPath selectionPath);

        /// <summary>
        /// Gets a collection of all the formulas that are expected to evaluate to boolean values. That is, all the formulas within 
        /// an IF function at any level of depth and all property match formulas and lookup formulas.
        /// </summary>
        /// <param name="selectNotOnlyThoseIdsMatchedByOptions">flags if the rule flag formulas (those whose ids are matched by options) should be included.</param>
        IEnumerable<string> GetRuleFormulas(bool selectNotOnlyThoseIdsMatchedByOptions = false);

        /// <summary>
        /// Gets the unique collection of option ids for metadata parsed from "IsOptionSelected(x) and IsOptionSelected(y) and IsOptionSelected(z) x.uprice = y.uprice".
        /// </summary>
        IEnumerable<string> GetRuleFlagOptionIds();     

        /// <summary>
        ///  Gets the unique collection of option ids for "IsOptionSelected(x) and IsOptionSelected(y) and IsOptionSelected(z) x.uprice = y.uprice" within a specific user category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        IEnumerable<string> GetRuleFlagOptionIds(UserCategory category);

        /// <summary>
        /// Provides initializing values for rule flag props in a model (Int32 = 0 etc.)
        /// </summary>
        IEnumerable<(int row, int column, object initializer)> GetRuleFlagPropInitValues();

        /// <summary>
        /// Yields one entry per rule flag row, paired with that row's details.
        /// </summary>
        IEnumerable<(int row, RuleFlagRowInfo rowInfo)> GetRuleFlagPropertyRowInfos();

        (string categoryId, string propId, string runtimeId)? GetRuleFlagPropertyInfo(int row, int column);
        /// <summary>
        /// Provides the runtime category Id list for a config.
        /// </summary>
        IEnumerable<string> GetRuntimeCategories();
        #endregion

        /// <summary>
        /// When the result is false, catInfo holds only default values and should not be read.
        /// </summary>
        bool IsCategoryRow(int row, out (string catId, bool hasFormula) catInfo);

        /// <summary>
        /// True for the row that holds a category's own formula, as reported by the hasFormula flag
        /// of IsCategoryRow.
        /// </summary>
        bool IsCategoryFormulaRow(int row);

        /// <summary>
        /// Finds the category whose row range takes in the given property sheet row.
        /// </summary>
        string FindCategoryIdContainingRow(int propSheetRow);
    }
}
