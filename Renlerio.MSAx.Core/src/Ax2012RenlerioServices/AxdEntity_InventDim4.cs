using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
// The SalesOrder document's AxdEntity_InventDim entity, the same table as the SalesQuotation copy in
// AxdEntity_InventDim5.cs, as svcutil writes it from the SalesOrder schema.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="AxdEntity_InventDim", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
    public class AxdEntity_InventDim4 : object, INotifyPropertyChanged {
        private string configIdField;

        private string inventBatchIdField;

        private string inventColorIdField;

        private string inventDimIdField;

        private string inventGTDId_RUField;

        private string inventLocationIdField;

        private string inventOwnerId_RUField;

        private string inventProfileId_RUField;

        private string inventSerialIdField;

        private string inventSiteIdField;

        private string inventSizeIdField;

        private string inventStatusIdField;

        private string inventStyleIdField;

        private string licensePlateIdField;

        private System.Nullable<long> recIdField;

        private bool recIdFieldSpecified;

        private System.Nullable<int> recVersionField;

        private bool recVersionFieldSpecified;

        private string wMSLocationIdField;

        private string wMSPalletIdField;

        private string classField;

        private AxdEnum_AxdEntityAction actionField;

        private bool actionFieldSpecified;
        
        public AxdEntity_InventDim4() {
            this.classField = "entity";
        }
        
        [XmlElementAttribute(IsNullable=true, Order=0)]
        public string ConfigId {
            get {
                return this.configIdField;
            }
            set {
                this.configIdField = value;
                this.RaisePropertyChanged("ConfigId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=1)]
        public string InventBatchId {
            get {
                return this.inventBatchIdField;
            }
            set {
                this.inventBatchIdField = value;
                this.RaisePropertyChanged("InventBatchId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=2)]
        public string InventColorId {
            get {
                return this.inventColorIdField;
            }
            set {
                this.inventColorIdField = value;
                this.RaisePropertyChanged("InventColorId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=3)]
        public string InventDimId {
            get {
                return this.inventDimIdField;
            }
            set {
                this.inventDimIdField = value;
                this.RaisePropertyChanged("InventDimId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=4)]
        public string InventGTDId_RU {
            get {
                return this.inventGTDId_RUField;
            }
            set {
                this.inventGTDId_RUField = value;
                this.RaisePropertyChanged("InventGTDId_RU");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=5)]
        public string InventLocationId {
            get {
                return this.inventLocationIdField;
            }
            set {
                this.inventLocationIdField = value;
                this.RaisePropertyChanged("InventLocationId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=6)]
        public string InventOwnerId_RU {
            get {
                return this.inventOwnerId_RUField;
            }
            set {
                this.inventOwnerId_RUField = value;
                this.RaisePropertyChanged("InventOwnerId_RU");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=7)]
        public string InventProfileId_RU {
            get {
                return this.inventProfileId_RUField;
            }
            set {
                this.inventProfileId_RUField = value;
                this.RaisePropertyChanged("InventProfileId_RU");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=8)]
        public string InventSerialId {
            get {
                return this.inventSerialIdField;
            }
            set {
                this.inventSerialIdField = value;
                this.RaisePropertyChanged("InventSerialId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=9)]
        public string InventSiteId {
            get {
                return this.inventSiteIdField;
            }
            set {
                this.inventSiteIdField = value;
                this.RaisePropertyChanged("InventSiteId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=10)]
        public string InventSizeId {
            get {
                return this.inventSizeIdField;
            }
            set {
                this.inventSizeIdField = value;
                this.RaisePropertyChanged("InventSizeId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=11)]
        public string InventStatusId {
            get {
                return this.inventStatusIdField;
            }
            set {
                this.inventStatusIdField = value;
                this.RaisePropertyChanged("InventStatusId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=12)]
        public string InventStyleId {
            get {
                return this.inventStyleIdField;
            }
            set {
                this.inventStyleIdField = value;
                this.RaisePropertyChanged("InventStyleId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=13)]
        public string LicensePlateId {
            get {
                return this.licensePlateIdField;
            }
            set {
                this.licensePlateIdField = value;
                this.RaisePropertyChanged("LicensePlateId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<long> RecId {
            get {
                return this.recIdField;
            }
            set {
                this.recIdField = value;
                this.RaisePropertyChanged("RecId");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool RecIdSpecified {
            get {
                return this.recIdFieldSpecified;
            }
            set {
                this.recIdFieldSpecified = value;
                this.RaisePropertyChanged("RecIdSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=15)]
        public System.Nullable<int> RecVersion {
            get {
                return this.recVersionField;
            }
            set {
                this.recVersionField = value;
                this.RaisePropertyChanged("RecVersion");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool RecVersionSpecified {
            get {
                return this.recVersionFieldSpecified;
            }
            set {
                this.recVersionFieldSpecified = value;
                this.RaisePropertyChanged("RecVersionSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=16)]
        public string WMSLocationId {
            get {
                return this.wMSLocationIdField;
            }
            set {
                this.wMSLocationIdField = value;
                this.RaisePropertyChanged("WMSLocationId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=17)]
        public string WMSPalletId {
            get {
                return this.wMSPalletIdField;
            }
            set {
                this.wMSPalletIdField = value;
                this.RaisePropertyChanged("WMSPalletId");
            }
        }
        
        [XmlAttributeAttribute()]
        public string @class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
                this.RaisePropertyChanged("class");
            }
        }
        
        [XmlAttributeAttribute()]
        public AxdEnum_AxdEntityAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
                this.RaisePropertyChanged("action");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool actionSpecified {
            get {
                return this.actionFieldSpecified;
            }
            set {
                this.actionFieldSpecified = value;
                this.RaisePropertyChanged("actionSpecified");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
