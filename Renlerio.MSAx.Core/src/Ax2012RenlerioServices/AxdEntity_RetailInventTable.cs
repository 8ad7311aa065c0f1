namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Item")]
    public class AxdEntity_RetailInventTable : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string barcodeSetupIdField;
        
        private string baseComparisonUnitCodeField;
        
        private System.Nullable<AxdExtType_RetailBlocked> blockedOnPOSField;
        
        private bool blockedOnPOSFieldSpecified;
        
        private System.Nullable<AxdExtType_NoYesId> concessionContractItemField;
        
        private bool concessionContractItemFieldSpecified;
        
        private string concessionVendAccountField;
        
        private System.Nullable<System.DateTime> dateBlockedField;
        
        private bool dateBlockedFieldSpecified;
        
        private System.Nullable<System.DateTime> dateToActivateItemField;
        
        private bool dateToActivateItemFieldSpecified;
        
        private System.Nullable<System.DateTime> dateToBeBlockedField;
        
        private bool dateToBeBlockedFieldSpecified;
        
        private string itemIdField;
        
        private System.Nullable<AxdExtType_RetailKeyingInPrice> keyingInPriceField;
        
        private bool keyingInPriceFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailKeyingInQty> keyingInQtyField;
        
        private bool keyingInQtyFieldSpecified;
        
        private System.Nullable<long> labelAttribute1Field;
        
        private bool labelAttribute1FieldSpecified;
        
        private System.Nullable<long> labelAttribute2Field;
        
        private bool labelAttribute2FieldSpecified;
        
        private System.Nullable<long> labelAttribute3Field;
        
        private bool labelAttribute3FieldSpecified;
        
        private System.Nullable<long> labelAttribute4Field;
        
        private bool labelAttribute4FieldSpecified;
        
        private System.Nullable<long> labelAttribute5Field;
        
        private bool labelAttribute5FieldSpecified;
        
        private System.Nullable<System.DateTime> lifeFromField;
        
        private bool lifeFromFieldSpecified;
        
        private System.Nullable<System.DateTime> lifeToField;
        
        private bool lifeToFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailMustKeyInComment> mustKeyInCommentField;
        
        private bool mustKeyInCommentFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailNoDiscountAllowed> noDiscountAllowedField;
        
        private bool noDiscountAllowedFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailPrintVariantsShelfLabels> printVariantsShelfLabelsField;
        
        private bool printVariantsShelfLabelsFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailProhibitReturn_RU> prohibitReturn_RUField;
        
        private bool prohibitReturn_RUFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailQtyBecomesNegative> qtyBecomesNegativeField;
        
        private bool qtyBecomesNegativeFieldSpecified;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private System.Nullable<int> recVersionField;
        
        private bool recVersionFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailScaleItem> scaleItemField;
        
        private bool scaleItemFieldSpecified;
        
        private string seasonCodeField;
        
        private System.Nullable<AxdExtType_RetailUseEanStandardBarcode> useEanStandardBarcodeField;
        
        private bool useEanStandardBarcodeFieldSpecified;
        
        private System.Nullable<AxdExtType_RetailZeroPriceValid> zeroPriceValidField;
        
        private bool zeroPriceValidFieldSpecified;
        
        private string classField;

        private AxdEnum_AxdEntityAction actionField;
        
        private bool actionFieldSpecified;

        public AxdEntity_RetailInventTable() {
            this.classField = "entity";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string BarcodeSetupId {
            get {
                return this.barcodeSetupIdField;
            }
            set {
                this.barcodeSetupIdField = value;
                this.RaisePropertyChanged("BarcodeSetupId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string BaseComparisonUnitCode {
            get {
                return this.baseComparisonUnitCodeField;
            }
            set {
                this.baseComparisonUnitCodeField = value;
                this.RaisePropertyChanged("BaseComparisonUnitCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public System.Nullable<AxdExtType_RetailBlocked> BlockedOnPOS {
            get {
                return this.blockedOnPOSField;
            }
            set {
                this.blockedOnPOSField = value;
                this.RaisePropertyChanged("BlockedOnPOS");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlockedOnPOSSpecified {
            get {
                return this.blockedOnPOSFieldSpecified;
            }
            set {
                this.blockedOnPOSFieldSpecified = value;
                this.RaisePropertyChanged("BlockedOnPOSSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<AxdExtType_NoYesId> ConcessionContractItem {
            get {
                return this.concessionContractItemField;
            }
            set {
                this.concessionContractItemField = value;
                this.RaisePropertyChanged("ConcessionContractItem");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConcessionContractItemSpecified {
            get {
                return this.concessionContractItemFieldSpecified;
            }
            set {
                this.concessionContractItemFieldSpecified = value;
                this.RaisePropertyChanged("ConcessionContractItemSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string ConcessionVendAccount {
            get {
                return this.concessionVendAccountField;
            }
            set {
                this.concessionVendAccountField = value;
                this.RaisePropertyChanged("ConcessionVendAccount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=5)]
        public System.Nullable<System.DateTime> DateBlocked {
            get {
                return this.dateBlockedField;
            }
            set {
                this.dateBlockedField = value;
                this.RaisePropertyChanged("DateBlocked");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateBlockedSpecified {
            get {
                return this.dateBlockedFieldSpecified;
            }
            set {
                this.dateBlockedFieldSpecified = value;
                this.RaisePropertyChanged("DateBlockedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=6)]
        public System.Nullable<System.DateTime> DateToActivateItem {
            get {
                return this.dateToActivateItemField;
            }
            set {
                this.dateToActivateItemField = value;
                this.RaisePropertyChanged("DateToActivateItem");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateToActivateItemSpecified {
            get {
                return this.dateToActivateItemFieldSpecified;
            }
            set {
                this.dateToActivateItemFieldSpecified = value;
                this.RaisePropertyChanged("DateToActivateItemSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=7)]
        public System.Nullable<System.DateTime> DateToBeBlocked {
            get {
                return this.dateToBeBlockedField;
            }
            set {
                this.dateToBeBlockedField = value;
                this.RaisePropertyChanged("DateToBeBlocked");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateToBeBlockedSpecified {
            get {
                return this.dateToBeBlockedFieldSpecified;
            }
            set {
                this.dateToBeBlockedFieldSpecified = value;
                this.RaisePropertyChanged("DateToBeBlockedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string ItemId {
            get {
                return this.itemIdField;
            }
            set {
                this.itemIdField = value;
                this.RaisePropertyChanged("ItemId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public System.Nullable<AxdExtType_RetailKeyingInPrice> KeyingInPrice {
            get {
                return this.keyingInPriceField;
            }
            set {
                this.keyingInPriceField = value;
                this.RaisePropertyChanged("KeyingInPrice");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyingInPriceSpecified {
            get {
                return this.keyingInPriceFieldSpecified;
            }
            set {
                this.keyingInPriceFieldSpecified = value;
                this.RaisePropertyChanged("KeyingInPriceSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public System.Nullable<AxdExtType_RetailKeyingInQty> KeyingInQty {
            get {
                return this.keyingInQtyField;
            }
            set {
                this.keyingInQtyField = value;
                this.RaisePropertyChanged("KeyingInQty");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyingInQtySpecified {
            get {
                return this.keyingInQtyFieldSpecified;
            }
            set {
                this.keyingInQtyFieldSpecified = value;
                this.RaisePropertyChanged("KeyingInQtySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public System.Nullable<long> LabelAttribute1 {
            get {
                return this.labelAttribute1Field;
            }
            set {
                this.labelAttribute1Field = value;
                this.RaisePropertyChanged("LabelAttribute1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LabelAttribute1Specified {
            get {
                return this.labelAttribute1FieldSpecified;
            }
            set {
                this.labelAttribute1FieldSpecified = value;
                this.RaisePropertyChanged("LabelAttribute1Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public System.Nullable<long> LabelAttribute2 {
            get {
                return this.labelAttribute2Field;
            }
            set {
                this.labelAttribute2Field = value;
                this.RaisePropertyChanged("LabelAttribute2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LabelAttribute2Specified {
            get {
                return this.labelAttribute2FieldSpecified;
            }
            set {
                this.labelAttribute2FieldSpecified = value;
                this.RaisePropertyChanged("LabelAttribute2Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public System.Nullable<long> LabelAttribute3 {
            get {
                return this.labelAttribute3Field;
            }
            set {
                this.labelAttribute3Field = value;
                this.RaisePropertyChanged("LabelAttribute3");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LabelAttribute3Specified {
            get {
                return this.labelAttribute3FieldSpecified;
            }
            set {
                this.labelAttribute3FieldSpecified = value;
                this.RaisePropertyChanged("LabelAttribute3Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<long> LabelAttribute4 {
            get {
                return this.labelAttribute4Field;
            }
            set {
                this.labelAttribute4Field = value;
                this.RaisePropertyChanged("LabelAttribute4");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LabelAttribute4Specified {
            get {
                return this.labelAttribute4FieldSpecified;
            }
            set {
                this.labelAttribute4FieldSpecified = value;
                this.RaisePropertyChanged("LabelAttribute4Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public System.Nullable<long> LabelAttribute5 {
            get {
                return this.labelAttribute5Field;
            }
            set {
                this.labelAttribute5Field = value;
                this.RaisePropertyChanged("LabelAttribute5");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LabelAttribute5Specified {
            get {
                return this.labelAttribute5FieldSpecified;
            }
            set {
                this.labelAttribute5FieldSpecified = value;
                this.RaisePropertyChanged("LabelAttribute5Specified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=16)]
        public System.Nullable<System.DateTime> LifeFrom {
            get {
                return this.lifeFromField;
            }
            set {
                this.lifeFromField = value;
                this.RaisePropertyChanged("LifeFrom");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LifeFromSpecified {
            get {
                return this.lifeFromFieldSpecified;
            }
            set {
                this.lifeFromFieldSpecified = value;
                this.RaisePropertyChanged("LifeFromSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=17)]
        public System.Nullable<System.DateTime> LifeTo {
            get {
                return this.lifeToField;
            }
            set {
                this.lifeToField = value;
                this.RaisePropertyChanged("LifeTo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LifeToSpecified {
            get {
                return this.lifeToFieldSpecified;
            }
            set {
                this.lifeToFieldSpecified = value;
                this.RaisePropertyChanged("LifeToSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public System.Nullable<AxdExtType_RetailMustKeyInComment> MustKeyInComment {
            get {
                return this.mustKeyInCommentField;
            }
            set {
                this.mustKeyInCommentField = value;
                this.RaisePropertyChanged("MustKeyInComment");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MustKeyInCommentSpecified {
            get {
                return this.mustKeyInCommentFieldSpecified;
            }
            set {
                this.mustKeyInCommentFieldSpecified = value;
                this.RaisePropertyChanged("MustKeyInCommentSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<AxdExtType_RetailNoDiscountAllowed> NoDiscountAllowed {
            get {
                return this.noDiscountAllowedField;
            }
            set {
                this.noDiscountAllowedField = value;
                this.RaisePropertyChanged("NoDiscountAllowed");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NoDiscountAllowedSpecified {
            get {
                return this.noDiscountAllowedFieldSpecified;
            }
            set {
                this.noDiscountAllowedFieldSpecified = value;
                this.RaisePropertyChanged("NoDiscountAllowedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<AxdExtType_RetailPrintVariantsShelfLabels> PrintVariantsShelfLabels {
            get {
                return this.printVariantsShelfLabelsField;
            }
            set {
                this.printVariantsShelfLabelsField = value;
                this.RaisePropertyChanged("PrintVariantsShelfLabels");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrintVariantsShelfLabelsSpecified {
            get {
                return this.printVariantsShelfLabelsFieldSpecified;
            }
            set {
                this.printVariantsShelfLabelsFieldSpecified = value;
                this.RaisePropertyChanged("PrintVariantsShelfLabelsSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<AxdExtType_RetailProhibitReturn_RU> ProhibitReturn_RU {
            get {
                return this.prohibitReturn_RUField;
            }
            set {
                this.prohibitReturn_RUField = value;
                this.RaisePropertyChanged("ProhibitReturn_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProhibitReturn_RUSpecified {
            get {
                return this.prohibitReturn_RUFieldSpecified;
            }
            set {
                this.prohibitReturn_RUFieldSpecified = value;
                this.RaisePropertyChanged("ProhibitReturn_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<AxdExtType_RetailQtyBecomesNegative> QtyBecomesNegative {
            get {
                return this.qtyBecomesNegativeField;
            }
            set {
                this.qtyBecomesNegativeField = value;
                this.RaisePropertyChanged("QtyBecomesNegative");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtyBecomesNegativeSpecified {
            get {
                return this.qtyBecomesNegativeFieldSpecified;
            }
            set {
                this.qtyBecomesNegativeFieldSpecified = value;
                this.RaisePropertyChanged("QtyBecomesNegativeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public System.Nullable<long> RecId {
            get {
                return this.recIdField;
            }
            set {
                this.recIdField = value;
                this.RaisePropertyChanged("RecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecIdSpecified {
            get {
                return this.recIdFieldSpecified;
            }
            set {
                this.recIdFieldSpecified = value;
                this.RaisePropertyChanged("RecIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public System.Nullable<int> RecVersion {
            get {
                return this.recVersionField;
            }
            set {
                this.recVersionField = value;
                this.RaisePropertyChanged("RecVersion");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecVersionSpecified {
            get {
                return this.recVersionFieldSpecified;
            }
            set {
                this.recVersionFieldSpecified = value;
                this.RaisePropertyChanged("RecVersionSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public System.Nullable<AxdExtType_RetailScaleItem> ScaleItem {
            get {
                return this.scaleItemField;
            }
            set {
                this.scaleItemField = value;
                this.RaisePropertyChanged("ScaleItem");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleItemSpecified {
            get {
                return this.scaleItemFieldSpecified;
            }
            set {
                this.scaleItemFieldSpecified = value;
                this.RaisePropertyChanged("ScaleItemSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public string SeasonCode {
            get {
                return this.seasonCodeField;
            }
            set {
                this.seasonCodeField = value;
                this.RaisePropertyChanged("SeasonCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public System.Nullable<AxdExtType_RetailUseEanStandardBarcode> UseEanStandardBarcode {
            get {
                return this.useEanStandardBarcodeField;
            }
            set {
                this.useEanStandardBarcodeField = value;
                this.RaisePropertyChanged("UseEanStandardBarcode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseEanStandardBarcodeSpecified {
            get {
                return this.useEanStandardBarcodeFieldSpecified;
            }
            set {
                this.useEanStandardBarcodeFieldSpecified = value;
                this.RaisePropertyChanged("UseEanStandardBarcodeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=28)]
        public System.Nullable<AxdExtType_RetailZeroPriceValid> ZeroPriceValid {
            get {
                return this.zeroPriceValidField;
            }
            set {
                this.zeroPriceValidField = value;
                this.RaisePropertyChanged("ZeroPriceValid");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZeroPriceValidSpecified {
            get {
                return this.zeroPriceValidFieldSpecified;
            }
            set {
                this.zeroPriceValidFieldSpecified = value;
                this.RaisePropertyChanged("ZeroPriceValidSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
                this.RaisePropertyChanged("class");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AxdEnum_AxdEntityAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
                this.RaisePropertyChanged("action");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool actionSpecified {
            get {
                return this.actionFieldSpecified;
            }
            set {
                this.actionFieldSpecified = value;
                this.RaisePropertyChanged("actionSpecified");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));   
            }
        }}
}
