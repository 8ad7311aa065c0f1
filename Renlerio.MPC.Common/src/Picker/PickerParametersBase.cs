/*
 * Holds the settings that drive a picker: the raw argument dictionary, column information, known
 * property indices and a default sort, plus helpers for finding columns and resolving filter
 * lists. Subclasses fill the column, property and sort data through the protected Set methods.
 * ColumnCount, GetColumnIndex and DefaultSort read that data, so it must be set before they are
 * used. DetermineFilterList turns a column's filter list setting into either a runtime list id or
 * a static list of values and headers, and builds the ClientListDefn sent to the client;
 * GetFilterList has the matching signature for standard lists. Engine-wide values such as the
 * publish set id and category options are read from UserState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.MPC.Common.Picker
{
    public abstract class PickerParametersBase
    {
        /// <summary>
        /// Stays null until SetDefaultSort runs; DefaultSort enumerates it directly.
        /// </summary>
        private PickerSort[] _defaultSort;

        protected PickerParametersBase( IDictionary<string, string> args )
        {
            Args = args;
        }

        public PickerType PickerType { get; protected set; }
        public string Source { get; protected set; }

        public abstract PickerColumnSet InitFromConfig( PickerConfigSettings settings );
        public abstract bool AllowMultipleSelection { get; }
        public abstract IEnumerable<UserCategory> EnumCategories();
        public abstract UserCategory CategoryByIndex( int index );
        public abstract int CategoryCount { get; }

        public string GetArg( string argName )
        {
            string value;
            // Returns null when there is no argument dictionary or the name is absent, so a caller
            // cannot tell a missing argument from one stored as null.
            return ( Args != null && Args.TryGetValue( argName, out value ) ) ? value : null;
        }

        /// <summary>
        /// Key matching follows the comparer of the dictionary passed to the constructor.
        /// </summary>
        internal IDictionary<string, string> Args { get; }

        protected void SetColumnData( IEnumerable<PickerColumnInfo> columnData )
        {
            ColumnInformation = columnData.ToList();
        }

        protected void SetKnownPropertyIndices( IEnumerable<PickerKnownPropertyIndex> knownProperties )
        {
            // A null input yields an empty list, so KnownProperties is never null after this call.
            if( knownProperties != null )
            {
                KnownProperties = knownProperties.ToList();
            }
            else
            {
                KnownProperties = new List<PickerKnownPropertyIndex>();
            }
        }

        protected void SetDefaultSort( IEnumerable<PickerSort> sortData )
        {
            _defaultSort = sortData.ToArray();
            // An empty sort set falls back to one ascending sort on column 0, so DefaultSort
            // always yields at least one entry once this has run.
            if( !_defaultSort.Any() )
            {
                _defaultSort = new PickerSort( 0, PickerSort.SortOrder.Ascending ).ToEnumerable().ToArray();
            }
        }

        public int PublishSetId
        {
            // Read from the engine on every access rather than stored.
            get { return UserState.Util.GetEngineDirect().PublishSetId; }
        }

        // properties for client picker view generation
        public int ColumnCount
        {
            get { return ColumnInformation.Count; }
        }

        public IEnumerable<PickerSort> DefaultSort
        {
            // Yields the entries one at a time instead of exposing the array, so callers cannot
            // replace its elements; enumerating before SetDefaultSort throws, because the array is
            // still null.
            get { foreach( var def in _defaultSort ) { yield return def; } }
        }

        public List<PickerColumnInfo> ColumnInformation { get; private set; }
        public List<PickerKnownPropertyIndex> KnownProperties { get; private set; }

        public virtual bool IsValid => true;

        public virtual bool AllowTargetedFilter => false;

        public virtual string GetRawFilterTermForTarget( string filterTerm, string filterTarget = null ) => filterTerm;

        internal MasterProperty GetCatPropRef( string propName )
        {
            // A null name, or one starting with "$" such as "$SeqNo", never resolves to a category
            // property.
            if( propName == null || propName.StartsWith( "$" ) )
                return null;

            var info = UserState.Util.GetEngineDirect().CategoryOptionInfo;
            return info.TryGetProperty( propName, out var prop ) ? prop : null;
        }

        /// <summary>
        /// Returns the first column whose name matches under AreEqual, or -1 if none does; for
        /// example, columns [Name, Code] with "Code" give 1. The one-column branch gives the same
        /// result the loop would.
        /// </summary>
        protected int GetColumnIndex( string columnName )
        {
            var columnIndex = -1;
            if( 1 == ColumnInformation.Count )
            {
                if( ColumnInformation[0].Name.AreEqual( columnName ) )
                    columnIndex = 0;
            }
            else
            {
                for( var c = 0; c < ColumnInformation.Count; c++ )
                {
                    var pci = ColumnInformation[c];
                    if( pci.Name.AreEqual( columnName ) )
                    {
                        columnIndex = c;
                        break;
                    }
                }
            }
            return columnIndex;
        }

        /// <summary>
        /// The fields list candidate names in priority order. With one field, the first column
        /// whose InternalName equals it exactly supplies its DisplaySettings.ColumnIndex. With
        /// several fields, the column matching the earliest field supplies its FinalSortOrder. The
        /// result is 0 when nothing matches.
        /// </summary>
        protected static int GetFirstColumnMatch( string[] fields, IEnumerable<PickerColumn> columns )
        {
            var finalSortOrder = 0;
            if( 1 == fields.Length )
            {
                var col = columns.FirstOrDefault( c => c.InternalName == fields[0] );
                if( col != null )
                    finalSortOrder = col.DisplaySettings.ColumnIndex;
            }
            else if( fields.Length > 1 )
            {
                // distance is the index of the best field matched so far, starting past the end so
                // any match improves it. For example, with fields [A, B] and columns X (B,
                // FinalSortOrder 3) then Y (A, 5): X sets distance 1 and result 3, then Y sets
                // distance 0 and result 5, and the loop stops. Because the comparison is strict, a
                // later column that matches the same field does not replace an earlier one.
                var distance = fields.Length;
                foreach( var col in columns )
                {
                    for( var i = 0; i < fields.Length; i++ )
                    {
                        if( col.InternalName.AreEqual( fields[i] ) )
                        {
                            if( i < distance )
                            {
                                distance = i;
                                finalSortOrder = col.FinalSortOrder;
                                if( distance == 0 )
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if( distance == 0 )
                    {
                        break;
                    }
                }
            }

            return finalSortOrder;
        }



        /// <summary>
        /// All outputs start empty and stay that way when the column has no filter list. A runtime
        /// list yields runtimeFilterListId plus a single header from the runtime cache, with no
        /// values yet, because its content depends on a key the user has not picked. Other lists go
        /// through getListValuesFunc. listDefn is created only when there are headers or a promoted
        /// column.
        /// </summary>
        protected void DetermineFilterList( string pickerType, FilterListInputs filterListInputs, string thisCatId, string columnName, Func<int, string, string, (string[] values, string[] headers)> getListValuesFunc, out ClientListDefn listDefn, out (string[] values, string[] headers) staticList, out string runtimeFilterListId )
        {
            listDefn = null;

            staticList = (null, null);    // default to (null, null), to indicate "no content" to the caller
            runtimeFilterListId = null;

            // columnName may be a regular token name (top-level cat# or user category) or specially formatted to indicate an embedded token in another
            // object/collection/other...
            if( filterListInputs.TryGetFilterList( columnName, out var filterList ) )
            {
                var engine = UserState.Util.GetEngine();
                var cat = engine.CategoryOptionInfo;

                // lookup keeps the token as written, or its qualified form, as the key for the
                // runtime cache; filterList may be replaced below by the list that the property
                // points to.
                var lookup = filterList;        // if no qualifier, use the filterList value on the HTML token (as-is)

                // if we find a match against the pattern [qual.propertyName], then:
                // - the qualifier is the category id; when it is missing, the current category id is used
                // - for runtime lists, the qualified value is used as the runtime list lookup key

                var m = new RegProperty().Match( filterList );   // "[cat#.prop]"
                if( m.Success )
                {
                    var cat_ = m.Groups["CATID"].Value;
                    var prop = m.Groups["PROPID"].Value;
                    if( string.IsNullOrEmpty( cat_ ) && !string.IsNullOrEmpty( thisCatId ) )
                    {
                        cat_ = thisCatId;
                        // Qualifying the lookup with the current category means the runtime cache
                        // is searched under a key that names the category explicitly.
                        lookup = string.Concat("[", cat_, ".", prop, "]" );     // rename the lookup value with the qualifier
                    }
                    var userProperty = cat?.GetProperty( cat_, prop );
                    if( userProperty != null )
                    {
                        var pps = engine.Fps;
                        var src = pps.GetPropSource( userProperty.Row );
                        if( src == "List" )
                        {
                            // list-based property, get the filter list of the list token
                            var row = pps.HasAnyFlag( userProperty.Row, 0x80000000L ) ? pps.GetPropDataRow( PropData.DynamicListId, userProperty.Row ) : userProperty.Row;
                            filterList = pps.GetInfo( row );
                        }
                        else
                        {
                            Log.WriteWarning( $"The property '{filterList}', specified as the filter list override for {pickerType} picker prop/column '{columnName}', is not List-sourced (its source is '{src}')." );
                            // continue with 'filterList' as-is (not a list....)
                        }
                    }
                    else
                    {
                        Log.WriteWarning( $"The property '{filterList}', specified as the filter list override for {pickerType} picker prop/column '{columnName}', could not be found (catId='{thisCatId}')." );
                        // continue with 'filterList' as-is (not a list.... but still show the value...)
                    }
                }

                // If the category info is missing or no master list has this name, masterList is
                // null and the static path below is taken.
                var masterList = cat?.GetMasterList( filterList );

                if( ListType.Runtime == masterList?.Type )
                {
                    var cache = engine.Fps.FindRuntimeCacheItemForList( lookup );
                    if( cache != null )      // PCM-9553 sanity check, this better not be null at this point, but must verify since it is nullable
                    {
                        // set initial columns headers to the contents of the runtime list, but not the column content yet (because user hasn't selected a key yet)
                        staticList = (values: null, headers: new[] { cache.CopyColumns().First().DisplayName });
                    }
                    // Set even when no cache item was found, so the caller still gets the runtime
                    // list id but no headers.
                    runtimeFilterListId = lookup;
                }
                else
                {
                    // assume filterList is a standard list name, use the list functor given by the sources (attachment IList or Picker PickerStateData instance) 
                    staticList = getListValuesFunc( engine.PublishSetId, columnName, filterList );
                }
            }

            // Only the headers decide whether a list definition is built, and an empty header
            // array counts as none.
            var filterListValues = ( staticList.headers != null && staticList.headers.Length > 0 ) ? staticList.headers : null;
            var needShowHeaders = filterListInputs.ShowHeaders( columnName );
            var needShowAll = filterListInputs.ShowAllColumns( columnName );
            var promotedColumn = filterListInputs.PromotedColumnName( columnName );

            if( filterListValues != null || promotedColumn != null )
            {
                listDefn = new ClientListDefn();

                if( filterListValues != null )
                {
                    // if multi-column and ShowAllColumns=false, scrap all other values and stuff just the first
                    if( !needShowAll && filterListValues.Length > 1 )
                    {
                        // For example, headers [Code, Description] with ShowAllColumns false
                        // become [Code].
                        filterListValues = new[] { filterListValues[0] };
                    }

                    listDefn.ShowHeaders = needShowHeaders;
                    listDefn.Headers = JavascriptWriter.GetArray( filterListValues );
                }

                if( promotedColumn != null )
                {
                    listDefn.PromotedColumnName = promotedColumn;
                }
            }
        }

        /// <summary>
        /// A blank listName returns nulls without a warning, and a missing list or one without
        /// content logs a warning and returns nulls. A list whose values are empty returns null for
        /// both parts, and a list with values but no headers gets the single header "Value".
        /// </summary>
        protected virtual (string[] values, string[] headers) GetFilterList( int publishSetId, string columnName, string listName )
        {
            if( string.IsNullOrWhiteSpace( listName ) )
                return (null, null);

            string[] listValues = null, listHeaders = null;
            var list = CompatEngineCache.GetListByName( publishSetId, listName );
            if( list != null && list.HasContent )
            {
                listValues = list.Content.EnumValues().ToArray();
                if( listValues.Length == 0 )
                {
                    listValues = null;
                }
                else
                {
                    listHeaders = list.EnumHeaders().ToArray();
                    if( listHeaders.Length == 0 )
                    {
                        listHeaders = new[] { "Value" };
                    }
                }
            }
            else
                Log.WriteWarning( $"Column '{columnName}' references an unresolved or invalid list: '{listName}'.  Please verify the list exists and is a standard list; runtime and dependent lists are not supported." );

            return ( values: listValues, headers: listHeaders );
        }
    }
}
