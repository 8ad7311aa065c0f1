namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
    public class AxdEntity_SalesLine : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string activityNumberField;
        
        private string assetId_RUField;
        
        private string barCodeField;
        
        private string barCodeTypeField;
        
        private System.Nullable<AxdExtType_LineStopped> blockedField;
        
        private bool blockedFieldSpecified;
        
        private System.Nullable<AxdExtType_RFIDCaseTagging> caseTaggingField;
        
        private bool caseTaggingFieldSpecified;
        
        private System.Nullable<AxdExtType_LineComplete> completeField;
        
        private bool completeFieldSpecified;
        
        private System.Nullable<System.DateTime> confirmedDlvField;
        
        private bool confirmedDlvFieldSpecified;
        
        private System.Nullable<decimal> costPriceField;
        
        private bool costPriceFieldSpecified;
        
        private string countryRegionName_RUField;
        
        private string countyOrigDestField;
        
        private string currencyCodeField;
        
        private string custAccountField;
        
        private string custGroupField;
        
        private System.Nullable<int> customerLineNumField;
        
        private bool customerLineNumFieldSpecified;
        
        private string customerRefField;
        
        private System.Nullable<System.DateTime> customsDocDate_MXField;
        
        private bool customsDocDate_MXFieldSpecified;
        
        private string customsDocNumber_MXField;
        
        private string customsName_MXField;
        
        private AxdType_DimensionAttributeValueSet defaultDimensionField;
        
        private System.Nullable<decimal> deliveredIntotalField;
        
        private bool deliveredIntotalFieldSpecified;
        
        private System.Nullable<AxdEnum_SalesDeliveryDateControlType> deliveryDateControlTypeField;
        
        private bool deliveryDateControlTypeFieldSpecified;
        
        private string deliveryNameField;
        
        private AxdEntityKey_LogisticsPostalAddress deliveryPostalAddressField;
        
        private string deliveryTaxGroup_BRField;

        private string deliveryTaxItemGroup_BRField;

        private System.Nullable<AxdExtType_TradeLineDlvTypeId> deliveryTypeField;
        
        private bool deliveryTypeFieldSpecified;
        
        private string dlvModeField;
        
        private string dlvTermField;
        
        private string eInvoiceAccountCodeField;
        
        private System.Nullable<int> exp_linenumberField;
        
        private bool exp_linenumberFieldSpecified;
        
        private string exp_nestedlinenumberField;
        
        private string exp_recordidField;
        
        private System.Nullable<decimal> expectedRetQtyField;
        
        private bool expectedRetQtyFieldSpecified;
        
        private string externalItemIdField;
        
        private string interCompanyInventTransIdField;
        
        private System.Nullable<System.DateTime> intrastatFulfillmentDate_HUField;
        
        private bool intrastatFulfillmentDate_HUFieldSpecified;
        
        private System.Nullable<decimal> inventDeliverNowField;
        
        private bool inventDeliverNowFieldSpecified;
        
        private string inventDimIdField;
        
        private string inventRefIdField;
        
        private string inventRefTransIdField;
        
        private System.Nullable<AxdEnum_InventRefType> inventRefTypeField;
        
        private bool inventRefTypeFieldSpecified;
        
        private string inventTransIdField;

        private string inventTransIdReturnField;

        private string invoiceGTDId_RUField;

        private string itemBOMIdField;
        
        private string itemIdField;
        
        private string itemPBAIdField;
        
        private System.Nullable<AxdExtType_ReturnItemReplaced> itemReplacedField;
        
        private bool itemReplacedFieldSpecified;
        
        private string itemRouteIdField;
        
        private System.Nullable<AxdExtType_RFIDItemTagging> itemTaggingField;
        
        private bool itemTaggingFieldSpecified;
        
        private AxdType_LedgerAccount ledgerDimensionField;
        
        private System.Nullable<decimal> lineAmountField;
        
        private bool lineAmountFieldSpecified;
        
        private System.Nullable<AxdEnum_LineDeliveryType> lineDeliveryTypeField;
        
        private bool lineDeliveryTypeFieldSpecified;
        
        private System.Nullable<decimal> lineDiscField;
        
        private bool lineDiscFieldSpecified;
        
        private string lineHeaderField;
        
        private System.Nullable<decimal> lineNumField;
        
        private bool lineNumFieldSpecified;
        
        private System.Nullable<decimal> linePercentField;
        
        private bool linePercentFieldSpecified;
        
        private AxdEntityKey_AgreementLine matchingAgreementLineField;
        
        private System.Nullable<decimal> multiLnDiscField;
        
        private bool multiLnDiscFieldSpecified;
        
        private System.Nullable<decimal> multiLnPercentField;
        
        private bool multiLnPercentFieldSpecified;
        
        private string nameField;
        
        private string orderLineReference_NOField;
        
        private System.Nullable<decimal> overDeliveryPctField;
        
        private bool overDeliveryPctFieldSpecified;
        
        private string packingUnitField;
        
        private System.Nullable<decimal> packingUnitQtyField;
        
        private bool packingUnitQtyFieldSpecified;
        
        private System.Nullable<AxdExtType_RFIDPalletTagging> palletTaggingField;
        
        private bool palletTaggingFieldSpecified;
        
        private System.Nullable<AxdExtType_PdsBatchAttribAutoRes> pdsBatchAttribAutoResField;
        
        private bool pdsBatchAttribAutoResFieldSpecified;
        
        private System.Nullable<decimal> pdsCWExpectedRetQtyField;
        
        private bool pdsCWExpectedRetQtyFieldSpecified;
        
        private System.Nullable<decimal> pdsCWInventDeliverNowField;
        
        private bool pdsCWInventDeliverNowFieldSpecified;
        
        private System.Nullable<decimal> pdsCWQtyField;
        
        private bool pdsCWQtyFieldSpecified;
        
        private System.Nullable<decimal> pdsCWRemainInventFinancialField;
        
        private bool pdsCWRemainInventFinancialFieldSpecified;
        
        private System.Nullable<decimal> pdsCWRemainInventPhysicalField;
        
        private bool pdsCWRemainInventPhysicalFieldSpecified;
        
        private System.Nullable<AxdExtType_PdsExcludeFromRebate> pdsExcludeFromRebateField;
        
        private bool pdsExcludeFromRebateFieldSpecified;
        
        private string pdsItemRebateGroupIdField;
        
        private System.Nullable<AxdExtType_PdsSameLot> pdsSameLotField;
        
        private bool pdsSameLotFieldSpecified;
        
        private string portField;
        
        private string postingProfile_RUField;
        
        private System.Nullable<System.DateTime> priceAgreementDate_RUField;
        
        private bool priceAgreementDate_RUFieldSpecified;
        
        private System.Nullable<decimal> priceUnitField;
        
        private bool priceUnitFieldSpecified;
        
        private string projCategoryIdField;
        
        private string projIdField;
        
        private string projLinePropertyIdField;
        
        private string projTransIdField;
        
        private string propertyNumber_MXField;
        
        private string pSAContractLineNumField;
        
        private System.Nullable<decimal> pSAProjProposalInventQtyField;
        
        private bool pSAProjProposalInventQtyFieldSpecified;
        
        private System.Nullable<decimal> pSAProjProposalQtyField;
        
        private bool pSAProjProposalQtyFieldSpecified;
        
        private string purchorderFormNumField;
        
        private System.Nullable<decimal> qtyOrderedField;
        
        private bool qtyOrderedFieldSpecified;
        
        private System.Nullable<System.DateTime> receiptDateConfirmedField;
        
        private bool receiptDateConfirmedFieldSpecified;
        
        private System.Nullable<System.DateTime> receiptDateRequestedField;
        
        private bool receiptDateRequestedFieldSpecified;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private System.Nullable<int> recVersionField;
        
        private bool recVersionFieldSpecified;
        
        private System.Nullable<long> refReturnInvoiceTrans_WField;
        
        private bool refReturnInvoiceTrans_WFieldSpecified;
        
        private System.Nullable<decimal> remainInventFinancialField;
        
        private bool remainInventFinancialFieldSpecified;
        
        private System.Nullable<decimal> remainInventPhysicalField;
        
        private bool remainInventPhysicalFieldSpecified;
        
        private System.Nullable<decimal> remainSalesFinancialField;
        
        private bool remainSalesFinancialFieldSpecified;
        
        private System.Nullable<decimal> remainSalesPhysicalField;
        
        private bool remainSalesPhysicalFieldSpecified;
        
        private System.Nullable<AxdEnum_ItemReservation> reservationField;
        
        private bool reservationFieldSpecified;
        
        private System.Nullable<decimal> retailBlockQtyField;
        
        private bool retailBlockQtyFieldSpecified;
        
        private System.Nullable<long> retailCategoryField;
        
        private bool retailCategoryFieldSpecified;
        
        private string retailVariantIdField;
        
        private System.Nullable<AxdExtType_ReturnAllowReservation> returnAllowReservationField;
        
        private bool returnAllowReservationFieldSpecified;
        
        private System.Nullable<System.DateTime> returnArrivalDateField;
        
        private bool returnArrivalDateFieldSpecified;
        
        private System.Nullable<System.DateTime> returnClosedDateField;
        
        private bool returnClosedDateFieldSpecified;
        
        private System.Nullable<System.DateTime> returnDeadLineField;
        
        private bool returnDeadLineFieldSpecified;
        
        private string returnDispositionCodeIdField;
        
        private System.Nullable<AxdEnum_ReturnStatusLine> returnStatusField;
        
        private bool returnStatusFieldSpecified;
        
        private AxdEntityKey_EcoResCategory salesCategoryField;
        
        private System.Nullable<decimal> salesDeliverNowField;
        
        private bool salesDeliverNowFieldSpecified;
        
        private string salesGroupField;
        
        private string salesIdField;
        
        private System.Nullable<decimal> salesMarkupField;
        
        private bool salesMarkupFieldSpecified;
        
        private System.Nullable<decimal> salesPriceField;
        
        private bool salesPriceFieldSpecified;
        
        private decimal salesQtyField;
        
        private System.Nullable<AxdEnum_SalesStatus> salesStatusField;
        
        private bool salesStatusFieldSpecified;
        
        private System.Nullable<AxdEnum_SalesType> salesTypeField;
        
        private bool salesTypeFieldSpecified;
        
        private string salesUnitField;
        
        private System.Nullable<AxdEnum_NoYes> scrapField;
        
        private bool scrapFieldSpecified;
        
        private string serviceOrderIdField;
        
        private string shipCarrierAccountField;
        
        private string shipCarrierAccountCodeField;
        
        private System.Nullable<AxdEnum_ShipCarrierDlvType> shipCarrierDlvTypeField;
        
        private bool shipCarrierDlvTypeFieldSpecified;
        
        private string shipCarrierIdField;
        
        private string shipCarrierNameField;
        
        private AxdEntityKey_LogisticsPostalAddress shipCarrierPostalAddressField;
        
        private System.Nullable<System.DateTime> shippingDateConfirmedField;
        
        private bool shippingDateConfirmedFieldSpecified;
        
        private System.Nullable<System.DateTime> shippingDateRequestedField;
        
        private bool shippingDateRequestedFieldSpecified;
        
        private System.Nullable<decimal> statisticValue_LTField;
        
        private bool statisticValue_LTFieldSpecified;
        
        private string statProcIdField;
        
        private System.Nullable<AxdExtType_IntrastatTriangularDeal> statTriangularDealField;
        
        private bool statTriangularDealFieldSpecified;
        
        private System.Nullable<int> systemEntryChangePolicyField;
        
        private bool systemEntryChangePolicyFieldSpecified;
        
        private System.Nullable<AxdEnum_PriceDiscSystemSource> systemEntrySourceField;

        private bool systemEntrySourceFieldSpecified;

        private System.Nullable<AxdExtType_TaxAutoGenerated> taxAutogeneratedField;

        private bool taxAutogeneratedFieldSpecified;

        private string taxGroupField;

        private string taxItemGroupField;
        
        private string taxWithholdGroupField;
        
        private string taxWithholdItemGroupHeading_THField;
        
        private string transactionCodeField;
        
        private string transportField;
        
        private System.Nullable<decimal> underDeliveryPctField;
        
        private bool underDeliveryPctFieldSpecified;

        private AxdEntity_LineDlvAddr[] lineDlvAddrField;
        
        private AxdEntity_LineCarrierAddr[] lineCarrierAddrField;
        
        private AxdEntity_InventDim4[] inventDimField;
        
        private AxdEntity_DocuRefLine2[] docuRefLineField;
        
        private AxdEntity_MarkupTransLine[] markupTransLineField;
        
        private AxdEntity_TaxServiceTariffLine[] taxServiceTariffLineField;
        
        private AxdEntity_SalesLine_IN[] salesLine_INField;
        
        private AxdEntity_SalesLine_BR[] salesLine_BRField;
        
        private string classField;
        
        private AxdEnum_AxdEntityAction actionField;
        
        private bool actionFieldSpecified;
        
        public AxdEntity_SalesLine() {
            this.classField = "entity";
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string ActivityNumber {
            get {
                return this.activityNumberField;
            }
            set {
                this.activityNumberField = value;
                this.RaisePropertyChanged("ActivityNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string AssetId_RU {
            get {
                return this.assetId_RUField;
            }
            set {
                this.assetId_RUField = value;
                this.RaisePropertyChanged("AssetId_RU");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string BarCode {
            get {
                return this.barCodeField;
            }
            set {
                this.barCodeField = value;
                this.RaisePropertyChanged("BarCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string BarCodeType {
            get {
                return this.barCodeTypeField;
            }
            set {
                this.barCodeTypeField = value;
                this.RaisePropertyChanged("BarCodeType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<AxdExtType_LineStopped> Blocked {
            get {
                return this.blockedField;
            }
            set {
                this.blockedField = value;
                this.RaisePropertyChanged("Blocked");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BlockedSpecified {
            get {
                return this.blockedFieldSpecified;
            }
            set {
                this.blockedFieldSpecified = value;
                this.RaisePropertyChanged("BlockedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.Nullable<AxdExtType_RFIDCaseTagging> CaseTagging {
            get {
                return this.caseTaggingField;
            }
            set {
                this.caseTaggingField = value;
                this.RaisePropertyChanged("CaseTagging");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CaseTaggingSpecified {
            get {
                return this.caseTaggingFieldSpecified;
            }
            set {
                this.caseTaggingFieldSpecified = value;
                this.RaisePropertyChanged("CaseTaggingSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public System.Nullable<AxdExtType_LineComplete> Complete {
            get {
                return this.completeField;
            }
            set {
                this.completeField = value;
                this.RaisePropertyChanged("Complete");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteSpecified {
            get {
                return this.completeFieldSpecified;
            }
            set {
                this.completeFieldSpecified = value;
                this.RaisePropertyChanged("CompleteSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=7)]
        public System.Nullable<System.DateTime> ConfirmedDlv {
            get {
                return this.confirmedDlvField;
            }
            set {
                this.confirmedDlvField = value;
                this.RaisePropertyChanged("ConfirmedDlv");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConfirmedDlvSpecified {
            get {
                return this.confirmedDlvFieldSpecified;
            }
            set {
                this.confirmedDlvFieldSpecified = value;
                this.RaisePropertyChanged("ConfirmedDlvSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<decimal> CostPrice {
            get {
                return this.costPriceField;
            }
            set {
                this.costPriceField = value;
                this.RaisePropertyChanged("CostPrice");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CostPriceSpecified {
            get {
                return this.costPriceFieldSpecified;
            }
            set {
                this.costPriceFieldSpecified = value;
                this.RaisePropertyChanged("CostPriceSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public string CountryRegionName_RU {
            get {
                return this.countryRegionName_RUField;
            }
            set {
                this.countryRegionName_RUField = value;
                this.RaisePropertyChanged("CountryRegionName_RU");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public string CountyOrigDest {
            get {
                return this.countyOrigDestField;
            }
            set {
                this.countyOrigDestField = value;
                this.RaisePropertyChanged("CountyOrigDest");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string CurrencyCode {
            get {
                return this.currencyCodeField;
            }
            set {
                this.currencyCodeField = value;
                this.RaisePropertyChanged("CurrencyCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public string CustAccount {
            get {
                return this.custAccountField;
            }
            set {
                this.custAccountField = value;
                this.RaisePropertyChanged("CustAccount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public string CustGroup {
            get {
                return this.custGroupField;
            }
            set {
                this.custGroupField = value;
                this.RaisePropertyChanged("CustGroup");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<int> CustomerLineNum {
            get {
                return this.customerLineNumField;
            }
            set {
                this.customerLineNumField = value;
                this.RaisePropertyChanged("CustomerLineNum");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomerLineNumSpecified {
            get {
                return this.customerLineNumFieldSpecified;
            }
            set {
                this.customerLineNumFieldSpecified = value;
                this.RaisePropertyChanged("CustomerLineNumSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public string CustomerRef {
            get {
                return this.customerRefField;
            }
            set {
                this.customerRefField = value;
                this.RaisePropertyChanged("CustomerRef");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=16)]
        public System.Nullable<System.DateTime> CustomsDocDate_MX {
            get {
                return this.customsDocDate_MXField;
            }
            set {
                this.customsDocDate_MXField = value;
                this.RaisePropertyChanged("CustomsDocDate_MX");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomsDocDate_MXSpecified {
            get {
                return this.customsDocDate_MXFieldSpecified;
            }
            set {
                this.customsDocDate_MXFieldSpecified = value;
                this.RaisePropertyChanged("CustomsDocDate_MXSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public string CustomsDocNumber_MX {
            get {
                return this.customsDocNumber_MXField;
            }
            set {
                this.customsDocNumber_MXField = value;
                this.RaisePropertyChanged("CustomsDocNumber_MX");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public string CustomsName_MX {
            get {
                return this.customsName_MXField;
            }
            set {
                this.customsName_MXField = value;
                this.RaisePropertyChanged("CustomsName_MX");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public AxdType_DimensionAttributeValueSet DefaultDimension {
            get {
                return this.defaultDimensionField;
            }
            set {
                this.defaultDimensionField = value;
                this.RaisePropertyChanged("DefaultDimension");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<decimal> DeliveredIntotal {
            get {
                return this.deliveredIntotalField;
            }
            set {
                this.deliveredIntotalField = value;
                this.RaisePropertyChanged("DeliveredIntotal");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeliveredIntotalSpecified {
            get {
                return this.deliveredIntotalFieldSpecified;
            }
            set {
                this.deliveredIntotalFieldSpecified = value;
                this.RaisePropertyChanged("DeliveredIntotalSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<AxdEnum_SalesDeliveryDateControlType> DeliveryDateControlType {
            get {
                return this.deliveryDateControlTypeField;
            }
            set {
                this.deliveryDateControlTypeField = value;
                this.RaisePropertyChanged("DeliveryDateControlType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeliveryDateControlTypeSpecified {
            get {
                return this.deliveryDateControlTypeFieldSpecified;
            }
            set {
                this.deliveryDateControlTypeFieldSpecified = value;
                this.RaisePropertyChanged("DeliveryDateControlTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public string DeliveryName {
            get {
                return this.deliveryNameField;
            }
            set {
                this.deliveryNameField = value;
                this.RaisePropertyChanged("DeliveryName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public AxdEntityKey_LogisticsPostalAddress DeliveryPostalAddress {
            get {
                return this.deliveryPostalAddressField;
            }
            set {
                this.deliveryPostalAddressField = value;
                this.RaisePropertyChanged("DeliveryPostalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public string DeliveryTaxGroup_BR {
            get {
                return this.deliveryTaxGroup_BRField;
            }
            set {
                this.deliveryTaxGroup_BRField = value;
                this.RaisePropertyChanged("DeliveryTaxGroup_BR");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public string DeliveryTaxItemGroup_BR {
            get {
                return this.deliveryTaxItemGroup_BRField;
            }
            set {
                this.deliveryTaxItemGroup_BRField = value;
                this.RaisePropertyChanged("DeliveryTaxItemGroup_BR");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public System.Nullable<AxdExtType_TradeLineDlvTypeId> DeliveryType {
            get {
                return this.deliveryTypeField;
            }
            set {
                this.deliveryTypeField = value;
                this.RaisePropertyChanged("DeliveryType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeliveryTypeSpecified {
            get {
                return this.deliveryTypeFieldSpecified;
            }
            set {
                this.deliveryTypeFieldSpecified = value;
                this.RaisePropertyChanged("DeliveryTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public string DlvMode {
            get {
                return this.dlvModeField;
            }
            set {
                this.dlvModeField = value;
                this.RaisePropertyChanged("DlvMode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=28)]
        public string DlvTerm {
            get {
                return this.dlvTermField;
            }
            set {
                this.dlvTermField = value;
                this.RaisePropertyChanged("DlvTerm");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=29)]
        public string EInvoiceAccountCode {
            get {
                return this.eInvoiceAccountCodeField;
            }
            set {
                this.eInvoiceAccountCodeField = value;
                this.RaisePropertyChanged("EInvoiceAccountCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=30)]
        public System.Nullable<int> Exp_linenumber {
            get {
                return this.exp_linenumberField;
            }
            set {
                this.exp_linenumberField = value;
                this.RaisePropertyChanged("Exp_linenumber");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Exp_linenumberSpecified {
            get {
                return this.exp_linenumberFieldSpecified;
            }
            set {
                this.exp_linenumberFieldSpecified = value;
                this.RaisePropertyChanged("Exp_linenumberSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=31)]
        public string Exp_nestedlinenumber {
            get {
                return this.exp_nestedlinenumberField;
            }
            set {
                this.exp_nestedlinenumberField = value;
                this.RaisePropertyChanged("Exp_nestedlinenumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=32)]
        public string Exp_recordid {
            get {
                return this.exp_recordidField;
            }
            set {
                this.exp_recordidField = value;
                this.RaisePropertyChanged("Exp_recordid");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public System.Nullable<decimal> ExpectedRetQty {
            get {
                return this.expectedRetQtyField;
            }
            set {
                this.expectedRetQtyField = value;
                this.RaisePropertyChanged("ExpectedRetQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpectedRetQtySpecified {
            get {
                return this.expectedRetQtyFieldSpecified;
            }
            set {
                this.expectedRetQtyFieldSpecified = value;
                this.RaisePropertyChanged("ExpectedRetQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public string ExternalItemId {
            get {
                return this.externalItemIdField;
            }
            set {
                this.externalItemIdField = value;
                this.RaisePropertyChanged("ExternalItemId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public string InterCompanyInventTransId {
            get {
                return this.interCompanyInventTransIdField;
            }
            set {
                this.interCompanyInventTransIdField = value;
                this.RaisePropertyChanged("InterCompanyInventTransId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=36)]
        public System.Nullable<System.DateTime> IntrastatFulfillmentDate_HU {
            get {
                return this.intrastatFulfillmentDate_HUField;
            }
            set {
                this.intrastatFulfillmentDate_HUField = value;
                this.RaisePropertyChanged("IntrastatFulfillmentDate_HU");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IntrastatFulfillmentDate_HUSpecified {
            get {
                return this.intrastatFulfillmentDate_HUFieldSpecified;
            }
            set {
                this.intrastatFulfillmentDate_HUFieldSpecified = value;
                this.RaisePropertyChanged("IntrastatFulfillmentDate_HUSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=37)]
        public System.Nullable<decimal> InventDeliverNow {
            get {
                return this.inventDeliverNowField;
            }
            set {
                this.inventDeliverNowField = value;
                this.RaisePropertyChanged("InventDeliverNow");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InventDeliverNowSpecified {
            get {
                return this.inventDeliverNowFieldSpecified;
            }
            set {
                this.inventDeliverNowFieldSpecified = value;
                this.RaisePropertyChanged("InventDeliverNowSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=38)]
        public string InventDimId {
            get {
                return this.inventDimIdField;
            }
            set {
                this.inventDimIdField = value;
                this.RaisePropertyChanged("InventDimId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=39)]
        public string InventRefId {
            get {
                return this.inventRefIdField;
            }
            set {
                this.inventRefIdField = value;
                this.RaisePropertyChanged("InventRefId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=40)]
        public string InventRefTransId {
            get {
                return this.inventRefTransIdField;
            }
            set {
                this.inventRefTransIdField = value;
                this.RaisePropertyChanged("InventRefTransId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=41)]
        public System.Nullable<AxdEnum_InventRefType> InventRefType {
            get {
                return this.inventRefTypeField;
            }
            set {
                this.inventRefTypeField = value;
                this.RaisePropertyChanged("InventRefType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InventRefTypeSpecified {
            get {
                return this.inventRefTypeFieldSpecified;
            }
            set {
                this.inventRefTypeFieldSpecified = value;
                this.RaisePropertyChanged("InventRefTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=42)]
        public string InventTransId {
            get {
                return this.inventTransIdField;
            }
            set {
                this.inventTransIdField = value;
                this.RaisePropertyChanged("InventTransId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=43)]
        public string InventTransIdReturn {
            get {
                return this.inventTransIdReturnField;
            }
            set {
                this.inventTransIdReturnField = value;
                this.RaisePropertyChanged("InventTransIdReturn");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=44)]
        public string InvoiceGTDId_RU {
            get {
                return this.invoiceGTDId_RUField;
            }
            set {
                this.invoiceGTDId_RUField = value;
                this.RaisePropertyChanged("InvoiceGTDId_RU");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=45)]
        public string ItemBOMId {
            get {
                return this.itemBOMIdField;
            }
            set {
                this.itemBOMIdField = value;
                this.RaisePropertyChanged("ItemBOMId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=46)]
        public string ItemId {
            get {
                return this.itemIdField;
            }
            set {
                this.itemIdField = value;
                this.RaisePropertyChanged("ItemId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=47)]
        public string ItemPBAId {
            get {
                return this.itemPBAIdField;
            }
            set {
                this.itemPBAIdField = value;
                this.RaisePropertyChanged("ItemPBAId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=48)]
        public System.Nullable<AxdExtType_ReturnItemReplaced> itemReplaced {
            get {
                return this.itemReplacedField;
            }
            set {
                this.itemReplacedField = value;
                this.RaisePropertyChanged("itemReplaced");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool itemReplacedSpecified {
            get {
                return this.itemReplacedFieldSpecified;
            }
            set {
                this.itemReplacedFieldSpecified = value;
                this.RaisePropertyChanged("itemReplacedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=49)]
        public string ItemRouteId {
            get {
                return this.itemRouteIdField;
            }
            set {
                this.itemRouteIdField = value;
                this.RaisePropertyChanged("ItemRouteId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public System.Nullable<AxdExtType_RFIDItemTagging> ItemTagging {
            get {
                return this.itemTaggingField;
            }
            set {
                this.itemTaggingField = value;
                this.RaisePropertyChanged("ItemTagging");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemTaggingSpecified {
            get {
                return this.itemTaggingFieldSpecified;
            }
            set {
                this.itemTaggingFieldSpecified = value;
                this.RaisePropertyChanged("ItemTaggingSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=51)]
        public AxdType_LedgerAccount LedgerDimension {
            get {
                return this.ledgerDimensionField;
            }
            set {
                this.ledgerDimensionField = value;
                this.RaisePropertyChanged("LedgerDimension");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=52)]
        public System.Nullable<decimal> LineAmount {
            get {
                return this.lineAmountField;
            }
            set {
                this.lineAmountField = value;
                this.RaisePropertyChanged("LineAmount");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineAmountSpecified {
            get {
                return this.lineAmountFieldSpecified;
            }
            set {
                this.lineAmountFieldSpecified = value;
                this.RaisePropertyChanged("LineAmountSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=53)]
        public System.Nullable<AxdEnum_LineDeliveryType> LineDeliveryType {
            get {
                return this.lineDeliveryTypeField;
            }
            set {
                this.lineDeliveryTypeField = value;
                this.RaisePropertyChanged("LineDeliveryType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineDeliveryTypeSpecified {
            get {
                return this.lineDeliveryTypeFieldSpecified;
            }
            set {
                this.lineDeliveryTypeFieldSpecified = value;
                this.RaisePropertyChanged("LineDeliveryTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=54)]
        public System.Nullable<decimal> LineDisc {
            get {
                return this.lineDiscField;
            }
            set {
                this.lineDiscField = value;
                this.RaisePropertyChanged("LineDisc");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineDiscSpecified {
            get {
                return this.lineDiscFieldSpecified;
            }
            set {
                this.lineDiscFieldSpecified = value;
                this.RaisePropertyChanged("LineDiscSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=55)]
        public string LineHeader {
            get {
                return this.lineHeaderField;
            }
            set {
                this.lineHeaderField = value;
                this.RaisePropertyChanged("LineHeader");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=56)]
        public System.Nullable<decimal> LineNum {
            get {
                return this.lineNumField;
            }
            set {
                this.lineNumField = value;
                this.RaisePropertyChanged("LineNum");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=57)]
        public System.Nullable<decimal> LinePercent {
            get {
                return this.linePercentField;
            }
            set {
                this.linePercentField = value;
                this.RaisePropertyChanged("LinePercent");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LinePercentSpecified {
            get {
                return this.linePercentFieldSpecified;
            }
            set {
                this.linePercentFieldSpecified = value;
                this.RaisePropertyChanged("LinePercentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=58)]
        public AxdEntityKey_AgreementLine MatchingAgreementLine {
            get {
                return this.matchingAgreementLineField;
            }
            set {
                this.matchingAgreementLineField = value;
                this.RaisePropertyChanged("MatchingAgreementLine");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=59)]
        public System.Nullable<decimal> MultiLnDisc {
            get {
                return this.multiLnDiscField;
            }
            set {
                this.multiLnDiscField = value;
                this.RaisePropertyChanged("MultiLnDisc");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiLnDiscSpecified {
            get {
                return this.multiLnDiscFieldSpecified;
            }
            set {
                this.multiLnDiscFieldSpecified = value;
                this.RaisePropertyChanged("MultiLnDiscSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=60)]
        public System.Nullable<decimal> MultiLnPercent {
            get {
                return this.multiLnPercentField;
            }
            set {
                this.multiLnPercentField = value;
                this.RaisePropertyChanged("MultiLnPercent");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MultiLnPercentSpecified {
            get {
                return this.multiLnPercentFieldSpecified;
            }
            set {
                this.multiLnPercentFieldSpecified = value;
                this.RaisePropertyChanged("MultiLnPercentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=61)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
                this.RaisePropertyChanged("Name");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=62)]
        public string OrderLineReference_NO {
            get {
                return this.orderLineReference_NOField;
            }
            set {
                this.orderLineReference_NOField = value;
                this.RaisePropertyChanged("OrderLineReference_NO");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=63)]
        public System.Nullable<decimal> OverDeliveryPct {
            get {
                return this.overDeliveryPctField;
            }
            set {
                this.overDeliveryPctField = value;
                this.RaisePropertyChanged("OverDeliveryPct");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OverDeliveryPctSpecified {
            get {
                return this.overDeliveryPctFieldSpecified;
            }
            set {
                this.overDeliveryPctFieldSpecified = value;
                this.RaisePropertyChanged("OverDeliveryPctSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=64)]
        public string PackingUnit {
            get {
                return this.packingUnitField;
            }
            set {
                this.packingUnitField = value;
                this.RaisePropertyChanged("PackingUnit");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=65)]
        public System.Nullable<decimal> PackingUnitQty {
            get {
                return this.packingUnitQtyField;
            }
            set {
                this.packingUnitQtyField = value;
                this.RaisePropertyChanged("PackingUnitQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PackingUnitQtySpecified {
            get {
                return this.packingUnitQtyFieldSpecified;
            }
            set {
                this.packingUnitQtyFieldSpecified = value;
                this.RaisePropertyChanged("PackingUnitQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=66)]
        public System.Nullable<AxdExtType_RFIDPalletTagging> PalletTagging {
            get {
                return this.palletTaggingField;
            }
            set {
                this.palletTaggingField = value;
                this.RaisePropertyChanged("PalletTagging");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PalletTaggingSpecified {
            get {
                return this.palletTaggingFieldSpecified;
            }
            set {
                this.palletTaggingFieldSpecified = value;
                this.RaisePropertyChanged("PalletTaggingSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=67)]
        public System.Nullable<AxdExtType_PdsBatchAttribAutoRes> PdsBatchAttribAutoRes {
            get {
                return this.pdsBatchAttribAutoResField;
            }
            set {
                this.pdsBatchAttribAutoResField = value;
                this.RaisePropertyChanged("PdsBatchAttribAutoRes");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsBatchAttribAutoResSpecified {
            get {
                return this.pdsBatchAttribAutoResFieldSpecified;
            }
            set {
                this.pdsBatchAttribAutoResFieldSpecified = value;
                this.RaisePropertyChanged("PdsBatchAttribAutoResSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=68)]
        public System.Nullable<decimal> PdsCWExpectedRetQty {
            get {
                return this.pdsCWExpectedRetQtyField;
            }
            set {
                this.pdsCWExpectedRetQtyField = value;
                this.RaisePropertyChanged("PdsCWExpectedRetQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsCWExpectedRetQtySpecified {
            get {
                return this.pdsCWExpectedRetQtyFieldSpecified;
            }
            set {
                this.pdsCWExpectedRetQtyFieldSpecified = value;
                this.RaisePropertyChanged("PdsCWExpectedRetQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=69)]
        public System.Nullable<decimal> PdsCWInventDeliverNow {
            get {
                return this.pdsCWInventDeliverNowField;
            }
            set {
                this.pdsCWInventDeliverNowField = value;
                this.RaisePropertyChanged("PdsCWInventDeliverNow");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsCWInventDeliverNowSpecified {
            get {
                return this.pdsCWInventDeliverNowFieldSpecified;
            }
            set {
                this.pdsCWInventDeliverNowFieldSpecified = value;
                this.RaisePropertyChanged("PdsCWInventDeliverNowSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=70)]
        public System.Nullable<decimal> PdsCWQty {
            get {
                return this.pdsCWQtyField;
            }
            set {
                this.pdsCWQtyField = value;
                this.RaisePropertyChanged("PdsCWQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsCWQtySpecified {
            get {
                return this.pdsCWQtyFieldSpecified;
            }
            set {
                this.pdsCWQtyFieldSpecified = value;
                this.RaisePropertyChanged("PdsCWQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=71)]
        public System.Nullable<decimal> PdsCWRemainInventFinancial {
            get {
                return this.pdsCWRemainInventFinancialField;
            }
            set {
                this.pdsCWRemainInventFinancialField = value;
                this.RaisePropertyChanged("PdsCWRemainInventFinancial");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsCWRemainInventFinancialSpecified {
            get {
                return this.pdsCWRemainInventFinancialFieldSpecified;
            }
            set {
                this.pdsCWRemainInventFinancialFieldSpecified = value;
                this.RaisePropertyChanged("PdsCWRemainInventFinancialSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=72)]
        public System.Nullable<decimal> PdsCWRemainInventPhysical {
            get {
                return this.pdsCWRemainInventPhysicalField;
            }
            set {
                this.pdsCWRemainInventPhysicalField = value;
                this.RaisePropertyChanged("PdsCWRemainInventPhysical");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsCWRemainInventPhysicalSpecified {
            get {
                return this.pdsCWRemainInventPhysicalFieldSpecified;
            }
            set {
                this.pdsCWRemainInventPhysicalFieldSpecified = value;
                this.RaisePropertyChanged("PdsCWRemainInventPhysicalSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=73)]
        public System.Nullable<AxdExtType_PdsExcludeFromRebate> PdsExcludeFromRebate {
            get {
                return this.pdsExcludeFromRebateField;
            }
            set {
                this.pdsExcludeFromRebateField = value;
                this.RaisePropertyChanged("PdsExcludeFromRebate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsExcludeFromRebateSpecified {
            get {
                return this.pdsExcludeFromRebateFieldSpecified;
            }
            set {
                this.pdsExcludeFromRebateFieldSpecified = value;
                this.RaisePropertyChanged("PdsExcludeFromRebateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=74)]
        public string PdsItemRebateGroupId {
            get {
                return this.pdsItemRebateGroupIdField;
            }
            set {
                this.pdsItemRebateGroupIdField = value;
                this.RaisePropertyChanged("PdsItemRebateGroupId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=75)]
        public System.Nullable<AxdExtType_PdsSameLot> PdsSameLot {
            get {
                return this.pdsSameLotField;
            }
            set {
                this.pdsSameLotField = value;
                this.RaisePropertyChanged("PdsSameLot");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdsSameLotSpecified {
            get {
                return this.pdsSameLotFieldSpecified;
            }
            set {
                this.pdsSameLotFieldSpecified = value;
                this.RaisePropertyChanged("PdsSameLotSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=76)]
        public string Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
                this.RaisePropertyChanged("Port");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=77)]
        public string PostingProfile_RU {
            get {
                return this.postingProfile_RUField;
            }
            set {
                this.postingProfile_RUField = value;
                this.RaisePropertyChanged("PostingProfile_RU");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=78)]
        public System.Nullable<System.DateTime> PriceAgreementDate_RU {
            get {
                return this.priceAgreementDate_RUField;
            }
            set {
                this.priceAgreementDate_RUField = value;
                this.RaisePropertyChanged("PriceAgreementDate_RU");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceAgreementDate_RUSpecified {
            get {
                return this.priceAgreementDate_RUFieldSpecified;
            }
            set {
                this.priceAgreementDate_RUFieldSpecified = value;
                this.RaisePropertyChanged("PriceAgreementDate_RUSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=79)]
        public System.Nullable<decimal> PriceUnit {
            get {
                return this.priceUnitField;
            }
            set {
                this.priceUnitField = value;
                this.RaisePropertyChanged("PriceUnit");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceUnitSpecified {
            get {
                return this.priceUnitFieldSpecified;
            }
            set {
                this.priceUnitFieldSpecified = value;
                this.RaisePropertyChanged("PriceUnitSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=80)]
        public string ProjCategoryId {
            get {
                return this.projCategoryIdField;
            }
            set {
                this.projCategoryIdField = value;
                this.RaisePropertyChanged("ProjCategoryId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=81)]
        public string ProjId {
            get {
                return this.projIdField;
            }
            set {
                this.projIdField = value;
                this.RaisePropertyChanged("ProjId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=82)]
        public string ProjLinePropertyId {
            get {
                return this.projLinePropertyIdField;
            }
            set {
                this.projLinePropertyIdField = value;
                this.RaisePropertyChanged("ProjLinePropertyId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=83)]
        public string ProjTransId {
            get {
                return this.projTransIdField;
            }
            set {
                this.projTransIdField = value;
                this.RaisePropertyChanged("ProjTransId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=84)]
        public string PropertyNumber_MX {
            get {
                return this.propertyNumber_MXField;
            }
            set {
                this.propertyNumber_MXField = value;
                this.RaisePropertyChanged("PropertyNumber_MX");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=85)]
        public string PSAContractLineNum {
            get {
                return this.pSAContractLineNumField;
            }
            set {
                this.pSAContractLineNumField = value;
                this.RaisePropertyChanged("PSAContractLineNum");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=86)]
        public System.Nullable<decimal> PSAProjProposalInventQty {
            get {
                return this.pSAProjProposalInventQtyField;
            }
            set {
                this.pSAProjProposalInventQtyField = value;
                this.RaisePropertyChanged("PSAProjProposalInventQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PSAProjProposalInventQtySpecified {
            get {
                return this.pSAProjProposalInventQtyFieldSpecified;
            }
            set {
                this.pSAProjProposalInventQtyFieldSpecified = value;
                this.RaisePropertyChanged("PSAProjProposalInventQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=87)]
        public System.Nullable<decimal> PSAProjProposalQty {
            get {
                return this.pSAProjProposalQtyField;
            }
            set {
                this.pSAProjProposalQtyField = value;
                this.RaisePropertyChanged("PSAProjProposalQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PSAProjProposalQtySpecified {
            get {
                return this.pSAProjProposalQtyFieldSpecified;
            }
            set {
                this.pSAProjProposalQtyFieldSpecified = value;
                this.RaisePropertyChanged("PSAProjProposalQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=88)]
        public string PurchorderFormNum {
            get {
                return this.purchorderFormNumField;
            }
            set {
                this.purchorderFormNumField = value;
                this.RaisePropertyChanged("PurchorderFormNum");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=89)]
        public System.Nullable<decimal> QtyOrdered {
            get {
                return this.qtyOrderedField;
            }
            set {
                this.qtyOrderedField = value;
                this.RaisePropertyChanged("QtyOrdered");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtyOrderedSpecified {
            get {
                return this.qtyOrderedFieldSpecified;
            }
            set {
                this.qtyOrderedFieldSpecified = value;
                this.RaisePropertyChanged("QtyOrderedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=90)]
        public System.Nullable<System.DateTime> ReceiptDateConfirmed {
            get {
                return this.receiptDateConfirmedField;
            }
            set {
                this.receiptDateConfirmedField = value;
                this.RaisePropertyChanged("ReceiptDateConfirmed");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReceiptDateConfirmedSpecified {
            get {
                return this.receiptDateConfirmedFieldSpecified;
            }
            set {
                this.receiptDateConfirmedFieldSpecified = value;
                this.RaisePropertyChanged("ReceiptDateConfirmedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=91)]
        public System.Nullable<System.DateTime> ReceiptDateRequested {
            get {
                return this.receiptDateRequestedField;
            }
            set {
                this.receiptDateRequestedField = value;
                this.RaisePropertyChanged("ReceiptDateRequested");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReceiptDateRequestedSpecified {
            get {
                return this.receiptDateRequestedFieldSpecified;
            }
            set {
                this.receiptDateRequestedFieldSpecified = value;
                this.RaisePropertyChanged("ReceiptDateRequestedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=92)]
        public System.Nullable<long> RecId {
            get {
                return this.recIdField;
            }
            set {
                this.recIdField = value;
                this.RaisePropertyChanged("RecId");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=93)]
        public System.Nullable<int> RecVersion {
            get {
                return this.recVersionField;
            }
            set {
                this.recVersionField = value;
                this.RaisePropertyChanged("RecVersion");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=94)]
        public System.Nullable<long> RefReturnInvoiceTrans_W {
            get {
                return this.refReturnInvoiceTrans_WField;
            }
            set {
                this.refReturnInvoiceTrans_WField = value;
                this.RaisePropertyChanged("RefReturnInvoiceTrans_W");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefReturnInvoiceTrans_WSpecified {
            get {
                return this.refReturnInvoiceTrans_WFieldSpecified;
            }
            set {
                this.refReturnInvoiceTrans_WFieldSpecified = value;
                this.RaisePropertyChanged("RefReturnInvoiceTrans_WSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=95)]
        public System.Nullable<decimal> RemainInventFinancial {
            get {
                return this.remainInventFinancialField;
            }
            set {
                this.remainInventFinancialField = value;
                this.RaisePropertyChanged("RemainInventFinancial");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RemainInventFinancialSpecified {
            get {
                return this.remainInventFinancialFieldSpecified;
            }
            set {
                this.remainInventFinancialFieldSpecified = value;
                this.RaisePropertyChanged("RemainInventFinancialSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=96)]
        public System.Nullable<decimal> RemainInventPhysical {
            get {
                return this.remainInventPhysicalField;
            }
            set {
                this.remainInventPhysicalField = value;
                this.RaisePropertyChanged("RemainInventPhysical");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RemainInventPhysicalSpecified {
            get {
                return this.remainInventPhysicalFieldSpecified;
            }
            set {
                this.remainInventPhysicalFieldSpecified = value;
                this.RaisePropertyChanged("RemainInventPhysicalSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=97)]
        public System.Nullable<decimal> RemainSalesFinancial {
            get {
                return this.remainSalesFinancialField;
            }
            set {
                this.remainSalesFinancialField = value;
                this.RaisePropertyChanged("RemainSalesFinancial");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RemainSalesFinancialSpecified {
            get {
                return this.remainSalesFinancialFieldSpecified;
            }
            set {
                this.remainSalesFinancialFieldSpecified = value;
                this.RaisePropertyChanged("RemainSalesFinancialSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=98)]
        public System.Nullable<decimal> RemainSalesPhysical {
            get {
                return this.remainSalesPhysicalField;
            }
            set {
                this.remainSalesPhysicalField = value;
                this.RaisePropertyChanged("RemainSalesPhysical");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RemainSalesPhysicalSpecified {
            get {
                return this.remainSalesPhysicalFieldSpecified;
            }
            set {
                this.remainSalesPhysicalFieldSpecified = value;
                this.RaisePropertyChanged("RemainSalesPhysicalSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=99)]
        public System.Nullable<AxdEnum_ItemReservation> Reservation {
            get {
                return this.reservationField;
            }
            set {
                this.reservationField = value;
                this.RaisePropertyChanged("Reservation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReservationSpecified {
            get {
                return this.reservationFieldSpecified;
            }
            set {
                this.reservationFieldSpecified = value;
                this.RaisePropertyChanged("ReservationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=100)]
        public System.Nullable<decimal> RetailBlockQty {
            get {
                return this.retailBlockQtyField;
            }
            set {
                this.retailBlockQtyField = value;
                this.RaisePropertyChanged("RetailBlockQty");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetailBlockQtySpecified {
            get {
                return this.retailBlockQtyFieldSpecified;
            }
            set {
                this.retailBlockQtyFieldSpecified = value;
                this.RaisePropertyChanged("RetailBlockQtySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=101)]
        public System.Nullable<long> RetailCategory {
            get {
                return this.retailCategoryField;
            }
            set {
                this.retailCategoryField = value;
                this.RaisePropertyChanged("RetailCategory");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RetailCategorySpecified {
            get {
                return this.retailCategoryFieldSpecified;
            }
            set {
                this.retailCategoryFieldSpecified = value;
                this.RaisePropertyChanged("RetailCategorySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=102)]
        public string RetailVariantId {
            get {
                return this.retailVariantIdField;
            }
            set {
                this.retailVariantIdField = value;
                this.RaisePropertyChanged("RetailVariantId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=103)]
        public System.Nullable<AxdExtType_ReturnAllowReservation> ReturnAllowReservation {
            get {
                return this.returnAllowReservationField;
            }
            set {
                this.returnAllowReservationField = value;
                this.RaisePropertyChanged("ReturnAllowReservation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnAllowReservationSpecified {
            get {
                return this.returnAllowReservationFieldSpecified;
            }
            set {
                this.returnAllowReservationFieldSpecified = value;
                this.RaisePropertyChanged("ReturnAllowReservationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=104)]
        public System.Nullable<System.DateTime> ReturnArrivalDate {
            get {
                return this.returnArrivalDateField;
            }
            set {
                this.returnArrivalDateField = value;
                this.RaisePropertyChanged("ReturnArrivalDate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnArrivalDateSpecified {
            get {
                return this.returnArrivalDateFieldSpecified;
            }
            set {
                this.returnArrivalDateFieldSpecified = value;
                this.RaisePropertyChanged("ReturnArrivalDateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=105)]
        public System.Nullable<System.DateTime> ReturnClosedDate {
            get {
                return this.returnClosedDateField;
            }
            set {
                this.returnClosedDateField = value;
                this.RaisePropertyChanged("ReturnClosedDate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnClosedDateSpecified {
            get {
                return this.returnClosedDateFieldSpecified;
            }
            set {
                this.returnClosedDateFieldSpecified = value;
                this.RaisePropertyChanged("ReturnClosedDateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=106)]
        public System.Nullable<System.DateTime> ReturnDeadLine {
            get {
                return this.returnDeadLineField;
            }
            set {
                this.returnDeadLineField = value;
                this.RaisePropertyChanged("ReturnDeadLine");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnDeadLineSpecified {
            get {
                return this.returnDeadLineFieldSpecified;
            }
            set {
                this.returnDeadLineFieldSpecified = value;
                this.RaisePropertyChanged("ReturnDeadLineSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=107)]
        public string ReturnDispositionCodeId {
            get {
                return this.returnDispositionCodeIdField;
            }
            set {
                this.returnDispositionCodeIdField = value;
                this.RaisePropertyChanged("ReturnDispositionCodeId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=108)]
        public System.Nullable<AxdEnum_ReturnStatusLine> ReturnStatus {
            get {
                return this.returnStatusField;
            }
            set {
                this.returnStatusField = value;
                this.RaisePropertyChanged("ReturnStatus");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnStatusSpecified {
            get {
                return this.returnStatusFieldSpecified;
            }
            set {
                this.returnStatusFieldSpecified = value;
                this.RaisePropertyChanged("ReturnStatusSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=109)]
        public AxdEntityKey_EcoResCategory SalesCategory {
            get {
                return this.salesCategoryField;
            }
            set {
                this.salesCategoryField = value;
                this.RaisePropertyChanged("SalesCategory");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=110)]
        public System.Nullable<decimal> SalesDeliverNow {
            get {
                return this.salesDeliverNowField;
            }
            set {
                this.salesDeliverNowField = value;
                this.RaisePropertyChanged("SalesDeliverNow");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalesDeliverNowSpecified {
            get {
                return this.salesDeliverNowFieldSpecified;
            }
            set {
                this.salesDeliverNowFieldSpecified = value;
                this.RaisePropertyChanged("SalesDeliverNowSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=111)]
        public string SalesGroup {
            get {
                return this.salesGroupField;
            }
            set {
                this.salesGroupField = value;
                this.RaisePropertyChanged("SalesGroup");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=112)]
        public string SalesId {
            get {
                return this.salesIdField;
            }
            set {
                this.salesIdField = value;
                this.RaisePropertyChanged("SalesId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=113)]
        public System.Nullable<decimal> SalesMarkup {
            get {
                return this.salesMarkupField;
            }
            set {
                this.salesMarkupField = value;
                this.RaisePropertyChanged("SalesMarkup");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalesMarkupSpecified {
            get {
                return this.salesMarkupFieldSpecified;
            }
            set {
                this.salesMarkupFieldSpecified = value;
                this.RaisePropertyChanged("SalesMarkupSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=114)]
        public System.Nullable<decimal> SalesPrice {
            get {
                return this.salesPriceField;
            }
            set {
                this.salesPriceField = value;
                this.RaisePropertyChanged("SalesPrice");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalesPriceSpecified {
            get {
                return this.salesPriceFieldSpecified;
            }
            set {
                this.salesPriceFieldSpecified = value;
                this.RaisePropertyChanged("SalesPriceSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=115)]
        public decimal SalesQty {
            get {
                return this.salesQtyField;
            }
            set {
                this.salesQtyField = value;
                this.RaisePropertyChanged("SalesQty");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=116)]
        public System.Nullable<AxdEnum_SalesStatus> SalesStatus {
            get {
                return this.salesStatusField;
            }
            set {
                this.salesStatusField = value;
                this.RaisePropertyChanged("SalesStatus");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalesStatusSpecified {
            get {
                return this.salesStatusFieldSpecified;
            }
            set {
                this.salesStatusFieldSpecified = value;
                this.RaisePropertyChanged("SalesStatusSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=117)]
        public System.Nullable<AxdEnum_SalesType> SalesType {
            get {
                return this.salesTypeField;
            }
            set {
                this.salesTypeField = value;
                this.RaisePropertyChanged("SalesType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SalesTypeSpecified {
            get {
                return this.salesTypeFieldSpecified;
            }
            set {
                this.salesTypeFieldSpecified = value;
                this.RaisePropertyChanged("SalesTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=118)]
        public string SalesUnit {
            get {
                return this.salesUnitField;
            }
            set {
                this.salesUnitField = value;
                this.RaisePropertyChanged("SalesUnit");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=119)]
        public System.Nullable<AxdEnum_NoYes> Scrap {
            get {
                return this.scrapField;
            }
            set {
                this.scrapField = value;
                this.RaisePropertyChanged("Scrap");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScrapSpecified {
            get {
                return this.scrapFieldSpecified;
            }
            set {
                this.scrapFieldSpecified = value;
                this.RaisePropertyChanged("ScrapSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=120)]
        public string ServiceOrderId {
            get {
                return this.serviceOrderIdField;
            }
            set {
                this.serviceOrderIdField = value;
                this.RaisePropertyChanged("ServiceOrderId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=121)]
        public string ShipCarrierAccount {
            get {
                return this.shipCarrierAccountField;
            }
            set {
                this.shipCarrierAccountField = value;
                this.RaisePropertyChanged("ShipCarrierAccount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=122)]
        public string ShipCarrierAccountCode {
            get {
                return this.shipCarrierAccountCodeField;
            }
            set {
                this.shipCarrierAccountCodeField = value;
                this.RaisePropertyChanged("ShipCarrierAccountCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=123)]
        public System.Nullable<AxdEnum_ShipCarrierDlvType> ShipCarrierDlvType {
            get {
                return this.shipCarrierDlvTypeField;
            }
            set {
                this.shipCarrierDlvTypeField = value;
                this.RaisePropertyChanged("ShipCarrierDlvType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShipCarrierDlvTypeSpecified {
            get {
                return this.shipCarrierDlvTypeFieldSpecified;
            }
            set {
                this.shipCarrierDlvTypeFieldSpecified = value;
                this.RaisePropertyChanged("ShipCarrierDlvTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=124)]
        public string ShipCarrierId {
            get {
                return this.shipCarrierIdField;
            }
            set {
                this.shipCarrierIdField = value;
                this.RaisePropertyChanged("ShipCarrierId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=125)]
        public string ShipCarrierName {
            get {
                return this.shipCarrierNameField;
            }
            set {
                this.shipCarrierNameField = value;
                this.RaisePropertyChanged("ShipCarrierName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=126)]
        public AxdEntityKey_LogisticsPostalAddress ShipCarrierPostalAddress {
            get {
                return this.shipCarrierPostalAddressField;
            }
            set {
                this.shipCarrierPostalAddressField = value;
                this.RaisePropertyChanged("ShipCarrierPostalAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=127)]
        public System.Nullable<System.DateTime> ShippingDateConfirmed {
            get {
                return this.shippingDateConfirmedField;
            }
            set {
                this.shippingDateConfirmedField = value;
                this.RaisePropertyChanged("ShippingDateConfirmed");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShippingDateConfirmedSpecified {
            get {
                return this.shippingDateConfirmedFieldSpecified;
            }
            set {
                this.shippingDateConfirmedFieldSpecified = value;
                this.RaisePropertyChanged("ShippingDateConfirmedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=128)]
        public System.Nullable<System.DateTime> ShippingDateRequested {
            get {
                return this.shippingDateRequestedField;
            }
            set {
                this.shippingDateRequestedField = value;
                this.RaisePropertyChanged("ShippingDateRequested");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShippingDateRequestedSpecified {
            get {
                return this.shippingDateRequestedFieldSpecified;
            }
            set {
                this.shippingDateRequestedFieldSpecified = value;
                this.RaisePropertyChanged("ShippingDateRequestedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=129)]
        public System.Nullable<decimal> StatisticValue_LT {
            get {
                return this.statisticValue_LTField;
            }
            set {
                this.statisticValue_LTField = value;
                this.RaisePropertyChanged("StatisticValue_LT");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatisticValue_LTSpecified {
            get {
                return this.statisticValue_LTFieldSpecified;
            }
            set {
                this.statisticValue_LTFieldSpecified = value;
                this.RaisePropertyChanged("StatisticValue_LTSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=130)]
        public string StatProcId {
            get {
                return this.statProcIdField;
            }
            set {
                this.statProcIdField = value;
                this.RaisePropertyChanged("StatProcId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=131)]
        public System.Nullable<AxdExtType_IntrastatTriangularDeal> StatTriangularDeal {
            get {
                return this.statTriangularDealField;
            }
            set {
                this.statTriangularDealField = value;
                this.RaisePropertyChanged("StatTriangularDeal");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatTriangularDealSpecified {
            get {
                return this.statTriangularDealFieldSpecified;
            }
            set {
                this.statTriangularDealFieldSpecified = value;
                this.RaisePropertyChanged("StatTriangularDealSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=132)]
        public System.Nullable<int> SystemEntryChangePolicy {
            get {
                return this.systemEntryChangePolicyField;
            }
            set {
                this.systemEntryChangePolicyField = value;
                this.RaisePropertyChanged("SystemEntryChangePolicy");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemEntryChangePolicySpecified {
            get {
                return this.systemEntryChangePolicyFieldSpecified;
            }
            set {
                this.systemEntryChangePolicyFieldSpecified = value;
                this.RaisePropertyChanged("SystemEntryChangePolicySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=133)]
        public System.Nullable<AxdEnum_PriceDiscSystemSource> SystemEntrySource {
            get {
                return this.systemEntrySourceField;
            }
            set {
                this.systemEntrySourceField = value;
                this.RaisePropertyChanged("SystemEntrySource");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SystemEntrySourceSpecified {
            get {
                return this.systemEntrySourceFieldSpecified;
            }
            set {
                this.systemEntrySourceFieldSpecified = value;
                this.RaisePropertyChanged("SystemEntrySourceSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=134)]
        public System.Nullable<AxdExtType_TaxAutoGenerated> TaxAutogenerated {
            get {
                return this.taxAutogeneratedField;
            }
            set {
                this.taxAutogeneratedField = value;
                this.RaisePropertyChanged("TaxAutogenerated");
            }
        }
        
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=135)]
        public string TaxGroup {
            get {
                return this.taxGroupField;
            }
            set {
                this.taxGroupField = value;
                this.RaisePropertyChanged("TaxGroup");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=136)]
        public string TaxItemGroup {
            get {
                return this.taxItemGroupField;
            }
            set {
                this.taxItemGroupField = value;
                this.RaisePropertyChanged("TaxItemGroup");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=137)]
        public string TaxWithholdGroup {
            get {
                return this.taxWithholdGroupField;
            }
            set {
                this.taxWithholdGroupField = value;
                this.RaisePropertyChanged("TaxWithholdGroup");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=138)]
        public string TaxWithholdItemGroupHeading_TH {
            get {
                return this.taxWithholdItemGroupHeading_THField;
            }
            set {
                this.taxWithholdItemGroupHeading_THField = value;
                this.RaisePropertyChanged("TaxWithholdItemGroupHeading_TH");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=139)]
        public string TransactionCode {
            get {
                return this.transactionCodeField;
            }
            set {
                this.transactionCodeField = value;
                this.RaisePropertyChanged("TransactionCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=140)]
        public string Transport {
            get {
                return this.transportField;
            }
            set {
                this.transportField = value;
                this.RaisePropertyChanged("Transport");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=141)]
        public System.Nullable<decimal> UnderDeliveryPct {
            get {
                return this.underDeliveryPctField;
            }
            set {
                this.underDeliveryPctField = value;
                this.RaisePropertyChanged("UnderDeliveryPct");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnderDeliveryPctSpecified {
            get {
                return this.underDeliveryPctFieldSpecified;
            }
            set {
                this.underDeliveryPctFieldSpecified = value;
                this.RaisePropertyChanged("UnderDeliveryPctSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LineDlvAddr", Order=142)]
        public AxdEntity_LineDlvAddr[] LineDlvAddr {
            get {
                return this.lineDlvAddrField;
            }
            set {
                this.lineDlvAddrField = value;
                this.RaisePropertyChanged("LineDlvAddr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("LineCarrierAddr", Order=143)]
        public AxdEntity_LineCarrierAddr[] LineCarrierAddr {
            get {
                return this.lineCarrierAddrField;
            }
            set {
                this.lineCarrierAddrField = value;
                this.RaisePropertyChanged("LineCarrierAddr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InventDim", Order=144)]
        public AxdEntity_InventDim4[] InventDim {
            get {
                return this.inventDimField;
            }
            set {
                this.inventDimField = value;
                this.RaisePropertyChanged("InventDim");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DocuRefLine", Order=145)]
        public AxdEntity_DocuRefLine2[] DocuRefLine {
            get {
                return this.docuRefLineField;
            }
            set {
                this.docuRefLineField = value;
                this.RaisePropertyChanged("DocuRefLine");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MarkupTransLine", Order=146)]
        public AxdEntity_MarkupTransLine[] MarkupTransLine {
            get {
                return this.markupTransLineField;
            }
            set {
                this.markupTransLineField = value;
                this.RaisePropertyChanged("MarkupTransLine");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TaxServiceTariffLine", Order=147)]
        public AxdEntity_TaxServiceTariffLine[] TaxServiceTariffLine {
            get {
                return this.taxServiceTariffLineField;
            }
            set {
                this.taxServiceTariffLineField = value;
                this.RaisePropertyChanged("TaxServiceTariffLine");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SalesLine_IN", Order=148)]
        public AxdEntity_SalesLine_IN[] SalesLine_IN {
            get {
                return this.salesLine_INField;
            }
            set {
                this.salesLine_INField = value;
                this.RaisePropertyChanged("SalesLine_IN");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SalesLine_BR", Order=149)]
        public AxdEntity_SalesLine_BR[] SalesLine_BR {
            get {
                return this.salesLine_BRField;
            }
            set {
                this.salesLine_BRField = value;
                this.RaisePropertyChanged("SalesLine_BR");
            }
        }
        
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
