namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
    public class AxdEntity_SalesTable : object, System.ComponentModel.INotifyPropertyChanged {

        private string _DocumentHashField;

        private string bankAccount_LVField;

        private string bankCentralBankPurposeCodeField;

        private string bankCentralBankPurposeTextField;

        private AxdEnum_BankDocumentType? bankDocumentTypeField;

        private bool bankDocumentTypeFieldSpecified;

        private AxdExtType_RFIDCaseTagging? caseTaggingField;

        private bool caseTaggingFieldSpecified;

        private string cashDiscField;

        private System.Nullable<System.DateTime> cashDiscBaseDateField;

        private bool cashDiscBaseDateFieldSpecified;

        private System.Nullable<decimal> cashDiscPercentField;

        private bool cashDiscPercentFieldSpecified;

        private string commissionGroupField;

        private AxdExtType_CustConsTarget_JP? consTarget_JPField;

        private bool consTarget_JPFieldSpecified;

        private string contactPersonIdField;

        private string countyOrigDestField;

        private System.Nullable<int> covStatusField;

        private bool covStatusFieldSpecified;

        private System.Nullable<decimal> creditCardApprovalAmountField;

        private bool creditCardApprovalAmountFieldSpecified;

        private string creditCardAuthorizationField;

        private AxdEnum_NoYes? creditCardAuthorizationErrorField;

        private bool creditCardAuthorizationErrorFieldSpecified;

        private System.Nullable<long> creditCardCustRefIdField;

        private bool creditCardCustRefIdFieldSpecified;

        private string curBankAccount_LVField;

        private string currencyCodeField;

        private string custAccountField;

        private string custBankAccount_LVField;

        private string custGroupField;

        private string custInvoiceIdField;

        private string customerRefField;

        private AxdExtType_NoYesId? customsExportOrder_INField;

        private bool customsExportOrder_INFieldSpecified;

        private AxdExtType_NoYesId? customsShippingBill_INField;

        private bool customsShippingBill_INFieldSpecified;

        private string dAXIntegrationIdField;

        private System.Nullable<System.DateTime> deadlineField;

        private bool deadlineFieldSpecified;

        private AxdType_DimensionAttributeValueSet defaultDimensionField;

        private System.Nullable<System.DateTime> deliveryDateField;

        private bool deliveryDateFieldSpecified;

        private AxdEnum_SalesDeliveryDateControlType? deliveryDateControlTypeField;

        private bool deliveryDateControlTypeFieldSpecified;

        private string deliveryNameField;

        private AxdEntityKey_LogisticsPostalAddress deliveryPostalAddressField;

        private string directDebitMandateField;

        private System.Nullable<decimal> discPercentField;

        private bool discPercentFieldSpecified;

        private string dlvModeField;

        private string dlvReasonField;

        private string dlvTermField;

        private AxdEnum_DocumentStatus? documentStatusField;

        private bool documentStatusFieldSpecified;

        private string eInvoiceAccountCodeField;

        private AxdExtType_EInvoiceLineSpecific? eInvoiceLineSpecField;

        private bool eInvoiceLineSpecFieldSpecified;

        private string emailField;

        private string endDiscField;

        private string enterpriseNumberField;

        private System.Nullable<decimal> estimateField;

        private bool estimateFieldSpecified;

        private string exportReasonField;

        private AxdEnum_PlFiscalDocType? fiscalDocType_PLField;

        private bool fiscalDocType_PLFieldSpecified;

        private System.Nullable<System.DateTime> fixedDueDateField;

        private bool fixedDueDateFieldSpecified;

        private System.Nullable<decimal> fixedExchRateField;

        private bool fixedExchRateFieldSpecified;

        private AxdExtType_CustFreightSlipType? freightSlipTypeField;

        private bool freightSlipTypeFieldSpecified;

        private string freightZoneField;

        private AxdExtType_PaymentStubInvoiceId? giroTypeField;

        private bool giroTypeFieldSpecified;

        private AxdExtType_InclTax? inclTaxField;

        private bool inclTaxFieldSpecified;

        private AxdExtType_InterCompanyAllowIndirectCreation? interCompanyAllowIndirectCreationField;

        private bool interCompanyAllowIndirectCreationFieldSpecified;

        private AxdExtType_InterCompanyAutoCreateOrders? interCompanyAutoCreateOrdersField;

        private bool interCompanyAutoCreateOrdersFieldSpecified;

        private string interCompanyCompanyIdField;

        private AxdExtType_InterCompanyDirectDelivery? interCompanyDirectDeliveryField;

        private bool interCompanyDirectDeliveryFieldSpecified;

        private AxdExtType_InterCompanyDirectDelivery? interCompanyDirectDeliveryOrigField;

        private bool interCompanyDirectDeliveryOrigFieldSpecified;

        private AxdExtType_InterCompanyCustomer? interCompanyOrderField;

        private bool interCompanyOrderFieldSpecified;

        private string interCompanyOriginalCustAccountField;

        private string interCompanyOriginalSalesIdField;

        private string interCompanyPurchIdField;

        private System.Nullable<decimal> intrastatAddValue_LVField;

        private bool intrastatAddValue_LVFieldSpecified;

        private System.Nullable<System.DateTime> intrastatFulfillmentDate_HUField;

        private bool intrastatFulfillmentDate_HUFieldSpecified;

        private string inventLocationIdField;

        private string inventSiteIdField;

        private string invoiceAccountField;

        private AxdExtType_LtInvoiceAutoNumbering? invoiceRegister_LTField;

        private bool invoiceRegister_LTFieldSpecified;

        private AxdExtType_RFIDItemTagging? itemTaggingField;

        private bool itemTaggingFieldSpecified;

        private string languageIdField;

        private string lineDiscField;

        private AxdExtType_ListcodeId? listcodeField;

        private bool listcodeFieldSpecified;

        private string markupGroupField;

        private System.Nullable<long> matchingAgreementField;

        private bool matchingAgreementFieldSpecified;

        private AxdExtType_MCROrderStopped? mCROrderStoppedField;

        private bool mCROrderStoppedFieldSpecified;

        private string multiLineDiscField;

        private AxdEnum_NatureOfAssessee_IN? natureOfAssessee_INField;

        private bool natureOfAssessee_INFieldSpecified;

        private string numberSequenceGroupField;

        private AxdExtType_OneTimeCustomer? oneTimeCustomerField;

        private bool oneTimeCustomerFieldSpecified;

        private AxdExtType_LtPackingSlipAutoNumbering? packingSlipRegister_LTField;

        private bool packingSlipRegister_LTFieldSpecified;

        private AxdExtType_RFIDPalletTagging? palletTaggingField;

        private bool palletTaggingFieldSpecified;

        private string paymentField;

        private string paymentSchedField;

        private string paymModeField;

        private string paymSpecField;

        private AxdExtType_PdsBatchAttribAutoRes? pdsBatchAttribAutoResField;

        private bool pdsBatchAttribAutoResFieldSpecified;

        private string pdsCustRebateGroupIdField;

        private string pdsRebateProgramTMAGroupField;

        private string portField;

        private string postingProfileField;

        private string priceGroupIdField;

        private string projIdField;

        private string purchIdField;

        private string purchOrderFormNumField;

        private string quotationIdField;

        private System.Nullable<System.DateTime> receiptDateConfirmedField;

        private bool receiptDateConfirmedFieldSpecified;

        private System.DateTime receiptDateRequestedField;

        private System.Nullable<long> recIdField;

        private bool recIdFieldSpecified;

        private System.Nullable<int> recVersionField;

        private bool recVersionFieldSpecified;

        private AxdEnum_WHSReleaseStatus? releaseStatusField;

        private bool releaseStatusFieldSpecified;

        private AxdEnum_ItemReservation? reservationField;

        private bool reservationFieldSpecified;

        private System.Nullable<System.DateTime> returnDeadlineField;

        private bool returnDeadlineFieldSpecified;

        private string returnItemNumField;

        private string returnReasonCodeIdField;

        private AxdExtType_ReturnReplacementCreated? returnReplacementCreatedField;

        private bool returnReplacementCreatedFieldSpecified;

        private string returnReplacementIdField;

        private AxdEnum_ReturnStatusHeader? returnStatusField;

        private bool returnStatusFieldSpecified;

        private string salesGroupField;

        private string salesIdField;

        private string salesNameField;

        private string salesOriginIdField;

        private string salesPoolIdField;

        private AxdEnum_SalesStatus? salesStatusField;

        private bool salesStatusFieldSpecified;

        private AxdEnum_SalesType? salesTypeField;

        private bool salesTypeFieldSpecified;

        private string salesUnitIdField;

        private AxdExtType_SalesSettlementType? settleVoucherField;

        private bool settleVoucherFieldSpecified;

        private string shipCarrierAccountField;

        private string shipCarrierAccountCodeField;

        private AxdExtType_ShipCarrierBlindShipment? shipCarrierBlindShipmentField;

        private bool shipCarrierBlindShipmentFieldSpecified;

        private string shipCarrierDeliveryContactField;

        private AxdEnum_ShipCarrierDlvType? shipCarrierDlvTypeField;

        private bool shipCarrierDlvTypeFieldSpecified;

        private AxdExtType_ShipCarrierExpeditedShipment? shipCarrierExpeditedShipmentField;

        private bool shipCarrierExpeditedShipmentFieldSpecified;

        private AxdExtType_ShipCarrierFuelSurcharge? shipCarrierFuelSurchargeField;

        private bool shipCarrierFuelSurchargeFieldSpecified;

        private string shipCarrierIdField;

        private string shipCarrierNameField;

        private AxdEntityKey_LogisticsPostalAddress shipCarrierPostalAddressField;

        private AxdExtType_ShipCarrierResidentialDest? shipCarrierResidentialField;

        private bool shipCarrierResidentialFieldSpecified;

        private System.Nullable<System.DateTime> shippingDateConfirmedField;

        private bool shippingDateConfirmedFieldSpecified;

        private System.Nullable<System.DateTime> shippingDateRequestedField;

        private bool shippingDateRequestedFieldSpecified;

        private string smmCampaignIdField;

        private System.Nullable<decimal> smmSalesAmountTotalField;

        private bool smmSalesAmountTotalFieldSpecified;

        private string statProcIdField;

        private string taxGroupField;

        private string taxPeriodPaymentCode_PLField;

        private string tCSGroup_INField;

        private string tDSGroup_INField;

        private System.Nullable<decimal> totalBalanceField;

        private bool totalBalanceFieldSpecified;

        private System.Nullable<decimal> totalCashDiscountField;

        private bool totalCashDiscountFieldSpecified;

        private System.Nullable<decimal> totalInvoiceField;

        private bool totalInvoiceFieldSpecified;

        private System.Nullable<decimal> totalMiscChargesField;

        private bool totalMiscChargesFieldSpecified;

        private System.Nullable<decimal> totalSalesTaxField;

        private bool totalSalesTaxFieldSpecified;

        private string transactionCodeField;

        private string transportField;

        private AxdExtType_UnitedVATInvoice_LT? unitedVATInvoice_LTField;

        private bool unitedVATInvoice_LTFieldSpecified;

        private string uRLField;

        private string vATNumField;

        private string workerSalesResponsibleField;

        private string workerSalesTakerField;

        private string workerSalesTakerPersonnelNumberField;

        private AxdEntity_TableDlvAddr[] tableDlvAddrField;

        private AxdEntity_TableCarrierAddr[] tableCarrierAddrField;

        private AxdEntity_SalesLine[] salesLineField;

        private AxdEntity_DocuRefHeader2[] docuRefHeaderField;

        private AxdEntity_MarkupTransHeader[] markupTransHeaderField;

        private AxdEntity_CreditCardAuthTrans[] creditCardAuthTransField;

        private AxdEntity_TaxServiceTariffHeader[] taxServiceTariffHeaderField;

        private AxdEntity_SalesTable_RU[] salesTable_RUField;

        private AxdEntity_SalesTable_BR[] salesTable_BRField;

        private string classField;

        private AxdEnum_AxdEntityAction actionField;

        private bool actionFieldSpecified;

        /// <remarks/>
        public AxdEntity_SalesTable() {
            this.classField = "entity";
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string _DocumentHash {
            get {
                return this._DocumentHashField;
            }
            set {
                this._DocumentHashField = value;
                this.RaisePropertyChanged("_DocumentHash");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string BankAccount_LV {
            get {
                return this.bankAccount_LVField;
            }
            set {
                this.bankAccount_LVField = value;
                this.RaisePropertyChanged("BankAccount_LV");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string BankCentralBankPurposeCode {
            get {
                return this.bankCentralBankPurposeCodeField;
            }
            set {
                this.bankCentralBankPurposeCodeField = value;
                this.RaisePropertyChanged("BankCentralBankPurposeCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string BankCentralBankPurposeText {
            get {
                return this.bankCentralBankPurposeTextField;
            }
            set {
                this.bankCentralBankPurposeTextField = value;
                this.RaisePropertyChanged("BankCentralBankPurposeText");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public AxdEnum_BankDocumentType? BankDocumentType {
            get {
                return this.bankDocumentTypeField;
            }
            set {
                this.bankDocumentTypeField = value;
                this.RaisePropertyChanged("BankDocumentType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BankDocumentTypeSpecified {
            get {
                return this.bankDocumentTypeFieldSpecified;
            }
            set {
                this.bankDocumentTypeFieldSpecified = value;
                this.RaisePropertyChanged("BankDocumentTypeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public AxdExtType_RFIDCaseTagging? CaseTagging {
            get {
                return this.caseTaggingField;
            }
            set {
                this.caseTaggingField = value;
                this.RaisePropertyChanged("CaseTagging");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string CashDisc {
            get {
                return this.cashDiscField;
            }
            set {
                this.cashDiscField = value;
                this.RaisePropertyChanged("CashDisc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=7)]
        public System.Nullable<System.DateTime> CashDiscBaseDate {
            get {
                return this.cashDiscBaseDateField;
            }
            set {
                this.cashDiscBaseDateField = value;
                this.RaisePropertyChanged("CashDiscBaseDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CashDiscBaseDateSpecified {
            get {
                return this.cashDiscBaseDateFieldSpecified;
            }
            set {
                this.cashDiscBaseDateFieldSpecified = value;
                this.RaisePropertyChanged("CashDiscBaseDateSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<decimal> CashDiscPercent {
            get {
                return this.cashDiscPercentField;
            }
            set {
                this.cashDiscPercentField = value;
                this.RaisePropertyChanged("CashDiscPercent");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CashDiscPercentSpecified {
            get {
                return this.cashDiscPercentFieldSpecified;
            }
            set {
                this.cashDiscPercentFieldSpecified = value;
                this.RaisePropertyChanged("CashDiscPercentSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public string CommissionGroup {
            get {
                return this.commissionGroupField;
            }
            set {
                this.commissionGroupField = value;
                this.RaisePropertyChanged("CommissionGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public AxdExtType_CustConsTarget_JP? ConsTarget_JP {
            get {
                return this.consTarget_JPField;
            }
            set {
                this.consTarget_JPField = value;
                this.RaisePropertyChanged("ConsTarget_JP");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConsTarget_JPSpecified {
            get {
                return this.consTarget_JPFieldSpecified;
            }
            set {
                this.consTarget_JPFieldSpecified = value;
                this.RaisePropertyChanged("ConsTarget_JPSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string ContactPersonId {
            get {
                return this.contactPersonIdField;
            }
            set {
                this.contactPersonIdField = value;
                this.RaisePropertyChanged("ContactPersonId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public string CountyOrigDest {
            get {
                return this.countyOrigDestField;
            }
            set {
                this.countyOrigDestField = value;
                this.RaisePropertyChanged("CountyOrigDest");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public System.Nullable<int> CovStatus {
            get {
                return this.covStatusField;
            }
            set {
                this.covStatusField = value;
                this.RaisePropertyChanged("CovStatus");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CovStatusSpecified {
            get {
                return this.covStatusFieldSpecified;
            }
            set {
                this.covStatusFieldSpecified = value;
                this.RaisePropertyChanged("CovStatusSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<decimal> CreditCardApprovalAmount {
            get {
                return this.creditCardApprovalAmountField;
            }
            set {
                this.creditCardApprovalAmountField = value;
                this.RaisePropertyChanged("CreditCardApprovalAmount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreditCardApprovalAmountSpecified {
            get {
                return this.creditCardApprovalAmountFieldSpecified;
            }
            set {
                this.creditCardApprovalAmountFieldSpecified = value;
                this.RaisePropertyChanged("CreditCardApprovalAmountSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public string CreditCardAuthorization {
            get {
                return this.creditCardAuthorizationField;
            }
            set {
                this.creditCardAuthorizationField = value;
                this.RaisePropertyChanged("CreditCardAuthorization");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public AxdEnum_NoYes? CreditCardAuthorizationError {
            get {
                return this.creditCardAuthorizationErrorField;
            }
            set {
                this.creditCardAuthorizationErrorField = value;
                this.RaisePropertyChanged("CreditCardAuthorizationError");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreditCardAuthorizationErrorSpecified {
            get {
                return this.creditCardAuthorizationErrorFieldSpecified;
            }
            set {
                this.creditCardAuthorizationErrorFieldSpecified = value;
                this.RaisePropertyChanged("CreditCardAuthorizationErrorSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public System.Nullable<long> CreditCardCustRefId {
            get {
                return this.creditCardCustRefIdField;
            }
            set {
                this.creditCardCustRefIdField = value;
                this.RaisePropertyChanged("CreditCardCustRefId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CreditCardCustRefIdSpecified {
            get {
                return this.creditCardCustRefIdFieldSpecified;
            }
            set {
                this.creditCardCustRefIdFieldSpecified = value;
                this.RaisePropertyChanged("CreditCardCustRefIdSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public string CurBankAccount_LV {
            get {
                return this.curBankAccount_LVField;
            }
            set {
                this.curBankAccount_LVField = value;
                this.RaisePropertyChanged("CurBankAccount_LV");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public string CustAccount {
            get {
                return this.custAccountField;
            }
            set {
                this.custAccountField = value;
                this.RaisePropertyChanged("CustAccount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public string CustBankAccount_LV {
            get {
                return this.custBankAccount_LVField;
            }
            set {
                this.custBankAccount_LVField = value;
                this.RaisePropertyChanged("CustBankAccount_LV");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public string CustGroup {
            get {
                return this.custGroupField;
            }
            set {
                this.custGroupField = value;
                this.RaisePropertyChanged("CustGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public string CustInvoiceId {
            get {
                return this.custInvoiceIdField;
            }
            set {
                this.custInvoiceIdField = value;
                this.RaisePropertyChanged("CustInvoiceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public string CustomerRef {
            get {
                return this.customerRefField;
            }
            set {
                this.customerRefField = value;
                this.RaisePropertyChanged("CustomerRef");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public AxdExtType_NoYesId? CustomsExportOrder_IN {
            get {
                return this.customsExportOrder_INField;
            }
            set {
                this.customsExportOrder_INField = value;
                this.RaisePropertyChanged("CustomsExportOrder_IN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomsExportOrder_INSpecified {
            get {
                return this.customsExportOrder_INFieldSpecified;
            }
            set {
                this.customsExportOrder_INFieldSpecified = value;
                this.RaisePropertyChanged("CustomsExportOrder_INSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public AxdExtType_NoYesId? CustomsShippingBill_IN {
            get {
                return this.customsShippingBill_INField;
            }
            set {
                this.customsShippingBill_INField = value;
                this.RaisePropertyChanged("CustomsShippingBill_IN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CustomsShippingBill_INSpecified {
            get {
                return this.customsShippingBill_INFieldSpecified;
            }
            set {
                this.customsShippingBill_INFieldSpecified = value;
                this.RaisePropertyChanged("CustomsShippingBill_INSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public string DAXIntegrationId {
            get {
                return this.dAXIntegrationIdField;
            }
            set {
                this.dAXIntegrationIdField = value;
                this.RaisePropertyChanged("DAXIntegrationId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=28)]
        public System.Nullable<System.DateTime> Deadline {
            get {
                return this.deadlineField;
            }
            set {
                this.deadlineField = value;
                this.RaisePropertyChanged("Deadline");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeadlineSpecified {
            get {
                return this.deadlineFieldSpecified;
            }
            set {
                this.deadlineFieldSpecified = value;
                this.RaisePropertyChanged("DeadlineSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=29)]
        public AxdType_DimensionAttributeValueSet DefaultDimension {
            get {
                return this.defaultDimensionField;
            }
            set {
                this.defaultDimensionField = value;
                this.RaisePropertyChanged("DefaultDimension");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=30)]
        public System.Nullable<System.DateTime> DeliveryDate {
            get {
                return this.deliveryDateField;
            }
            set {
                this.deliveryDateField = value;
                this.RaisePropertyChanged("DeliveryDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeliveryDateSpecified {
            get {
                return this.deliveryDateFieldSpecified;
            }
            set {
                this.deliveryDateFieldSpecified = value;
                this.RaisePropertyChanged("DeliveryDateSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=31)]
        public AxdEnum_SalesDeliveryDateControlType? DeliveryDateControlType {
            get {
                return this.deliveryDateControlTypeField;
            }
            set {
                this.deliveryDateControlTypeField = value;
                this.RaisePropertyChanged("DeliveryDateControlType");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=32)]
        public string DeliveryName {
            get {
                return this.deliveryNameField;
            }
            set {
                this.deliveryNameField = value;
                this.RaisePropertyChanged("DeliveryName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public AxdEntityKey_LogisticsPostalAddress DeliveryPostalAddress {
            get {
                return this.deliveryPostalAddressField;
            }
            set {
                this.deliveryPostalAddressField = value;
                this.RaisePropertyChanged("DeliveryPostalAddress");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public string DirectDebitMandate {
            get {
                return this.directDebitMandateField;
            }
            set {
                this.directDebitMandateField = value;
                this.RaisePropertyChanged("DirectDebitMandate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public System.Nullable<decimal> DiscPercent {
            get {
                return this.discPercentField;
            }
            set {
                this.discPercentField = value;
                this.RaisePropertyChanged("DiscPercent");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscPercentSpecified {
            get {
                return this.discPercentFieldSpecified;
            }
            set {
                this.discPercentFieldSpecified = value;
                this.RaisePropertyChanged("DiscPercentSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=36)]
        public string DlvMode {
            get {
                return this.dlvModeField;
            }
            set {
                this.dlvModeField = value;
                this.RaisePropertyChanged("DlvMode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=37)]
        public string DlvReason {
            get {
                return this.dlvReasonField;
            }
            set {
                this.dlvReasonField = value;
                this.RaisePropertyChanged("DlvReason");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=38)]
        public string DlvTerm {
            get {
                return this.dlvTermField;
            }
            set {
                this.dlvTermField = value;
                this.RaisePropertyChanged("DlvTerm");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=39)]
        public AxdEnum_DocumentStatus? DocumentStatus {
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=40)]
        public string EInvoiceAccountCode {
            get {
                return this.eInvoiceAccountCodeField;
            }
            set {
                this.eInvoiceAccountCodeField = value;
                this.RaisePropertyChanged("EInvoiceAccountCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=41)]
        public AxdExtType_EInvoiceLineSpecific? EInvoiceLineSpec {
            get {
                return this.eInvoiceLineSpecField;
            }
            set {
                this.eInvoiceLineSpecField = value;
                this.RaisePropertyChanged("EInvoiceLineSpec");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EInvoiceLineSpecSpecified {
            get {
                return this.eInvoiceLineSpecFieldSpecified;
            }
            set {
                this.eInvoiceLineSpecFieldSpecified = value;
                this.RaisePropertyChanged("EInvoiceLineSpecSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=42)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
                this.RaisePropertyChanged("Email");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=43)]
        public string EndDisc {
            get {
                return this.endDiscField;
            }
            set {
                this.endDiscField = value;
                this.RaisePropertyChanged("EndDisc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=44)]
        public string EnterpriseNumber {
            get {
                return this.enterpriseNumberField;
            }
            set {
                this.enterpriseNumberField = value;
                this.RaisePropertyChanged("EnterpriseNumber");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=45)]
        public System.Nullable<decimal> Estimate {
            get {
                return this.estimateField;
            }
            set {
                this.estimateField = value;
                this.RaisePropertyChanged("Estimate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EstimateSpecified {
            get {
                return this.estimateFieldSpecified;
            }
            set {
                this.estimateFieldSpecified = value;
                this.RaisePropertyChanged("EstimateSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=46)]
        public string ExportReason {
            get {
                return this.exportReasonField;
            }
            set {
                this.exportReasonField = value;
                this.RaisePropertyChanged("ExportReason");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=47)]
        public AxdEnum_PlFiscalDocType? FiscalDocType_PL {
            get {
                return this.fiscalDocType_PLField;
            }
            set {
                this.fiscalDocType_PLField = value;
                this.RaisePropertyChanged("FiscalDocType_PL");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FiscalDocType_PLSpecified {
            get {
                return this.fiscalDocType_PLFieldSpecified;
            }
            set {
                this.fiscalDocType_PLFieldSpecified = value;
                this.RaisePropertyChanged("FiscalDocType_PLSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=48)]
        public System.Nullable<System.DateTime> FixedDueDate {
            get {
                return this.fixedDueDateField;
            }
            set {
                this.fixedDueDateField = value;
                this.RaisePropertyChanged("FixedDueDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedDueDateSpecified {
            get {
                return this.fixedDueDateFieldSpecified;
            }
            set {
                this.fixedDueDateFieldSpecified = value;
                this.RaisePropertyChanged("FixedDueDateSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=49)]
        public System.Nullable<decimal> FixedExchRate {
            get {
                return this.fixedExchRateField;
            }
            set {
                this.fixedExchRateField = value;
                this.RaisePropertyChanged("FixedExchRate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedExchRateSpecified {
            get {
                return this.fixedExchRateFieldSpecified;
            }
            set {
                this.fixedExchRateFieldSpecified = value;
                this.RaisePropertyChanged("FixedExchRateSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public AxdExtType_CustFreightSlipType? FreightSlipType {
            get {
                return this.freightSlipTypeField;
            }
            set {
                this.freightSlipTypeField = value;
                this.RaisePropertyChanged("FreightSlipType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FreightSlipTypeSpecified {
            get {
                return this.freightSlipTypeFieldSpecified;
            }
            set {
                this.freightSlipTypeFieldSpecified = value;
                this.RaisePropertyChanged("FreightSlipTypeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=51)]
        public string FreightZone {
            get {
                return this.freightZoneField;
            }
            set {
                this.freightZoneField = value;
                this.RaisePropertyChanged("FreightZone");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=52)]
        public AxdExtType_PaymentStubInvoiceId? GiroType {
            get {
                return this.giroTypeField;
            }
            set {
                this.giroTypeField = value;
                this.RaisePropertyChanged("GiroType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GiroTypeSpecified {
            get {
                return this.giroTypeFieldSpecified;
            }
            set {
                this.giroTypeFieldSpecified = value;
                this.RaisePropertyChanged("GiroTypeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=53)]
        public AxdExtType_InclTax? InclTax {
            get {
                return this.inclTaxField;
            }
            set {
                this.inclTaxField = value;
                this.RaisePropertyChanged("InclTax");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InclTaxSpecified {
            get {
                return this.inclTaxFieldSpecified;
            }
            set {
                this.inclTaxFieldSpecified = value;
                this.RaisePropertyChanged("InclTaxSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=54)]
        public AxdExtType_InterCompanyAllowIndirectCreation? InterCompanyAllowIndirectCreation {
            get {
                return this.interCompanyAllowIndirectCreationField;
            }
            set {
                this.interCompanyAllowIndirectCreationField = value;
                this.RaisePropertyChanged("InterCompanyAllowIndirectCreation");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyAllowIndirectCreationSpecified {
            get {
                return this.interCompanyAllowIndirectCreationFieldSpecified;
            }
            set {
                this.interCompanyAllowIndirectCreationFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyAllowIndirectCreationSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=55)]
        public AxdExtType_InterCompanyAutoCreateOrders? InterCompanyAutoCreateOrders {
            get {
                return this.interCompanyAutoCreateOrdersField;
            }
            set {
                this.interCompanyAutoCreateOrdersField = value;
                this.RaisePropertyChanged("InterCompanyAutoCreateOrders");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyAutoCreateOrdersSpecified {
            get {
                return this.interCompanyAutoCreateOrdersFieldSpecified;
            }
            set {
                this.interCompanyAutoCreateOrdersFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyAutoCreateOrdersSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=56)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=57)]
        public AxdExtType_InterCompanyDirectDelivery? InterCompanyDirectDelivery {
            get {
                return this.interCompanyDirectDeliveryField;
            }
            set {
                this.interCompanyDirectDeliveryField = value;
                this.RaisePropertyChanged("InterCompanyDirectDelivery");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyDirectDeliverySpecified {
            get {
                return this.interCompanyDirectDeliveryFieldSpecified;
            }
            set {
                this.interCompanyDirectDeliveryFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyDirectDeliverySpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=58)]
        public AxdExtType_InterCompanyDirectDelivery? InterCompanyDirectDeliveryOrig {
            get {
                return this.interCompanyDirectDeliveryOrigField;
            }
            set {
                this.interCompanyDirectDeliveryOrigField = value;
                this.RaisePropertyChanged("InterCompanyDirectDeliveryOrig");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyDirectDeliveryOrigSpecified {
            get {
                return this.interCompanyDirectDeliveryOrigFieldSpecified;
            }
            set {
                this.interCompanyDirectDeliveryOrigFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyDirectDeliveryOrigSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=59)]
        public AxdExtType_InterCompanyCustomer? InterCompanyOrder {
            get {
                return this.interCompanyOrderField;
            }
            set {
                this.interCompanyOrderField = value;
                this.RaisePropertyChanged("InterCompanyOrder");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InterCompanyOrderSpecified {
            get {
                return this.interCompanyOrderFieldSpecified;
            }
            set {
                this.interCompanyOrderFieldSpecified = value;
                this.RaisePropertyChanged("InterCompanyOrderSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=60)]
        public string InterCompanyOriginalCustAccount {
            get {
                return this.interCompanyOriginalCustAccountField;
            }
            set {
                this.interCompanyOriginalCustAccountField = value;
                this.RaisePropertyChanged("InterCompanyOriginalCustAccount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=61)]
        public string InterCompanyOriginalSalesId {
            get {
                return this.interCompanyOriginalSalesIdField;
            }
            set {
                this.interCompanyOriginalSalesIdField = value;
                this.RaisePropertyChanged("InterCompanyOriginalSalesId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=62)]
        public string InterCompanyPurchId {
            get {
                return this.interCompanyPurchIdField;
            }
            set {
                this.interCompanyPurchIdField = value;
                this.RaisePropertyChanged("InterCompanyPurchId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=63)]
        public System.Nullable<decimal> IntrastatAddValue_LV {
            get {
                return this.intrastatAddValue_LVField;
            }
            set {
                this.intrastatAddValue_LVField = value;
                this.RaisePropertyChanged("IntrastatAddValue_LV");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IntrastatAddValue_LVSpecified {
            get {
                return this.intrastatAddValue_LVFieldSpecified;
            }
            set {
                this.intrastatAddValue_LVFieldSpecified = value;
                this.RaisePropertyChanged("IntrastatAddValue_LVSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=64)]
        public System.Nullable<System.DateTime> IntrastatFulfillmentDate_HU {
            get {
                return this.intrastatFulfillmentDate_HUField;
            }
            set {
                this.intrastatFulfillmentDate_HUField = value;
                this.RaisePropertyChanged("IntrastatFulfillmentDate_HU");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=65)]
        public string InventLocationId {
            get {
                return this.inventLocationIdField;
            }
            set {
                this.inventLocationIdField = value;
                this.RaisePropertyChanged("InventLocationId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=66)]
        public string InventSiteId {
            get {
                return this.inventSiteIdField;
            }
            set {
                this.inventSiteIdField = value;
                this.RaisePropertyChanged("InventSiteId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=67)]
        public string InvoiceAccount {
            get {
                return this.invoiceAccountField;
            }
            set {
                this.invoiceAccountField = value;
                this.RaisePropertyChanged("InvoiceAccount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=68)]
        public AxdExtType_LtInvoiceAutoNumbering? InvoiceRegister_LT {
            get {
                return this.invoiceRegister_LTField;
            }
            set {
                this.invoiceRegister_LTField = value;
                this.RaisePropertyChanged("InvoiceRegister_LT");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InvoiceRegister_LTSpecified {
            get {
                return this.invoiceRegister_LTFieldSpecified;
            }
            set {
                this.invoiceRegister_LTFieldSpecified = value;
                this.RaisePropertyChanged("InvoiceRegister_LTSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=69)]
        public AxdExtType_RFIDItemTagging? ItemTagging {
            get {
                return this.itemTaggingField;
            }
            set {
                this.itemTaggingField = value;
                this.RaisePropertyChanged("ItemTagging");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=70)]
        public string LanguageId {
            get {
                return this.languageIdField;
            }
            set {
                this.languageIdField = value;
                this.RaisePropertyChanged("LanguageId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=71)]
        public string LineDisc {
            get {
                return this.lineDiscField;
            }
            set {
                this.lineDiscField = value;
                this.RaisePropertyChanged("LineDisc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=72)]
        public AxdExtType_ListcodeId? Listcode {
            get {
                return this.listcodeField;
            }
            set {
                this.listcodeField = value;
                this.RaisePropertyChanged("Listcode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ListcodeSpecified {
            get {
                return this.listcodeFieldSpecified;
            }
            set {
                this.listcodeFieldSpecified = value;
                this.RaisePropertyChanged("ListcodeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=73)]
        public string MarkupGroup {
            get {
                return this.markupGroupField;
            }
            set {
                this.markupGroupField = value;
                this.RaisePropertyChanged("MarkupGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=74)]
        public System.Nullable<long> MatchingAgreement {
            get {
                return this.matchingAgreementField;
            }
            set {
                this.matchingAgreementField = value;
                this.RaisePropertyChanged("MatchingAgreement");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MatchingAgreementSpecified {
            get {
                return this.matchingAgreementFieldSpecified;
            }
            set {
                this.matchingAgreementFieldSpecified = value;
                this.RaisePropertyChanged("MatchingAgreementSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=75)]
        public AxdExtType_MCROrderStopped? MCROrderStopped {
            get {
                return this.mCROrderStoppedField;
            }
            set {
                this.mCROrderStoppedField = value;
                this.RaisePropertyChanged("MCROrderStopped");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MCROrderStoppedSpecified {
            get {
                return this.mCROrderStoppedFieldSpecified;
            }
            set {
                this.mCROrderStoppedFieldSpecified = value;
                this.RaisePropertyChanged("MCROrderStoppedSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=76)]
        public string MultiLineDisc {
            get {
                return this.multiLineDiscField;
            }
            set {
                this.multiLineDiscField = value;
                this.RaisePropertyChanged("MultiLineDisc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=77)]
        public AxdEnum_NatureOfAssessee_IN? NatureOfAssessee_IN {
            get {
                return this.natureOfAssessee_INField;
            }
            set {
                this.natureOfAssessee_INField = value;
                this.RaisePropertyChanged("NatureOfAssessee_IN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NatureOfAssessee_INSpecified {
            get {
                return this.natureOfAssessee_INFieldSpecified;
            }
            set {
                this.natureOfAssessee_INFieldSpecified = value;
                this.RaisePropertyChanged("NatureOfAssessee_INSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=78)]
        public string NumberSequenceGroup {
            get {
                return this.numberSequenceGroupField;
            }
            set {
                this.numberSequenceGroupField = value;
                this.RaisePropertyChanged("NumberSequenceGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=79)]
        public AxdExtType_OneTimeCustomer? OneTimeCustomer {
            get {
                return this.oneTimeCustomerField;
            }
            set {
                this.oneTimeCustomerField = value;
                this.RaisePropertyChanged("OneTimeCustomer");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OneTimeCustomerSpecified {
            get {
                return this.oneTimeCustomerFieldSpecified;
            }
            set {
                this.oneTimeCustomerFieldSpecified = value;
                this.RaisePropertyChanged("OneTimeCustomerSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=80)]
        public AxdExtType_LtPackingSlipAutoNumbering? PackingSlipRegister_LT {
            get {
                return this.packingSlipRegister_LTField;
            }
            set {
                this.packingSlipRegister_LTField = value;
                this.RaisePropertyChanged("PackingSlipRegister_LT");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PackingSlipRegister_LTSpecified {
            get {
                return this.packingSlipRegister_LTFieldSpecified;
            }
            set {
                this.packingSlipRegister_LTFieldSpecified = value;
                this.RaisePropertyChanged("PackingSlipRegister_LTSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=81)]
        public AxdExtType_RFIDPalletTagging? PalletTagging {
            get {
                return this.palletTaggingField;
            }
            set {
                this.palletTaggingField = value;
                this.RaisePropertyChanged("PalletTagging");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=82)]
        public string Payment {
            get {
                return this.paymentField;
            }
            set {
                this.paymentField = value;
                this.RaisePropertyChanged("Payment");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=83)]
        public string PaymentSched {
            get {
                return this.paymentSchedField;
            }
            set {
                this.paymentSchedField = value;
                this.RaisePropertyChanged("PaymentSched");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=84)]
        public string PaymMode {
            get {
                return this.paymModeField;
            }
            set {
                this.paymModeField = value;
                this.RaisePropertyChanged("PaymMode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=85)]
        public string PaymSpec {
            get {
                return this.paymSpecField;
            }
            set {
                this.paymSpecField = value;
                this.RaisePropertyChanged("PaymSpec");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=86)]
        public AxdExtType_PdsBatchAttribAutoRes? PdsBatchAttribAutoRes {
            get {
                return this.pdsBatchAttribAutoResField;
            }
            set {
                this.pdsBatchAttribAutoResField = value;
                this.RaisePropertyChanged("PdsBatchAttribAutoRes");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=87)]
        public string PdsCustRebateGroupId {
            get {
                return this.pdsCustRebateGroupIdField;
            }
            set {
                this.pdsCustRebateGroupIdField = value;
                this.RaisePropertyChanged("PdsCustRebateGroupId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=88)]
        public string PdsRebateProgramTMAGroup {
            get {
                return this.pdsRebateProgramTMAGroupField;
            }
            set {
                this.pdsRebateProgramTMAGroupField = value;
                this.RaisePropertyChanged("PdsRebateProgramTMAGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=89)]
        public string Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
                this.RaisePropertyChanged("Port");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=90)]
        public string PostingProfile {
            get {
                return this.postingProfileField;
            }
            set {
                this.postingProfileField = value;
                this.RaisePropertyChanged("PostingProfile");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=91)]
        public string PriceGroupId {
            get {
                return this.priceGroupIdField;
            }
            set {
                this.priceGroupIdField = value;
                this.RaisePropertyChanged("PriceGroupId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=92)]
        public string ProjId {
            get {
                return this.projIdField;
            }
            set {
                this.projIdField = value;
                this.RaisePropertyChanged("ProjId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=93)]
        public string PurchId {
            get {
                return this.purchIdField;
            }
            set {
                this.purchIdField = value;
                this.RaisePropertyChanged("PurchId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=94)]
        public string PurchOrderFormNum {
            get {
                return this.purchOrderFormNumField;
            }
            set {
                this.purchOrderFormNumField = value;
                this.RaisePropertyChanged("PurchOrderFormNum");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=95)]
        public string QuotationId {
            get {
                return this.quotationIdField;
            }
            set {
                this.quotationIdField = value;
                this.RaisePropertyChanged("QuotationId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=96)]
        public System.Nullable<System.DateTime> ReceiptDateConfirmed {
            get {
                return this.receiptDateConfirmedField;
            }
            set {
                this.receiptDateConfirmedField = value;
                this.RaisePropertyChanged("ReceiptDateConfirmed");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=97)]
        public System.DateTime ReceiptDateRequested {
            get {
                return this.receiptDateRequestedField;
            }
            set {
                this.receiptDateRequestedField = value;
                this.RaisePropertyChanged("ReceiptDateRequested");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=98)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=99)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=100)]
        public AxdEnum_WHSReleaseStatus? ReleaseStatus {
            get {
                return this.releaseStatusField;
            }
            set {
                this.releaseStatusField = value;
                this.RaisePropertyChanged("ReleaseStatus");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReleaseStatusSpecified {
            get {
                return this.releaseStatusFieldSpecified;
            }
            set {
                this.releaseStatusFieldSpecified = value;
                this.RaisePropertyChanged("ReleaseStatusSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=101)]
        public AxdEnum_ItemReservation? Reservation {
            get {
                return this.reservationField;
            }
            set {
                this.reservationField = value;
                this.RaisePropertyChanged("Reservation");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=102)]
        public System.Nullable<System.DateTime> ReturnDeadline {
            get {
                return this.returnDeadlineField;
            }
            set {
                this.returnDeadlineField = value;
                this.RaisePropertyChanged("ReturnDeadline");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnDeadlineSpecified {
            get {
                return this.returnDeadlineFieldSpecified;
            }
            set {
                this.returnDeadlineFieldSpecified = value;
                this.RaisePropertyChanged("ReturnDeadlineSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=103)]
        public string ReturnItemNum {
            get {
                return this.returnItemNumField;
            }
            set {
                this.returnItemNumField = value;
                this.RaisePropertyChanged("ReturnItemNum");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=104)]
        public string ReturnReasonCodeId {
            get {
                return this.returnReasonCodeIdField;
            }
            set {
                this.returnReasonCodeIdField = value;
                this.RaisePropertyChanged("ReturnReasonCodeId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=105)]
        public AxdExtType_ReturnReplacementCreated? ReturnReplacementCreated {
            get {
                return this.returnReplacementCreatedField;
            }
            set {
                this.returnReplacementCreatedField = value;
                this.RaisePropertyChanged("ReturnReplacementCreated");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnReplacementCreatedSpecified {
            get {
                return this.returnReplacementCreatedFieldSpecified;
            }
            set {
                this.returnReplacementCreatedFieldSpecified = value;
                this.RaisePropertyChanged("ReturnReplacementCreatedSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=106)]
        public string ReturnReplacementId {
            get {
                return this.returnReplacementIdField;
            }
            set {
                this.returnReplacementIdField = value;
                this.RaisePropertyChanged("ReturnReplacementId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=107)]
        public AxdEnum_ReturnStatusHeader? ReturnStatus {
            get {
                return this.returnStatusField;
            }
            set {
                this.returnStatusField = value;
                this.RaisePropertyChanged("ReturnStatus");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=108)]
        public string SalesGroup {
            get {
                return this.salesGroupField;
            }
            set {
                this.salesGroupField = value;
                this.RaisePropertyChanged("SalesGroup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=109)]
        public string SalesId {
            get {
                return this.salesIdField;
            }
            set {
                this.salesIdField = value;
                this.RaisePropertyChanged("SalesId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=110)]
        public string SalesName {
            get {
                return this.salesNameField;
            }
            set {
                this.salesNameField = value;
                this.RaisePropertyChanged("SalesName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=111)]
        public string SalesOriginId {
            get {
                return this.salesOriginIdField;
            }
            set {
                this.salesOriginIdField = value;
                this.RaisePropertyChanged("SalesOriginId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=112)]
        public string SalesPoolId {
            get {
                return this.salesPoolIdField;
            }
            set {
                this.salesPoolIdField = value;
                this.RaisePropertyChanged("SalesPoolId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=113)]
        public AxdEnum_SalesStatus? SalesStatus {
            get {
                return this.salesStatusField;
            }
            set {
                this.salesStatusField = value;
                this.RaisePropertyChanged("SalesStatus");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=114)]
        public AxdEnum_SalesType? SalesType {
            get {
                return this.salesTypeField;
            }
            set {
                this.salesTypeField = value;
                this.RaisePropertyChanged("SalesType");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=115)]
        public string SalesUnitId {
            get {
                return this.salesUnitIdField;
            }
            set {
                this.salesUnitIdField = value;
                this.RaisePropertyChanged("SalesUnitId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=116)]
        public AxdExtType_SalesSettlementType? SettleVoucher {
            get {
                return this.settleVoucherField;
            }
            set {
                this.settleVoucherField = value;
                this.RaisePropertyChanged("SettleVoucher");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SettleVoucherSpecified {
            get {
                return this.settleVoucherFieldSpecified;
            }
            set {
                this.settleVoucherFieldSpecified = value;
                this.RaisePropertyChanged("SettleVoucherSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=117)]
        public string ShipCarrierAccount {
            get {
                return this.shipCarrierAccountField;
            }
            set {
                this.shipCarrierAccountField = value;
                this.RaisePropertyChanged("ShipCarrierAccount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=118)]
        public string ShipCarrierAccountCode {
            get {
                return this.shipCarrierAccountCodeField;
            }
            set {
                this.shipCarrierAccountCodeField = value;
                this.RaisePropertyChanged("ShipCarrierAccountCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=119)]
        public AxdExtType_ShipCarrierBlindShipment? ShipCarrierBlindShipment {
            get {
                return this.shipCarrierBlindShipmentField;
            }
            set {
                this.shipCarrierBlindShipmentField = value;
                this.RaisePropertyChanged("ShipCarrierBlindShipment");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShipCarrierBlindShipmentSpecified {
            get {
                return this.shipCarrierBlindShipmentFieldSpecified;
            }
            set {
                this.shipCarrierBlindShipmentFieldSpecified = value;
                this.RaisePropertyChanged("ShipCarrierBlindShipmentSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=120)]
        public string ShipCarrierDeliveryContact {
            get {
                return this.shipCarrierDeliveryContactField;
            }
            set {
                this.shipCarrierDeliveryContactField = value;
                this.RaisePropertyChanged("ShipCarrierDeliveryContact");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=121)]
        public AxdEnum_ShipCarrierDlvType? ShipCarrierDlvType {
            get {
                return this.shipCarrierDlvTypeField;
            }
            set {
                this.shipCarrierDlvTypeField = value;
                this.RaisePropertyChanged("ShipCarrierDlvType");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=122)]
        public AxdExtType_ShipCarrierExpeditedShipment? ShipCarrierExpeditedShipment {
            get {
                return this.shipCarrierExpeditedShipmentField;
            }
            set {
                this.shipCarrierExpeditedShipmentField = value;
                this.RaisePropertyChanged("ShipCarrierExpeditedShipment");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShipCarrierExpeditedShipmentSpecified {
            get {
                return this.shipCarrierExpeditedShipmentFieldSpecified;
            }
            set {
                this.shipCarrierExpeditedShipmentFieldSpecified = value;
                this.RaisePropertyChanged("ShipCarrierExpeditedShipmentSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=123)]
        public AxdExtType_ShipCarrierFuelSurcharge? ShipCarrierFuelSurcharge {
            get {
                return this.shipCarrierFuelSurchargeField;
            }
            set {
                this.shipCarrierFuelSurchargeField = value;
                this.RaisePropertyChanged("ShipCarrierFuelSurcharge");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShipCarrierFuelSurchargeSpecified {
            get {
                return this.shipCarrierFuelSurchargeFieldSpecified;
            }
            set {
                this.shipCarrierFuelSurchargeFieldSpecified = value;
                this.RaisePropertyChanged("ShipCarrierFuelSurchargeSpecified");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=127)]
        public AxdExtType_ShipCarrierResidentialDest? ShipCarrierResidential {
            get {
                return this.shipCarrierResidentialField;
            }
            set {
                this.shipCarrierResidentialField = value;
                this.RaisePropertyChanged("ShipCarrierResidential");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShipCarrierResidentialSpecified {
            get {
                return this.shipCarrierResidentialFieldSpecified;
            }
            set {
                this.shipCarrierResidentialFieldSpecified = value;
                this.RaisePropertyChanged("ShipCarrierResidentialSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=128)]
        public System.Nullable<System.DateTime> ShippingDateConfirmed {
            get {
                return this.shippingDateConfirmedField;
            }
            set {
                this.shippingDateConfirmedField = value;
                this.RaisePropertyChanged("ShippingDateConfirmed");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", IsNullable=true, Order=129)]
        public System.Nullable<System.DateTime> ShippingDateRequested {
            get {
                return this.shippingDateRequestedField;
            }
            set {
                this.shippingDateRequestedField = value;
                this.RaisePropertyChanged("ShippingDateRequested");
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=130)]
        public string smmCampaignId {
            get {
                return this.smmCampaignIdField;
            }
            set {
                this.smmCampaignIdField = value;
                this.RaisePropertyChanged("smmCampaignId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=131)]
        public System.Nullable<decimal> smmSalesAmountTotal {
            get {
                return this.smmSalesAmountTotalField;
            }
            set {
                this.smmSalesAmountTotalField = value;
                this.RaisePropertyChanged("smmSalesAmountTotal");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool smmSalesAmountTotalSpecified {
            get {
                return this.smmSalesAmountTotalFieldSpecified;
            }
            set {
                this.smmSalesAmountTotalFieldSpecified = value;
                this.RaisePropertyChanged("smmSalesAmountTotalSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=132)]
        public string StatProcId {
            get {
                return this.statProcIdField;
            }
            set {
                this.statProcIdField = value;
                this.RaisePropertyChanged("StatProcId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=133)]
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=134)]
        public string TaxPeriodPaymentCode_PL {
            get {
                return this.taxPeriodPaymentCode_PLField;
            }
            set {
                this.taxPeriodPaymentCode_PLField = value;
                this.RaisePropertyChanged("TaxPeriodPaymentCode_PL");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=135)]
        public string TCSGroup_IN {
            get {
                return this.tCSGroup_INField;
            }
            set {
                this.tCSGroup_INField = value;
                this.RaisePropertyChanged("TCSGroup_IN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=136)]
        public string TDSGroup_IN {
            get {
                return this.tDSGroup_INField;
            }
            set {
                this.tDSGroup_INField = value;
                this.RaisePropertyChanged("TDSGroup_IN");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=137)]
        public System.Nullable<decimal> TotalBalance {
            get {
                return this.totalBalanceField;
            }
            set {
                this.totalBalanceField = value;
                this.RaisePropertyChanged("TotalBalance");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalBalanceSpecified {
            get {
                return this.totalBalanceFieldSpecified;
            }
            set {
                this.totalBalanceFieldSpecified = value;
                this.RaisePropertyChanged("TotalBalanceSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=138)]
        public System.Nullable<decimal> TotalCashDiscount {
            get {
                return this.totalCashDiscountField;
            }
            set {
                this.totalCashDiscountField = value;
                this.RaisePropertyChanged("TotalCashDiscount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalCashDiscountSpecified {
            get {
                return this.totalCashDiscountFieldSpecified;
            }
            set {
                this.totalCashDiscountFieldSpecified = value;
                this.RaisePropertyChanged("TotalCashDiscountSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=139)]
        public System.Nullable<decimal> TotalInvoice {
            get {
                return this.totalInvoiceField;
            }
            set {
                this.totalInvoiceField = value;
                this.RaisePropertyChanged("TotalInvoice");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalInvoiceSpecified {
            get {
                return this.totalInvoiceFieldSpecified;
            }
            set {
                this.totalInvoiceFieldSpecified = value;
                this.RaisePropertyChanged("TotalInvoiceSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=140)]
        public System.Nullable<decimal> TotalMiscCharges {
            get {
                return this.totalMiscChargesField;
            }
            set {
                this.totalMiscChargesField = value;
                this.RaisePropertyChanged("TotalMiscCharges");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalMiscChargesSpecified {
            get {
                return this.totalMiscChargesFieldSpecified;
            }
            set {
                this.totalMiscChargesFieldSpecified = value;
                this.RaisePropertyChanged("TotalMiscChargesSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=141)]
        public System.Nullable<decimal> TotalSalesTax {
            get {
                return this.totalSalesTaxField;
            }
            set {
                this.totalSalesTaxField = value;
                this.RaisePropertyChanged("TotalSalesTax");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TotalSalesTaxSpecified {
            get {
                return this.totalSalesTaxFieldSpecified;
            }
            set {
                this.totalSalesTaxFieldSpecified = value;
                this.RaisePropertyChanged("TotalSalesTaxSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=142)]
        public string TransactionCode {
            get {
                return this.transactionCodeField;
            }
            set {
                this.transactionCodeField = value;
                this.RaisePropertyChanged("TransactionCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=143)]
        public string Transport {
            get {
                return this.transportField;
            }
            set {
                this.transportField = value;
                this.RaisePropertyChanged("Transport");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=144)]
        public AxdExtType_UnitedVATInvoice_LT? UnitedVATInvoice_LT {
            get {
                return this.unitedVATInvoice_LTField;
            }
            set {
                this.unitedVATInvoice_LTField = value;
                this.RaisePropertyChanged("UnitedVATInvoice_LT");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnitedVATInvoice_LTSpecified {
            get {
                return this.unitedVATInvoice_LTFieldSpecified;
            }
            set {
                this.unitedVATInvoice_LTFieldSpecified = value;
                this.RaisePropertyChanged("UnitedVATInvoice_LTSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=145)]
        public string URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
                this.RaisePropertyChanged("URL");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=146)]
        public string VATNum {
            get {
                return this.vATNumField;
            }
            set {
                this.vATNumField = value;
                this.RaisePropertyChanged("VATNum");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=147)]
        public string WorkerSalesResponsible {
            get {
                return this.workerSalesResponsibleField;
            }
            set {
                this.workerSalesResponsibleField = value;
                this.RaisePropertyChanged("WorkerSalesResponsible");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=148)]
        public string WorkerSalesTaker {
            get {
                return this.workerSalesTakerField;
            }
            set {
                this.workerSalesTakerField = value;
                this.RaisePropertyChanged("WorkerSalesTaker");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=149)]
        public string WorkerSalesTakerPersonnelNumber {
            get {
                return this.workerSalesTakerPersonnelNumberField;
            }
            set {
                this.workerSalesTakerPersonnelNumberField = value;
                this.RaisePropertyChanged("WorkerSalesTakerPersonnelNumber");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TableDlvAddr", Order=150)]
        public AxdEntity_TableDlvAddr[] TableDlvAddr {
            get {
                return this.tableDlvAddrField;
            }
            set {
                this.tableDlvAddrField = value;
                this.RaisePropertyChanged("TableDlvAddr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TableCarrierAddr", Order=151)]
        public AxdEntity_TableCarrierAddr[] TableCarrierAddr {
            get {
                return this.tableCarrierAddrField;
            }
            set {
                this.tableCarrierAddrField = value;
                this.RaisePropertyChanged("TableCarrierAddr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SalesLine", Order=152)]
        public AxdEntity_SalesLine[] SalesLine {
            get {
                return this.salesLineField;
            }
            set {
                this.salesLineField = value;
                this.RaisePropertyChanged("SalesLine");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DocuRefHeader", Order=153)]
        public AxdEntity_DocuRefHeader2[] DocuRefHeader {
            get {
                return this.docuRefHeaderField;
            }
            set {
                this.docuRefHeaderField = value;
                this.RaisePropertyChanged("DocuRefHeader");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MarkupTransHeader", Order=154)]
        public AxdEntity_MarkupTransHeader[] MarkupTransHeader {
            get {
                return this.markupTransHeaderField;
            }
            set {
                this.markupTransHeaderField = value;
                this.RaisePropertyChanged("MarkupTransHeader");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CreditCardAuthTrans", Order=155)]
        public AxdEntity_CreditCardAuthTrans[] CreditCardAuthTrans {
            get {
                return this.creditCardAuthTransField;
            }
            set {
                this.creditCardAuthTransField = value;
                this.RaisePropertyChanged("CreditCardAuthTrans");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TaxServiceTariffHeader", Order=156)]
        public AxdEntity_TaxServiceTariffHeader[] TaxServiceTariffHeader {
            get {
                return this.taxServiceTariffHeaderField;
            }
            set {
                this.taxServiceTariffHeaderField = value;
                this.RaisePropertyChanged("TaxServiceTariffHeader");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SalesTable_RU", Order=157)]
        public AxdEntity_SalesTable_RU[] SalesTable_RU {
            get {
                return this.salesTable_RUField;
            }
            set {
                this.salesTable_RUField = value;
                this.RaisePropertyChanged("SalesTable_RU");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SalesTable_BR", Order=158)]
        public AxdEntity_SalesTable_BR[] SalesTable_BR {
            get {
                return this.salesTable_BRField;
            }
            set {
                this.salesTable_BRField = value;
                this.RaisePropertyChanged("SalesTable_BR");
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
        }
    }
}
