/*
 * Builds a user-facing view of one property-sheet row by combining a master property, its
 * category-level settings and values read from an IPropSheetCalc for that row. The UserProperty
 * constructor reads the row's client id, control type and control id, converts the row's sheet
 * flag word into PropertyFlags, and parses an info string for input-sync rows. After construction
 * most descriptive properties are read live from Master or MasterCategoryProperty, while the
 * boolean flags test bits fixed in _flags. PriceUserProperty adds its own format and client format
 * index, and falls back to the master's values when these are absent.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Controls;
using System.Runtime.CompilerServices;

namespace Renlerio.MPC.Common {
    [System.Diagnostics.DebuggerDisplay( "{Id}, {ClientId}, {DataType}" )]
    public class PriceUserProperty : UserProperty {

        #region INTERNAL CONSTRUCTORS
        /// <summary>
        /// fnGetClientFormatIndex is invoked once, here, and must not be null; it receives
        /// formatInfo even when formatInfo is null, and its result is cached for the object's
        /// lifetime.
        /// </summary>
        internal PriceUserProperty( MasterProperty master, MasterCategoryProperty masterCategoryProperty, int row, IPropSheetCalc fps,
                                    PropertyFormatBase formatInfo, Func<PropertyFormatBase, int> fnGetClientFormatIndex )
            : base( master, masterCategoryProperty, row, fps ) {
            this._formatInfo = formatInfo;
            this._clientFormatIndex = fnGetClientFormatIndex.Invoke( formatInfo );
        }
        #endregion

        #region PUBLIC OVERRIDE PROPERTIES
        /// <summary>
        /// A cached value of -1 means no client format index, so the master's index is used through
        /// the base property. For example, if the lookup returned 3 the result is 3, and if it
        /// returned -1 the result is Master.ClientFormatIndex.
        /// </summary>
        public override int ClientFormatIndex => this._clientFormatIndex== -1 ? base.ClientFormatIndex : this._clientFormatIndex;
        /// <summary>
        /// When no price format was supplied to the constructor, the master's internal format is
        /// used instead.
        /// </summary>
        public override PropertyFormatBase InternalFormat => this._formatInfo ?? base.InternalFormat;
        #endregion

        #region PUBLIC OVERRIDE METHODS

        /// <summary>
        /// Overrides the method to use the cached price user <see cref="_formatInfo"/>,
        /// if the <paramref name="format"/> is not null.
        /// </summary>
        /// <remarks>
        /// The override should not be called from external code because it breaks the
        /// abstraction of the object (where <see cref="IPropSheetObject.InternalFormat"/>
        /// is the master's internal format and should be applied using
        /// <see cref="IPropSheetObject.ApplyFormat{T}(T, out bool)"/> instead of this
        /// method.
        /// It is virtual solely to facilitate code that has been designed around it
        /// already instead of using the other method.
        /// </remarks>
        /// <returns>The user property's formatted value, or <see cref="MasterProperty.InternalFormat"/>,
        /// if no user format was found.</returns>
        public override string ApplyFormat<T>( T value, PropertyFormatBase format = null, PropertyRenderContext renderContext = null ) {
            // A format passed by the caller wins over the cached price format. Only when both are
            // null does null reach the master's ApplyFormat.
            format = format ?? this._formatInfo;
            return base.ApplyFormat( value, format, renderContext );
        }
        #endregion

        #region PRIVATE FIELDS
        /// <summary>
        /// Either field may be a fallback marker: null here and -1 below make the overriding
        /// properties defer to the master.
        /// </summary>
        private readonly PropertyFormatBase _formatInfo;
        private readonly int _clientFormatIndex;
        #endregion
    }

    [System.Diagnostics.DebuggerDisplay( "{Id}, {ClientId}, {DataType}" )]
    public class UserProperty : IPropSheetObject, IPropertyFormat, IUserProperty {

        #region INTERNAL CONSTRUCTORS

        /// <summary>
        /// fps is queried by row for the client id, control type, control code, flags and info.
        /// Every field and flag is fixed by the end of this constructor.
        /// </summary>
        internal UserProperty(
            MasterProperty master,
            MasterCategoryProperty masterCategoryProperty,
            int row,
            IPropSheetCalc fps ) {

            this.Master = master;
            this.MasterCategoryProperty = masterCategoryProperty;
            this.Row = row;

            // The client id comes only from the row number, through a static PropSheet helper, and
            // does not depend on fps.
            this.ClientId = PropSheet.GetPropertyClientId( row );
            this.ControlType = fps.GetClientPropertyControlType( row );
            char controlTypeCode = fps.GetClientPropertyControlTypeCode( row );
            // The control id combines the control type code with the client id. GetControlClientId
            // later extends it per selection.
            this._controlClientId = fps.GetClientPropertyControlId( controlTypeCode, this.ClientId );

            //read flags
            var flags = fps.GetFlags( row );
            // Each sheet bit that is set maps to exactly one PropertyFlags bit. Flags that are not
            // set stay clear, because _flags starts at zero.
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.DisableFlags.AlwaysRequired ) ) this._flags |= PropertyFlags.IsRequired;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.Hidden ) ) this._flags |= PropertyFlags.IsAlwaysHidden;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.StaticTextFlags.IsStatic ) ) this._flags |= PropertyFlags.IsStatic;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.IsPropPreviewable ) ) this._flags |= PropertyFlags.IsPreviewable;
            // This one is inverted: a property is printable unless the sheet marks it
            // non-printable.
            if( !BitOp.IsSet( ref flags, PropSheetFlags.BitMask.IsNonPrintable ) ) this._flags |= PropertyFlags.IsPrintable;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.ValidationFlags.IsCalculated ) ) this._flags |= PropertyFlags.IsCalculated;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.IsOverridable ) ) this._flags |= PropertyFlags.IsOverridable;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.IsPriceListSpecific ) ) this._flags |= PropertyFlags.IsPriceListSpecific;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.PromptOnChange ) ) this._flags |= PropertyFlags.PromptOnChange;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.HasPropDisplayStateFormula ) ) this._flags |= PropertyFlags.HasDisplayStateFormula;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.ValidationFlags.IsConstant ) ) this._flags |= PropertyFlags.IsConstant;
            if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.StaticTextFlags.TextTemplate ) ) this._flags |= PropertyFlags.TextTemplate;

            //editable
            if( BitOp.IsAnySet( ref flags, PropSheetFlags.BitMask.Protect | PropSheetFlags.BitMask.BrowseButtonFlags.InputSync ) && !this.IsStatic ) {
                // This is reached when either Protect or InputSync is set and the property is not
                // static. IsStatic reads _flags, so the static bit must already have been copied
                // above for a static row to be kept non-editable.
                this._flags |= PropertyFlags.IsEditable;

                // These defaults remain in effect when the row has no input sync or no info
                // string. The sync row properties then keep their default of 0.
                string info = string.Empty;
                int condStart = 0;
                int depIdx = 0;

                //input sync?
                if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.BrowseButtonFlags.InputSync ) ) {
                    this._flags |= PropertyFlags.InputSync;

                    //get sync info
                    info = fps.GetInfo( row );
                    // With a null info string, neither the dependency row nor the condition row is
                    // assigned.
                    if( info != null ) {
                        //so we know where each matched info field starts/ends
                        condStart = info.IndexOf( "|c" ); //0 or greater
                        depIdx = info.IndexOf( "|d" ); //0 or greater

                        //get the dependency index
                        if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.BrowseButtonFlags.InputSyncDependency )
                                                    && ( depIdx >= 0 ) ) {
                            // The dependency row is all text after "|d" to the end of the string.
                            // For info "|c12|d7", depIdx is 4, so Substring(6) gives "7" and the
                            // row is 7. Convert.ToInt32 throws FormatException when that text is
                            // not a number.
                            this.InputSyncDependencyRow = Convert.ToInt32( info.Substring( depIdx + 2 ) );
                        }

                        //get the condition index
                        //parse incoming string
                        if( condStart >= 0 ) {
                            // When "|d" follows, the condition is the text between "|c" and "|d".
                            // For "|c12|d7", condStart is 0 and depIdx is 4, so Substring(2, 2)
                            // gives "12". Without "|d", the rest of the string is taken. Unlike
                            // the dependency row, this is parsed whenever "|c" is present, whether
                            // or not InputSyncWithCondition is set.
                            string cond = ( depIdx > 0 ) ? info.Substring( condStart + 2, depIdx - condStart - 2 ) : info.Substring( condStart + 2 );
                            this.InputSyncConditionRow = Convert.ToInt32( cond );
                        }
                    }
                }

                //has input sync condition?
                if( BitOp.IsSet( ref flags, PropSheetFlags.BitMask.BrowseButtonFlags.InputSyncWithCondition ) ) {
                    // This flag is set from the sheet bit alone, independent of whether a "|c"
                    // field was found and parsed.
                    this._flags |= PropertyFlags.InputSyncCondition;
                }
            }//end if editable


            // Only the BlankIsNull bit is consulted, so every other row gets
            // PropertyNullability.None.
            this.Nullability = BitOp.IsSet( ref flags, PropSheetFlags.BitMask.BlankIsNull )
                ? PropertyNullability.BlankIsNull
                : PropertyNullability.None;
        }
        #endregion


        /// <summary>
        /// _flags is assigned only in the constructor. Every boolean flag property below is a mask
        /// test against it.
        /// </summary>
        private readonly PropertyFlags _flags;
        private readonly string _controlClientId;

        #region PUBLIC PROPERTIES
        public                  string                      ClientId                            { get; }
        /// <summary>
        /// With no selection, the stored control id is returned. Otherwise the selection's client
        /// id is appended, so a control id "abc" and a selection id "_2" give "abc_2".
        /// </summary>
        public                  string                      GetControlClientId(ISelection sel = null) => sel == null ? _controlClientId : _controlClientId + sel.ClientId;
        public                  string                      ControlType                         { get; }
        internal                MasterProperty              Master                              { get; }
        internal                MasterCategoryProperty      MasterCategoryProperty              { get; }
        /// <summary>
        /// These members read through to MasterCategoryProperty or Master on each access, so they
        /// reflect those objects' current values rather than a copy taken at construction.
        /// </summary>
        public                  string                      CatId                               => this.MasterCategoryProperty.CatId;
        public                  bool                        IsSearchable                        => this.MasterCategoryProperty.IsSearchable;
        public                  string                      Id                                  => this.Master.Id;
        public                  PropertyDisplaySettings     DisplaySettings                     => this.MasterCategoryProperty.DisplaySettings;
        /// <summary>
        /// Revert is allowed unless the category's overridable settings include
        /// DisallowResetByRevert.
        /// </summary>
        public                  bool                        IsUserRevertAllowed                 => !this.MasterCategoryProperty.OverridableSettings.HasFlag(OverrideFlags.DisallowResetByRevert);
        public                  PropertyDataType            DataType                            => this.Master.DataType;
        public                  string                      Label                               => this.Master.Label;
        public                  int                         SeqNo                               => this.Master.SeqNo;
        /// <summary>
        /// This is virtual so PriceUserProperty can substitute its cached price format.
        /// </summary>
        public virtual           PropertyFormatBase         InternalFormat                      => this.Master.InternalFormat;
        public                  bool                        HasFormat                           => this.Master.HasFormat;
        public                  bool                        HasPriceFormat                      => this.Master.HasPriceFormat;
        public                  bool                        HasRawTextFormat                    => this.Master.HasRawTextFormat;
        /// <summary>
        /// This is virtual so PriceUserProperty can substitute its own index whenever that index is
        /// not -1.
        /// </summary>
        public virtual           int                        ClientFormatIndex                   => this.Master.ClientFormatIndex;
        public                  CultureInfo                 FormattingCulture                   => this.Master.FormattingCulture;

        /// <summary>
        /// The format argument is passed through unchanged, so a null format leaves the choice to
        /// the master.
        /// </summary>
        public virtual string ApplyFormat<T>( T value, PropertyFormatBase format = null, PropertyRenderContext renderContext = null ) => this.Master.ApplyFormat( value, format, renderContext );
        /// <summary>
        /// PriceUserProperty does not override this overload, so it formats with the master's rules
        /// even for price properties.
        /// </summary>
        public virtual string ApplyFormat<T>( T value, out bool isHtmlFormat ) => this.Master.ApplyFormat( value, out isHtmlFormat );

        /// <summary>
        /// Each flag property returns true exactly when its bit was set in the constructor.
        /// </summary>
        public                  bool                        IsRequired                          => ( this._flags & PropertyFlags.IsRequired ) != 0;
        public                  bool                        IsAlwaysHidden                      => ( this._flags & PropertyFlags.IsAlwaysHidden ) != 0;
        public                  bool                        IsStatic                            => ( this._flags & PropertyFlags.IsStatic ) != 0;
        public                  bool                        IsConstant                          => ( this._flags & PropertyFlags.IsConstant ) != 0;
        public                  bool                        IsPreviewable                       => ( this._flags & PropertyFlags.IsPreviewable ) != 0;
        public                  bool                        IsPrintable                         => ( this._flags & PropertyFlags.IsPrintable ) != 0;
        public                  bool                        IsOverridable                       => ( this._flags & PropertyFlags.IsOverridable ) != 0;
        public                  bool                        IsPriceListSpecific                 => ( this._flags & PropertyFlags.IsPriceListSpecific ) != 0;
        public                  bool                        IsTextTemplate                      => ( this._flags & PropertyFlags.TextTemplate ) != 0;
        public                  bool                        PromptOnChange                      => ( this._flags & PropertyFlags.PromptOnChange ) != 0;
        public                  bool                        HasPropDisplayStateFormula          => ( this._flags & PropertyFlags.HasDisplayStateFormula ) != 0;
        public                  bool                        IsEditable                          => ( this._flags & PropertyFlags.IsEditable ) != 0;
        public                  bool                        IsCalculated                        => ( this._flags & PropertyFlags.IsCalculated ) != 0;
        public                  bool                        InputSync                           => ( this._flags & PropertyFlags.InputSync ) != 0;
        public                  bool                        InputSyncCondition                  => ( this._flags & PropertyFlags.InputSyncCondition ) != 0;
        public                  PropertyNullability         Nullability                         { get; }
        public                  int                         Row                                 { get; }
        /// <summary>
        /// This stays 0 unless the InputSyncDependency bit was set and the info string contained
        /// "|d".
        /// </summary>
        public                  int                         InputSyncDependencyRow              { get; }
        /// <summary>
        /// This stays 0 unless the row is input-sync and its info string contained "|c".
        /// </summary>
        public                  int                         InputSyncConditionRow               { get; }
        #endregion
    }
}
