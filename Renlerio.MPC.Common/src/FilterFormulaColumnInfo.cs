/*
 * Holds filter-formula column metadata for several categories and merges their filter lists into
 * one list. Category data is stored in a dictionary keyed by category id through AddCategoryData.
 * Adding a category with values marks the merged list as stale, and the FilterList getter rebuilds
 * it on its next read. The category data classes are set only in their constructors. Their
 * subclasses add a field name or an explicit value, or stand in for an unknown category.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace Renlerio.MPC.Common {
    using Core.Utility.Collections;
    using Renlerio.MPC.Common.Picker;
    using Renlerio.MPC.Common.UI;

    /// <summary>
    /// Category data must be added through AddCategoryData before FilterList is read, or the merged
    /// list is cached without it until a category with values arrives.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay( "{Name}: {DataType}" )]
    public class FilterFormulaColumnInfo : PickerColumnInfo {
        #region INTERNAL CONSTRUCTORS

        /// <summary>
        /// for catetgory
        /// </summary>
        public  FilterFormulaColumnInfo(
            string name, string displayName, string dataType, string format )
            : base( name, displayName, dataType, format ) {
        }

        #endregion

        #region INTERNAL MEMBERS

        /// <summary>
        /// Built lazily and cached; AddCategoryData resets the cache when a category brings a
        /// non-empty list.
        /// </summary>
        public override string[] FilterList {
            get {
                // The flag, not a null check, marks the cache as built, because a build can
                // legitimately return null; without it an empty result would be rebuilt on every
                // read.
                if( !this._isListAssigned ) {
                    this._filterList = this.buildAggregateList();
                    this._isListAssigned = true;
                }
                return this._filterList;
            }
        }

        private string[] buildAggregateList() {
            // Merges the lists of every category added; categories with a null list are skipped.
            var collectionOfArrayOfCategoryData = ( from FilterFormulaCategoryColumnData f in this._catData.Values
                                                    where f.FilterList != null
                                                    select f.FilterList );
            // Duplicates across categories collapse in the Distinct step below, so two categories
            // both listing "A" yield a single "A".
            var listCombinedFromCategoriesSelected = new List<string>();
            foreach( var arrayOfCategoryData in collectionOfArrayOfCategoryData ) {
                listCombinedFromCategoriesSelected.AddRange( arrayOfCategoryData );
            }
            // Null rather than an empty array when no category supplies values. Duplicates are
            // removed before escaping, and each double quote becomes backslash-quote, so a"b is
            // returned as a\"b.
            var result = listCombinedFromCategoriesSelected.Count == 0
                ? null
                : ( from x in listCombinedFromCategoriesSelected.Distinct() select x.Replace( "\"", "\\\"" ) ).ToArray();
            return result;
        }

        internal void AddCategoryData( FilterFormulaCategoryColumnData data ) {
            // A duplicate category id throws here, and nothing else is changed.
            this._catData.Add( data.CategoryId, data );
            // A null or empty list adds nothing to the merge, so the cached result stays valid and
            // no rebuild is forced.
            if( ( data.FilterList != null ) && ( data.FilterList.Length > 0 ) ) this._isListAssigned = false;
            // The first non-null list definition added is kept; later ones are ignored.
            if( this.FilterListDefn == null ) this.FilterListDefn = data.FilterListDefn;
        }

        /// <summary>
        /// This overload always builds the base data type, so the database-field, explicit-value
        /// and extension-query variants must go through the other overload.
        /// </summary>
        internal void AddCategoryData( string categoryId, char assignLevel, string source, string[] filterList = null, ClientListDefn filterListDefn = null ) {
            var data = new FilterFormulaCategoryColumnData( categoryId, assignLevel, source, filterList, filterListDefn );
            this.AddCategoryData( data );
        }
        /// <summary>
        /// The placeholder is a new instance on every miss, so callers cannot compare it by
        /// reference to detect a missing category.
        /// </summary>
        public FilterFormulaCategoryColumnData GetCategoryData( string categoryId ) {
            FilterFormulaCategoryColumnData data;
            // An unknown category returns a placeholder with all fields null instead of null.
            if( !this._catData.TryGetValue( categoryId, out data ) ) data = new DoesNotExistFilterFormulaCategoryColumnData();
            return data;
        }

        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// The value is stored as given, with no validation or escaping.
        /// </summary>
        public void SetPreFilter( string preFilter ) {
            this.PreFilter = preFilter;
        }
        #endregion
        #region PRIVATE FIELDS

        /// <summary>
        /// This is null both before the first build and when no category supplies values;
        /// _isListAssigned tells the two apart.
        /// </summary>
        private string[] _filterList;
        private bool _isListAssigned;
        /// <summary>
        /// Each category id may appear once, because AddCategoryData uses Add rather than the
        /// indexer.
        /// </summary>
        private readonly CaseInsensitiveDictionary<FilterFormulaCategoryColumnData> _catData = new CaseInsensitiveDictionary<FilterFormulaCategoryColumnData>();

        #endregion



    }

    /// <summary>
    /// Adds a default property value and reports itself as a category extension column; list
    /// merging is inherited unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay( "{Name}: {DataType}" )]
    public class ExtensionQueryColumnInfo : FilterFormulaColumnInfo {

        #region INTERNAL CONSTRUCTORS
        /// <summary>
        /// for catetgory extension queries
        /// </summary>
        public  ExtensionQueryColumnInfo(
            string name, string displayName,string defaultForProp, string dataType, string format = null )
            : base( name, displayName, dataType, format ) {
            // The format defaults to null when omitted, and that null is passed on to the base
            // constructor.
            this.DefaultForProp = defaultForProp;
        }

        #endregion

        public                  string                      DefaultForProp                      { get; }
        /// <summary>
        /// This is true for every instance, which separates this column type from plain
        /// filter-formula columns.
        /// </summary>
        public                  override    bool            IsCategoryExtensionColumn           => true;
    }


    #region CATEGORY COLUMN DATA


    /// <summary>
    /// Every field is null or '\0', so callers can read properties of a missing category without a
    /// null check on the object.
    /// </summary>
    public sealed class DoesNotExistFilterFormulaCategoryColumnData : FilterFormulaCategoryColumnData {
        internal DoesNotExistFilterFormulaCategoryColumnData() : base( null, default(char), null, null, null) {
        }
    }

    /// <summary>
    /// Assign level is '\0' and source is null for every field-based category; only the field name
    /// and lists carry data.
    /// </summary>
    public class DatabaseFieldFilterFormulaCategoryColumnData : FilterFormulaCategoryColumnData {

        #region INTERNAL CONSTRUCTORS

        internal  DatabaseFieldFilterFormulaCategoryColumnData(
            string categoryId, string fieldName, string[] filterList = null, ClientListDefn filterListDefn = null )
            : base( categoryId, default(char), null, filterList, filterListDefn) {
            this.FieldName = fieldName;
        }

        #endregion

        public string FieldName { get; private set;}
    }

    /// <summary>
    /// Like the field-based data, this passes '\0' and a null source, so only the value and lists
    /// distinguish it.
    /// </summary>
    public sealed class ExplicitValueFilterFormulaCategoryColumnData : FilterFormulaCategoryColumnData {

        #region INTERNAL CONSTRUCTORS
        internal  ExplicitValueFilterFormulaCategoryColumnData(
            string categoryId, string value, string[] filterList = null, ClientListDefn filterListDefn = null )
            : base( categoryId, '\0', null, filterList, filterListDefn ) {
            this.Value = value;
        }

        #endregion

        #region PUBLIC PROPERTIES
        public                  string                      Value                               { get; private set; }
        /// <summary>
        /// Numbers and booleans are returned unquoted; any other type is quoted with single quotes
        /// doubled, so O'Neil becomes 'O''Neil', and a null value becomes NULL.
        /// </summary>
        public                  string                      ValueExprAs(string dataType) {
            // The match is exact and case-sensitive: "number" falls to the default branch, so a
            // Value of 5 is returned as '5' with quotes.
            switch( dataType ) {
                case "Number":
                case "Boolean":
                    // Value is returned as is, so a null Number or Boolean gives null rather than
                    // the text NULL.
                    return this.Value;
                default:
                    return this.Value != null
                        ? '\'' + this.Value.Replace("'", "''") + '\''
                        : "NULL";
            }
        }
        #endregion
    }
    
    /// <summary>
    /// No list definition is passed on, so FilterListDefn is always null for extension-query data.
    /// </summary>
    public sealed class FilterFormulaCategoryExtensionQueryColumnData : DatabaseFieldFilterFormulaCategoryColumnData {

        internal FilterFormulaCategoryExtensionQueryColumnData( string categoryId, string fieldName, string[] list = null ) : base( categoryId, fieldName, list ) { }
    }

    public class FilterFormulaCategoryColumnData {
        /// <summary>
        /// The list array is kept by reference, so changes the caller later makes to it show up
        /// here and in later merges.
        /// </summary>
        internal FilterFormulaCategoryColumnData( string categoryId, char assignLevel, string source, string[] list, ClientListDefn filterListDefn ) {
            this.CategoryId = categoryId;
            this.AssignLevel = assignLevel;
            this.Source = source;
            this.FilterList = list;
            this.FilterListDefn = filterListDefn;
        }

        public string CategoryId { get; }
        public char AssignLevel { get; }
        public string Source { get; }
        public string[] FilterList { get; }
        public ClientListDefn FilterListDefn { get; }
    }

    #endregion
}
