namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="AxdEntity_MarkupTransLine", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesQuotation")]
    public class AxdEntity_MarkupTransLine1 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.Nullable<decimal> calculatedAmountField;
        
        private bool calculatedAmountFieldSpecified;
        
        private System.Nullable<decimal> calculatedAmountMST_WField;
        
        private bool calculatedAmountMST_WFieldSpecified;
        
        private string chargeIndicatorEinvoiceField;
        
        private string currencyCodeField;
        
        private System.Nullable<AxdExtType_NoYesId> customsAssessableValue_INField;
        
        private bool customsAssessableValue_INFieldSpecified;
        
        private System.Nullable<decimal> custVendPosted_RUField;
        
        private bool custVendPosted_RUFieldSpecified;
        
        private System.Nullable<AxdEnum_DocumentStatus> documentStatusField;
        
        private bool documentStatusFieldSpecified;
        
        private System.Nullable<decimal> exchRate_RUField;
        
        private bool exchRate_RUFieldSpecified;
        
        private System.Nullable<decimal> exchrateSecond_RUField;
        
        private bool exchrateSecond_RUFieldSpecified;
        
        private System.Nullable<decimal> facturedAmount_RUField;
        
        private bool facturedAmount_RUFieldSpecified;
        
        private System.Nullable<decimal> fromAmountField;
        
        private bool fromAmountFieldSpecified;
        
        private string goodsInRouteId_RUField;
        
        private System.Nullable<AxdExtType_GoodsInRouteToDelivery_RU> goodsInRouteToDelivery_RUField;
        
        private bool goodsInRouteToDelivery_RUFieldSpecified;
        
        private string interCompanyCompanyIdField;
        
        private string interCompanyInvoiceIdField;
        
        private System.Nullable<AxdExtType_InterCompanyMarkupUseValue> interCompanyMarkupUseValueField;
        
        private bool interCompanyMarkupUseValueFieldSpecified;
        
        private System.Nullable<decimal> interCompanyMarkupValueField;
        
        private bool interCompanyMarkupValueFieldSpecified;
        
        private System.Nullable<long> interCompanyRefRecIdField;
        
        private bool interCompanyRefRecIdFieldSpecified;
        
        private System.Nullable<decimal> itemPosted_RUField;
        
        private bool itemPosted_RUFieldSpecified;
        
        private System.Nullable<AxdExtType_MarkupKeep> keepField;
        
        private bool keepFieldSpecified;
        
        private System.Nullable<decimal> lineNumField;
        
        private bool lineNumFieldSpecified;
        
        private System.Nullable<AxdEnum_MarkupAllocateAfter> markUpAllocateAfter_INField;
        
        private bool markUpAllocateAfter_INFieldSpecified;
        
        private System.Nullable<AxdExtType_MarkupCategoryType> markupCategoryField;
        
        private bool markupCategoryFieldSpecified;
        
        private System.Nullable<AxdEnum_MarkupClassification_BR> markupClassification_BRField;
        
        private bool markupClassification_BRFieldSpecified;
        
        private string markupCodeField;
        
        private System.Nullable<AxdEnum_NoYes> mCRBrokerContractFeeField;
        
        private bool mCRBrokerContractFeeFieldSpecified;
        
        private System.Nullable<AxdEnum_NoYes> mCRCouponMarkupField;
        
        private bool mCRCouponMarkupFieldSpecified;
        
        private System.Nullable<AxdEnum_NoYes> mCRInstallmentEligibleField;
        
        private bool mCRInstallmentEligibleFieldSpecified;
        
        private System.Nullable<AxdEnum_MCRMarkupTransCreatedBy> mCRMarkupTransCreatedByField;
        
        private bool mCRMarkupTransCreatedByFieldSpecified;
        
        private System.Nullable<AxdEnum_NoYes> mCRMiscChargeOverrideField;
        
        private bool mCRMiscChargeOverrideFieldSpecified;
        
        private System.Nullable<decimal> mCROriginalMiscChargeValueField;
        
        private bool mCROriginalMiscChargeValueFieldSpecified;
        
        private string mCRReasonCodeField;
        
        private string mCRRetailInfocodeIdField;
        
        private System.Nullable<long> mCRSavedRecIDField;
        
        private bool mCRSavedRecIDFieldSpecified;
        
        private System.Nullable<int> mCRSavedTableIDField;
        
        private bool mCRSavedTableIDFieldSpecified;
        
        private System.Nullable<AxdExtType_MarkupModuleCategory> moduleCategoryField;
        
        private bool moduleCategoryFieldSpecified;
        
        private System.Nullable<AxdExtType_MarkupModule> moduleTypeField;
        
        private bool moduleTypeFieldSpecified;
        
        private System.Nullable<AxdExtType_NoYesId> notionalCharges_INField;
        
        private bool notionalCharges_INFieldSpecified;
        
        private System.Nullable<decimal> notionalPct_INField;
        
        private bool notionalPct_INFieldSpecified;
        
        private System.Nullable<long> origRecIdField;
        
        private bool origRecIdFieldSpecified;
        
        private System.Nullable<int> origTableIdField;
        
        private bool origTableIdFieldSpecified;
        
        private System.Nullable<decimal> postedField;
        
        private bool postedFieldSpecified;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private System.Nullable<int> recVersionField;
        
        private bool recVersionFieldSpecified;
        
        private System.Nullable<decimal> taxAmountField;
        
        private bool taxAmountFieldSpecified;
        
        private System.Nullable<decimal> taxAmountExcise_RUField;
        
        private bool taxAmountExcise_RUFieldSpecified;
        
        private System.Nullable<decimal> taxAmountExciseMST_RUField;
        
        private bool taxAmountExciseMST_RUFieldSpecified;
        
        private System.Nullable<decimal> taxAmountMST_WField;
        
        private bool taxAmountMST_WFieldSpecified;
        
        private System.Nullable<decimal> taxAmountVAT_RUField;
        
        private bool taxAmountVAT_RUFieldSpecified;
        
        private System.Nullable<decimal> taxAmountVATMST_RUField;
        
        private bool taxAmountVATMST_RUFieldSpecified;
        
        private System.Nullable<AxdExtType_TaxAutoGenerated> taxAutogeneratedField;
        
        private bool taxAutogeneratedFieldSpecified;
        
        private string taxGroupField;
        
        private string taxItemGroupField;
        
        private System.Nullable<decimal> taxValueVAT_RUField;
        
        private bool taxValueVAT_RUFieldSpecified;
        
        private System.Nullable<AxdEnum_VATType_RU> taxVATType_RUField;
        
        private bool taxVATType_RUFieldSpecified;
        
        private string taxWriteCodeField;
        
        private System.Nullable<decimal> toAmountField;
        
        private bool toAmountFieldSpecified;
        
        private System.Nullable<System.DateTime> transDateField;
        
        private bool transDateFieldSpecified;
        
        private System.Nullable<long> transRecIdField;
        
        private bool transRecIdFieldSpecified;
        
        private System.Nullable<int> transTableIdField;
        
        private bool transTableIdFieldSpecified;
        
        private string txtField;
        
        private System.Nullable<decimal> valueField;
        
        private bool valueFieldSpecified;
        
        private System.Nullable<AxdEnum_PurchBookVATDocumentType_Invoice_RU> vATDocumentType_RUField;
        
        private bool vATDocumentType_RUFieldSpecified;
        
        private string voucherField;
        
        private string classField;

        private AxdEnum_AxdEntityAction actionField;
        
        private bool actionFieldSpecified;
        
        public AxdEntity_MarkupTransLine1() {
            this.classField = "entity";
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public System.Nullable<decimal> CalculatedAmount {
            get {
                return this.calculatedAmountField;
            }
            set {
                this.calculatedAmountField = value;
                this.RaisePropertyChanged("CalculatedAmount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculatedAmountSpecified {
            get {
                return this.calculatedAmountFieldSpecified;
            }
            set {
                this.calculatedAmountFieldSpecified = value;
                this.RaisePropertyChanged("CalculatedAmountSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<decimal> CalculatedAmountMST_W {
            get {
                return this.calculatedAmountMST_WField;
            }
            set {
                this.calculatedAmountMST_WField = value;
                this.RaisePropertyChanged("CalculatedAmountMST_W");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CalculatedAmountMST_WSpecified {
            get {
                return this.calculatedAmountMST_WFieldSpecified;
            }
            set {
                this.calculatedAmountMST_WFieldSpecified = value;
                this.RaisePropertyChanged("CalculatedAmountMST_WSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string ChargeIndicatorEinvoice {
            get {
                return this.chargeIndicatorEinvoiceField;
            }
            set {
                this.chargeIndicatorEinvoiceField = value;
                this.RaisePropertyChanged("ChargeIndicatorEinvoice");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string CurrencyCode {
            get {
                return this.currencyCodeField;
            }
            set {
                this.currencyCodeField = value;
                this.RaisePropertyChanged("CurrencyCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<AxdExtType_NoYesId> CustomsAssessableValue_IN {
            get {
                return this.customsAssessableValue_INField;
            }
            set {
                this.customsAssessableValue_INField = value;
                this.RaisePropertyChanged("CustomsAssessableValue_IN");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomsAssessableValue_INSpecified {
            get {
                return this.customsAssessableValue_INFieldSpecified;
            }
            set {
                this.customsAssessableValue_INFieldSpecified = value;
                this.RaisePropertyChanged("CustomsAssessableValue_INSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.Nullable<decimal> CustVendPosted_RU {
            get {
                return this.custVendPosted_RUField;
            }
            set {
                this.custVendPosted_RUField = value;
                this.RaisePropertyChanged("CustVendPosted_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustVendPosted_RUSpecified {
            get {
                return this.custVendPosted_RUFieldSpecified;
            }
            set {
                this.custVendPosted_RUFieldSpecified = value;
                this.RaisePropertyChanged("CustVendPosted_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public System.Nullable<AxdEnum_DocumentStatus> DocumentStatus {
            get {
                return this.documentStatusField;
            }
            set {
                this.documentStatusField = value;
                this.RaisePropertyChanged("DocumentStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocumentStatusSpecified {
            get {
                return this.documentStatusFieldSpecified;
            }
            set {
                this.documentStatusFieldSpecified = value;
                this.RaisePropertyChanged("DocumentStatusSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<decimal> ExchRate_RU {
            get {
                return this.exchRate_RUField;
            }
            set {
                this.exchRate_RUField = value;
                this.RaisePropertyChanged("ExchRate_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExchRate_RUSpecified {
            get {
                return this.exchRate_RUFieldSpecified;
            }
            set {
                this.exchRate_RUFieldSpecified = value;
                this.RaisePropertyChanged("ExchRate_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<decimal> ExchrateSecond_RU {
            get {
                return this.exchrateSecond_RUField;
            }
            set {
                this.exchrateSecond_RUField = value;
                this.RaisePropertyChanged("ExchrateSecond_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExchrateSecond_RUSpecified {
            get {
                return this.exchrateSecond_RUFieldSpecified;
            }
            set {
                this.exchrateSecond_RUFieldSpecified = value;
                this.RaisePropertyChanged("ExchrateSecond_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public System.Nullable<decimal> FacturedAmount_RU {
            get {
                return this.facturedAmount_RUField;
            }
            set {
                this.facturedAmount_RUField = value;
                this.RaisePropertyChanged("FacturedAmount_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FacturedAmount_RUSpecified {
            get {
                return this.facturedAmount_RUFieldSpecified;
            }
            set {
                this.facturedAmount_RUFieldSpecified = value;
                this.RaisePropertyChanged("FacturedAmount_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public System.Nullable<decimal> FromAmount {
            get {
                return this.fromAmountField;
            }
            set {
                this.fromAmountField = value;
                this.RaisePropertyChanged("FromAmount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FromAmountSpecified {
            get {
                return this.fromAmountFieldSpecified;
            }
            set {
                this.fromAmountFieldSpecified = value;
                this.RaisePropertyChanged("FromAmountSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string GoodsInRouteId_RU {
            get {
                return this.goodsInRouteId_RUField;
            }
            set {
                this.goodsInRouteId_RUField = value;
                this.RaisePropertyChanged("GoodsInRouteId_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public System.Nullable<AxdExtType_GoodsInRouteToDelivery_RU> GoodsInRouteToDelivery_RU {
            get {
                return this.goodsInRouteToDelivery_RUField;
            }
            set {
                this.goodsInRouteToDelivery_RUField = value;
                this.RaisePropertyChanged("GoodsInRouteToDelivery_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GoodsInRouteToDelivery_RUSpecified {
            get {
                return this.goodsInRouteToDelivery_RUFieldSpecified;
            }
            set {
                this.goodsInRouteToDelivery_RUFieldSpecified = value;
                this.RaisePropertyChanged("GoodsInRouteToDelivery_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public string InterCompanyCompanyId {
            get {
                return this.interCompanyCompanyIdField;
            }
            set {
                this.interCompanyCompanyIdField = value;
                this.RaisePropertyChanged("InterCompanyCompanyId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public string InterCompanyInvoiceId {
            get {
                return this.interCompanyInvoiceIdField;
            }
            set {
                this.interCompanyInvoiceIdField = value;
                this.RaisePropertyChanged("InterCompanyInvoiceId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public System.Nullable<AxdExtType_InterCompanyMarkupUseValue> InterCompanyMarkupUseValue {
            get {
                return this.interCompanyMarkupUseValueField;
            }
            set {
                this.interCompanyMarkupUseValueField = value;
                this.RaisePropertyChanged("InterCompanyMarkupUseValue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyMarkupUseValueSpecified {
            get {
                return this.interCompanyMarkupUseValueFieldSpecified;
            }
            set {
                this.interCompanyMarkupUseValueFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyMarkupUseValueSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public System.Nullable<decimal> InterCompanyMarkupValue {
            get {
                return this.interCompanyMarkupValueField;
            }
            set {
                this.interCompanyMarkupValueField = value;
                this.RaisePropertyChanged("InterCompanyMarkupValue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyMarkupValueSpecified {
            get {
                return this.interCompanyMarkupValueFieldSpecified;
            }
            set {
                this.interCompanyMarkupValueFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyMarkupValueSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public System.Nullable<long> InterCompanyRefRecId {
            get {
                return this.interCompanyRefRecIdField;
            }
            set {
                this.interCompanyRefRecIdField = value;
                this.RaisePropertyChanged("InterCompanyRefRecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyRefRecIdSpecified {
            get {
                return this.interCompanyRefRecIdFieldSpecified;
            }
            set {
                this.interCompanyRefRecIdFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyRefRecIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public System.Nullable<decimal> ItemPosted_RU {
            get {
                return this.itemPosted_RUField;
            }
            set {
                this.itemPosted_RUField = value;
                this.RaisePropertyChanged("ItemPosted_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemPosted_RUSpecified {
            get {
                return this.itemPosted_RUFieldSpecified;
            }
            set {
                this.itemPosted_RUFieldSpecified = value;
                this.RaisePropertyChanged("ItemPosted_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<AxdExtType_MarkupKeep> Keep {
            get {
                return this.keepField;
            }
            set {
                this.keepField = value;
                this.RaisePropertyChanged("Keep");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeepSpecified {
            get {
                return this.keepFieldSpecified;
            }
            set {
                this.keepFieldSpecified = value;
                this.RaisePropertyChanged("KeepSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<decimal> LineNum {
            get {
                return this.lineNumField;
            }
            set {
                this.lineNumField = value;
                this.RaisePropertyChanged("LineNum");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineNumSpecified {
            get {
                return this.lineNumFieldSpecified;
            }
            set {
                this.lineNumFieldSpecified = value;
                this.RaisePropertyChanged("LineNumSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<AxdEnum_MarkupAllocateAfter> MarkUpAllocateAfter_IN {
            get {
                return this.markUpAllocateAfter_INField;
            }
            set {
                this.markUpAllocateAfter_INField = value;
                this.RaisePropertyChanged("MarkUpAllocateAfter_IN");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkUpAllocateAfter_INSpecified {
            get {
                return this.markUpAllocateAfter_INFieldSpecified;
            }
            set {
                this.markUpAllocateAfter_INFieldSpecified = value;
                this.RaisePropertyChanged("MarkUpAllocateAfter_INSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<AxdExtType_MarkupCategoryType> MarkupCategory {
            get {
                return this.markupCategoryField;
            }
            set {
                this.markupCategoryField = value;
                this.RaisePropertyChanged("MarkupCategory");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkupCategorySpecified {
            get {
                return this.markupCategoryFieldSpecified;
            }
            set {
                this.markupCategoryFieldSpecified = value;
                this.RaisePropertyChanged("MarkupCategorySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public System.Nullable<AxdEnum_MarkupClassification_BR> MarkupClassification_BR {
            get {
                return this.markupClassification_BRField;
            }
            set {
                this.markupClassification_BRField = value;
                this.RaisePropertyChanged("MarkupClassification_BR");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkupClassification_BRSpecified {
            get {
                return this.markupClassification_BRFieldSpecified;
            }
            set {
                this.markupClassification_BRFieldSpecified = value;
                this.RaisePropertyChanged("MarkupClassification_BRSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string MarkupCode {
            get {
                return this.markupCodeField;
            }
            set {
                this.markupCodeField = value;
                this.RaisePropertyChanged("MarkupCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public System.Nullable<AxdEnum_NoYes> MCRBrokerContractFee {
            get {
                return this.mCRBrokerContractFeeField;
            }
            set {
                this.mCRBrokerContractFeeField = value;
                this.RaisePropertyChanged("MCRBrokerContractFee");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRBrokerContractFeeSpecified {
            get {
                return this.mCRBrokerContractFeeFieldSpecified;
            }
            set {
                this.mCRBrokerContractFeeFieldSpecified = value;
                this.RaisePropertyChanged("MCRBrokerContractFeeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public System.Nullable<AxdEnum_NoYes> MCRCouponMarkup {
            get {
                return this.mCRCouponMarkupField;
            }
            set {
                this.mCRCouponMarkupField = value;
                this.RaisePropertyChanged("MCRCouponMarkup");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRCouponMarkupSpecified {
            get {
                return this.mCRCouponMarkupFieldSpecified;
            }
            set {
                this.mCRCouponMarkupFieldSpecified = value;
                this.RaisePropertyChanged("MCRCouponMarkupSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public System.Nullable<AxdEnum_NoYes> MCRInstallmentEligible {
            get {
                return this.mCRInstallmentEligibleField;
            }
            set {
                this.mCRInstallmentEligibleField = value;
                this.RaisePropertyChanged("MCRInstallmentEligible");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRInstallmentEligibleSpecified {
            get {
                return this.mCRInstallmentEligibleFieldSpecified;
            }
            set {
                this.mCRInstallmentEligibleFieldSpecified = value;
                this.RaisePropertyChanged("MCRInstallmentEligibleSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=28)]
        public System.Nullable<AxdEnum_MCRMarkupTransCreatedBy> MCRMarkupTransCreatedBy {
            get {
                return this.mCRMarkupTransCreatedByField;
            }
            set {
                this.mCRMarkupTransCreatedByField = value;
                this.RaisePropertyChanged("MCRMarkupTransCreatedBy");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRMarkupTransCreatedBySpecified {
            get {
                return this.mCRMarkupTransCreatedByFieldSpecified;
            }
            set {
                this.mCRMarkupTransCreatedByFieldSpecified = value;
                this.RaisePropertyChanged("MCRMarkupTransCreatedBySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=29)]
        public System.Nullable<AxdEnum_NoYes> MCRMiscChargeOverride {
            get {
                return this.mCRMiscChargeOverrideField;
            }
            set {
                this.mCRMiscChargeOverrideField = value;
                this.RaisePropertyChanged("MCRMiscChargeOverride");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRMiscChargeOverrideSpecified {
            get {
                return this.mCRMiscChargeOverrideFieldSpecified;
            }
            set {
                this.mCRMiscChargeOverrideFieldSpecified = value;
                this.RaisePropertyChanged("MCRMiscChargeOverrideSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=30)]
        public System.Nullable<decimal> MCROriginalMiscChargeValue {
            get {
                return this.mCROriginalMiscChargeValueField;
            }
            set {
                this.mCROriginalMiscChargeValueField = value;
                this.RaisePropertyChanged("MCROriginalMiscChargeValue");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCROriginalMiscChargeValueSpecified {
            get {
                return this.mCROriginalMiscChargeValueFieldSpecified;
            }
            set {
                this.mCROriginalMiscChargeValueFieldSpecified = value;
                this.RaisePropertyChanged("MCROriginalMiscChargeValueSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=31)]
        public string MCRReasonCode {
            get {
                return this.mCRReasonCodeField;
            }
            set {
                this.mCRReasonCodeField = value;
                this.RaisePropertyChanged("MCRReasonCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=32)]
        public string MCRRetailInfocodeId {
            get {
                return this.mCRRetailInfocodeIdField;
            }
            set {
                this.mCRRetailInfocodeIdField = value;
                this.RaisePropertyChanged("MCRRetailInfocodeId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public System.Nullable<long> MCRSavedRecID {
            get {
                return this.mCRSavedRecIDField;
            }
            set {
                this.mCRSavedRecIDField = value;
                this.RaisePropertyChanged("MCRSavedRecID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRSavedRecIDSpecified {
            get {
                return this.mCRSavedRecIDFieldSpecified;
            }
            set {
                this.mCRSavedRecIDFieldSpecified = value;
                this.RaisePropertyChanged("MCRSavedRecIDSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public System.Nullable<int> MCRSavedTableID {
            get {
                return this.mCRSavedTableIDField;
            }
            set {
                this.mCRSavedTableIDField = value;
                this.RaisePropertyChanged("MCRSavedTableID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCRSavedTableIDSpecified {
            get {
                return this.mCRSavedTableIDFieldSpecified;
            }
            set {
                this.mCRSavedTableIDFieldSpecified = value;
                this.RaisePropertyChanged("MCRSavedTableIDSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public System.Nullable<AxdExtType_MarkupModuleCategory> ModuleCategory {
            get {
                return this.moduleCategoryField;
            }
            set {
                this.moduleCategoryField = value;
                this.RaisePropertyChanged("ModuleCategory");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModuleCategorySpecified {
            get {
                return this.moduleCategoryFieldSpecified;
            }
            set {
                this.moduleCategoryFieldSpecified = value;
                this.RaisePropertyChanged("ModuleCategorySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=36)]
        public System.Nullable<AxdExtType_MarkupModule> ModuleType {
            get {
                return this.moduleTypeField;
            }
            set {
                this.moduleTypeField = value;
                this.RaisePropertyChanged("ModuleType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ModuleTypeSpecified {
            get {
                return this.moduleTypeFieldSpecified;
            }
            set {
                this.moduleTypeFieldSpecified = value;
                this.RaisePropertyChanged("ModuleTypeSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=37)]
        public System.Nullable<AxdExtType_NoYesId> NotionalCharges_IN {
            get {
                return this.notionalCharges_INField;
            }
            set {
                this.notionalCharges_INField = value;
                this.RaisePropertyChanged("NotionalCharges_IN");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotionalCharges_INSpecified {
            get {
                return this.notionalCharges_INFieldSpecified;
            }
            set {
                this.notionalCharges_INFieldSpecified = value;
                this.RaisePropertyChanged("NotionalCharges_INSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=38)]
        public System.Nullable<decimal> NotionalPct_IN {
            get {
                return this.notionalPct_INField;
            }
            set {
                this.notionalPct_INField = value;
                this.RaisePropertyChanged("NotionalPct_IN");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotionalPct_INSpecified {
            get {
                return this.notionalPct_INFieldSpecified;
            }
            set {
                this.notionalPct_INFieldSpecified = value;
                this.RaisePropertyChanged("NotionalPct_INSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=39)]
        public System.Nullable<long> OrigRecId {
            get {
                return this.origRecIdField;
            }
            set {
                this.origRecIdField = value;
                this.RaisePropertyChanged("OrigRecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrigRecIdSpecified {
            get {
                return this.origRecIdFieldSpecified;
            }
            set {
                this.origRecIdFieldSpecified = value;
                this.RaisePropertyChanged("OrigRecIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=40)]
        public System.Nullable<int> OrigTableId {
            get {
                return this.origTableIdField;
            }
            set {
                this.origTableIdField = value;
                this.RaisePropertyChanged("OrigTableId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrigTableIdSpecified {
            get {
                return this.origTableIdFieldSpecified;
            }
            set {
                this.origTableIdFieldSpecified = value;
                this.RaisePropertyChanged("OrigTableIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=41)]
        public System.Nullable<decimal> Posted {
            get {
                return this.postedField;
            }
            set {
                this.postedField = value;
                this.RaisePropertyChanged("Posted");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PostedSpecified {
            get {
                return this.postedFieldSpecified;
            }
            set {
                this.postedFieldSpecified = value;
                this.RaisePropertyChanged("PostedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=42)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=43)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=44)]
        public System.Nullable<decimal> TaxAmount {
            get {
                return this.taxAmountField;
            }
            set {
                this.taxAmountField = value;
                this.RaisePropertyChanged("TaxAmount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountSpecified {
            get {
                return this.taxAmountFieldSpecified;
            }
            set {
                this.taxAmountFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=45)]
        public System.Nullable<decimal> TaxAmountExcise_RU {
            get {
                return this.taxAmountExcise_RUField;
            }
            set {
                this.taxAmountExcise_RUField = value;
                this.RaisePropertyChanged("TaxAmountExcise_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountExcise_RUSpecified {
            get {
                return this.taxAmountExcise_RUFieldSpecified;
            }
            set {
                this.taxAmountExcise_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountExcise_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=46)]
        public System.Nullable<decimal> TaxAmountExciseMST_RU {
            get {
                return this.taxAmountExciseMST_RUField;
            }
            set {
                this.taxAmountExciseMST_RUField = value;
                this.RaisePropertyChanged("TaxAmountExciseMST_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountExciseMST_RUSpecified {
            get {
                return this.taxAmountExciseMST_RUFieldSpecified;
            }
            set {
                this.taxAmountExciseMST_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountExciseMST_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=47)]
        public System.Nullable<decimal> TaxAmountMST_W {
            get {
                return this.taxAmountMST_WField;
            }
            set {
                this.taxAmountMST_WField = value;
                this.RaisePropertyChanged("TaxAmountMST_W");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountMST_WSpecified {
            get {
                return this.taxAmountMST_WFieldSpecified;
            }
            set {
                this.taxAmountMST_WFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountMST_WSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=48)]
        public System.Nullable<decimal> TaxAmountVAT_RU {
            get {
                return this.taxAmountVAT_RUField;
            }
            set {
                this.taxAmountVAT_RUField = value;
                this.RaisePropertyChanged("TaxAmountVAT_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountVAT_RUSpecified {
            get {
                return this.taxAmountVAT_RUFieldSpecified;
            }
            set {
                this.taxAmountVAT_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountVAT_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=49)]
        public System.Nullable<decimal> TaxAmountVATMST_RU {
            get {
                return this.taxAmountVATMST_RUField;
            }
            set {
                this.taxAmountVATMST_RUField = value;
                this.RaisePropertyChanged("TaxAmountVATMST_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmountVATMST_RUSpecified {
            get {
                return this.taxAmountVATMST_RUFieldSpecified;
            }
            set {
                this.taxAmountVATMST_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmountVATMST_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public System.Nullable<AxdExtType_TaxAutoGenerated> TaxAutogenerated {
            get {
                return this.taxAutogeneratedField;
            }
            set {
                this.taxAutogeneratedField = value;
                this.RaisePropertyChanged("TaxAutogenerated");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAutogeneratedSpecified {
            get {
                return this.taxAutogeneratedFieldSpecified;
            }
            set {
                this.taxAutogeneratedFieldSpecified = value;
                this.RaisePropertyChanged("TaxAutogeneratedSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=51)]
        public string TaxGroup {
            get {
                return this.taxGroupField;
            }
            set {
                this.taxGroupField = value;
                this.RaisePropertyChanged("TaxGroup");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=52)]
        public string TaxItemGroup {
            get {
                return this.taxItemGroupField;
            }
            set {
                this.taxItemGroupField = value;
                this.RaisePropertyChanged("TaxItemGroup");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=53)]
        public System.Nullable<decimal> TaxValueVAT_RU {
            get {
                return this.taxValueVAT_RUField;
            }
            set {
                this.taxValueVAT_RUField = value;
                this.RaisePropertyChanged("TaxValueVAT_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxValueVAT_RUSpecified {
            get {
                return this.taxValueVAT_RUFieldSpecified;
            }
            set {
                this.taxValueVAT_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxValueVAT_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=54)]
        public System.Nullable<AxdEnum_VATType_RU> TaxVATType_RU {
            get {
                return this.taxVATType_RUField;
            }
            set {
                this.taxVATType_RUField = value;
                this.RaisePropertyChanged("TaxVATType_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxVATType_RUSpecified {
            get {
                return this.taxVATType_RUFieldSpecified;
            }
            set {
                this.taxVATType_RUFieldSpecified = value;
                this.RaisePropertyChanged("TaxVATType_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=55)]
        public string TaxWriteCode {
            get {
                return this.taxWriteCodeField;
            }
            set {
                this.taxWriteCodeField = value;
                this.RaisePropertyChanged("TaxWriteCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=56)]
        public System.Nullable<decimal> ToAmount {
            get {
                return this.toAmountField;
            }
            set {
                this.toAmountField = value;
                this.RaisePropertyChanged("ToAmount");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ToAmountSpecified {
            get {
                return this.toAmountFieldSpecified;
            }
            set {
                this.toAmountFieldSpecified = value;
                this.RaisePropertyChanged("ToAmountSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=57)]
        public System.Nullable<System.DateTime> TransDate {
            get {
                return this.transDateField;
            }
            set {
                this.transDateField = value;
                this.RaisePropertyChanged("TransDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransDateSpecified {
            get {
                return this.transDateFieldSpecified;
            }
            set {
                this.transDateFieldSpecified = value;
                this.RaisePropertyChanged("TransDateSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=58)]
        public System.Nullable<long> TransRecId {
            get {
                return this.transRecIdField;
            }
            set {
                this.transRecIdField = value;
                this.RaisePropertyChanged("TransRecId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransRecIdSpecified {
            get {
                return this.transRecIdFieldSpecified;
            }
            set {
                this.transRecIdFieldSpecified = value;
                this.RaisePropertyChanged("TransRecIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=59)]
        public System.Nullable<int> TransTableId {
            get {
                return this.transTableIdField;
            }
            set {
                this.transTableIdField = value;
                this.RaisePropertyChanged("TransTableId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransTableIdSpecified {
            get {
                return this.transTableIdFieldSpecified;
            }
            set {
                this.transTableIdFieldSpecified = value;
                this.RaisePropertyChanged("TransTableIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=60)]
        public string Txt {
            get {
                return this.txtField;
            }
            set {
                this.txtField = value;
                this.RaisePropertyChanged("Txt");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=61)]
        public System.Nullable<decimal> Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueSpecified {
            get {
                return this.valueFieldSpecified;
            }
            set {
                this.valueFieldSpecified = value;
                this.RaisePropertyChanged("ValueSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=62)]
        public System.Nullable<AxdEnum_PurchBookVATDocumentType_Invoice_RU> VATDocumentType_RU {
            get {
                return this.vATDocumentType_RUField;
            }
            set {
                this.vATDocumentType_RUField = value;
                this.RaisePropertyChanged("VATDocumentType_RU");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATDocumentType_RUSpecified {
            get {
                return this.vATDocumentType_RUFieldSpecified;
            }
            set {
                this.vATDocumentType_RUFieldSpecified = value;
                this.RaisePropertyChanged("VATDocumentType_RUSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=63)]
        public string Voucher {
            get {
                return this.voucherField;
            }
            set {
                this.voucherField = value;
                this.RaisePropertyChanged("Voucher");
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
