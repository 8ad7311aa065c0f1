using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
// The SalesOrder document's AxdEntity_LineCarrierAddr entity, the same table as the SalesQuotation copy in
// AxdEntity_LineDlvAddr1.cs, as svcutil writes it from the SalesOrder schema.
namespace Renlerio.MSAx.Core.Ax2012RenlerioServices {
    
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="AxdEntity_LineCarrierAddr", Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/SalesOrder")]
    public class AxdEntity_LineCarrierAddr : object, INotifyPropertyChanged {
        
        private System.Nullable<long> _RecId_LogisticsPostalAddressField;
        
        private bool _RecId_LogisticsPostalAddressFieldSpecified;
        
        private System.Nullable<int> _recVersion_LogisticsPostalAddressField;
        
        private bool _recVersion_LogisticsPostalAddressFieldSpecified;
        
        private string addressField;
        
        private string apartment_RUField;
        
        private string building_RUField;
        
        private string buildingComplimentField;
        
        private string cityField;
        
        private System.Nullable<long> cityRecIdField;
        
        private bool cityRecIdFieldSpecified;
        
        private string countryCurrencyCodeField;
        
        private string countryRegionIdField;
        
        private string countyField;
        
        private System.Nullable<long> districtField;
        
        private bool districtFieldSpecified;
        
        private string districtNameField;
        
        private System.Nullable<long> flatId_RUField;
        
        private bool flatId_RUFieldSpecified;
        
        private System.Nullable<long> houseId_RUField;
        
        private bool houseId_RUFieldSpecified;
        
        private string iSOcodeField;
        
        private System.Nullable<AxdExtType_LogisticsIsPrivate> isPrivateField;
        
        private bool isPrivateFieldSpecified;
        
        private System.Nullable<decimal> latitudeField;
        
        private bool latitudeFieldSpecified;
        
        private string locationField;
        
        private string locationNameField;
        
        private System.Nullable<decimal> longitudeField;
        
        private bool longitudeFieldSpecified;
        
        private System.Nullable<long> postalAddressField;
        
        private bool postalAddressFieldSpecified;
        
        private System.Nullable<long> postalAddressRecIdField;
        
        private bool postalAddressRecIdFieldSpecified;
        
        private string postBoxField;
        
        private string privateForPartyField;
        
        private System.Nullable<long> recIdField;
        
        private bool recIdFieldSpecified;
        
        private System.Nullable<int> recVersionField;
        
        private bool recVersionFieldSpecified;
        
        private string stateField;
        
        private string streetField;
        
        private System.Nullable<long> streetId_RUField;
        
        private bool streetId_RUFieldSpecified;
        
        private string streetNumberField;

        private System.Nullable<AxdEnum_Timezone> timeZoneField;
        
        private bool timeZoneFieldSpecified;

        private AxdExtType_EffectiveDateTime validFromField;

        private AxdExtType_ExpirationDateTime validToField;

        private string zipCodeField;

        private string classField;

        private AxdEnum_AxdEntityAction actionField;

        private bool actionFieldSpecified;
        
        public AxdEntity_LineCarrierAddr() {
            this.classField = "entity";
        }
        
        [XmlElementAttribute(IsNullable=true, Order=0)]
        public System.Nullable<long> _RecId_LogisticsPostalAddress {
            get {
                return this._RecId_LogisticsPostalAddressField;
            }
            set {
                this._RecId_LogisticsPostalAddressField = value;
                this.RaisePropertyChanged("_RecId_LogisticsPostalAddress");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool _RecId_LogisticsPostalAddressSpecified {
            get {
                return this._RecId_LogisticsPostalAddressFieldSpecified;
            }
            set {
                this._RecId_LogisticsPostalAddressFieldSpecified = value;
                this.RaisePropertyChanged("_RecId_LogisticsPostalAddressSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<int> _recVersion_LogisticsPostalAddress {
            get {
                return this._recVersion_LogisticsPostalAddressField;
            }
            set {
                this._recVersion_LogisticsPostalAddressField = value;
                this.RaisePropertyChanged("_recVersion_LogisticsPostalAddress");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool _recVersion_LogisticsPostalAddressSpecified {
            get {
                return this._recVersion_LogisticsPostalAddressFieldSpecified;
            }
            set {
                this._recVersion_LogisticsPostalAddressFieldSpecified = value;
                this.RaisePropertyChanged("_recVersion_LogisticsPostalAddressSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=2)]
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("Address");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=3)]
        public string Apartment_RU {
            get {
                return this.apartment_RUField;
            }
            set {
                this.apartment_RUField = value;
                this.RaisePropertyChanged("Apartment_RU");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=4)]
        public string Building_RU {
            get {
                return this.building_RUField;
            }
            set {
                this.building_RUField = value;
                this.RaisePropertyChanged("Building_RU");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=5)]
        public string BuildingCompliment {
            get {
                return this.buildingComplimentField;
            }
            set {
                this.buildingComplimentField = value;
                this.RaisePropertyChanged("BuildingCompliment");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=6)]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
                this.RaisePropertyChanged("City");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<long> CityRecId {
            get {
                return this.cityRecIdField;
            }
            set {
                this.cityRecIdField = value;
                this.RaisePropertyChanged("CityRecId");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool CityRecIdSpecified {
            get {
                return this.cityRecIdFieldSpecified;
            }
            set {
                this.cityRecIdFieldSpecified = value;
                this.RaisePropertyChanged("CityRecIdSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=8)]
        public string CountryCurrencyCode {
            get {
                return this.countryCurrencyCodeField;
            }
            set {
                this.countryCurrencyCodeField = value;
                this.RaisePropertyChanged("CountryCurrencyCode");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=9)]
        public string CountryRegionId {
            get {
                return this.countryRegionIdField;
            }
            set {
                this.countryRegionIdField = value;
                this.RaisePropertyChanged("CountryRegionId");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=10)]
        public string County {
            get {
                return this.countyField;
            }
            set {
                this.countyField = value;
                this.RaisePropertyChanged("County");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=11)]
        public System.Nullable<long> District {
            get {
                return this.districtField;
            }
            set {
                this.districtField = value;
                this.RaisePropertyChanged("District");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool DistrictSpecified {
            get {
                return this.districtFieldSpecified;
            }
            set {
                this.districtFieldSpecified = value;
                this.RaisePropertyChanged("DistrictSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=12)]
        public string DistrictName {
            get {
                return this.districtNameField;
            }
            set {
                this.districtNameField = value;
                this.RaisePropertyChanged("DistrictName");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=13)]
        public System.Nullable<long> FlatId_RU {
            get {
                return this.flatId_RUField;
            }
            set {
                this.flatId_RUField = value;
                this.RaisePropertyChanged("FlatId_RU");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool FlatId_RUSpecified {
            get {
                return this.flatId_RUFieldSpecified;
            }
            set {
                this.flatId_RUFieldSpecified = value;
                this.RaisePropertyChanged("FlatId_RUSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<long> HouseId_RU {
            get {
                return this.houseId_RUField;
            }
            set {
                this.houseId_RUField = value;
                this.RaisePropertyChanged("HouseId_RU");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool HouseId_RUSpecified {
            get {
                return this.houseId_RUFieldSpecified;
            }
            set {
                this.houseId_RUFieldSpecified = value;
                this.RaisePropertyChanged("HouseId_RUSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=15)]
        public string ISOcode {
            get {
                return this.iSOcodeField;
            }
            set {
                this.iSOcodeField = value;
                this.RaisePropertyChanged("ISOcode");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=16)]
        public System.Nullable<AxdExtType_LogisticsIsPrivate> IsPrivate {
            get {
                return this.isPrivateField;
            }
            set {
                this.isPrivateField = value;
                this.RaisePropertyChanged("IsPrivate");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool IsPrivateSpecified {
            get {
                return this.isPrivateFieldSpecified;
            }
            set {
                this.isPrivateFieldSpecified = value;
                this.RaisePropertyChanged("IsPrivateSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=17)]
        public System.Nullable<decimal> Latitude {
            get {
                return this.latitudeField;
            }
            set {
                this.latitudeField = value;
                this.RaisePropertyChanged("Latitude");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LatitudeSpecified {
            get {
                return this.latitudeFieldSpecified;
            }
            set {
                this.latitudeFieldSpecified = value;
                this.RaisePropertyChanged("LatitudeSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=18)]
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
                this.RaisePropertyChanged("Location");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=19)]
        public string LocationName {
            get {
                return this.locationNameField;
            }
            set {
                this.locationNameField = value;
                this.RaisePropertyChanged("LocationName");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<decimal> Longitude {
            get {
                return this.longitudeField;
            }
            set {
                this.longitudeField = value;
                this.RaisePropertyChanged("Longitude");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool LongitudeSpecified {
            get {
                return this.longitudeFieldSpecified;
            }
            set {
                this.longitudeFieldSpecified = value;
                this.RaisePropertyChanged("LongitudeSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<long> PostalAddress {
            get {
                return this.postalAddressField;
            }
            set {
                this.postalAddressField = value;
                this.RaisePropertyChanged("PostalAddress");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool PostalAddressSpecified {
            get {
                return this.postalAddressFieldSpecified;
            }
            set {
                this.postalAddressFieldSpecified = value;
                this.RaisePropertyChanged("PostalAddressSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<long> PostalAddressRecId {
            get {
                return this.postalAddressRecIdField;
            }
            set {
                this.postalAddressRecIdField = value;
                this.RaisePropertyChanged("PostalAddressRecId");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool PostalAddressRecIdSpecified {
            get {
                return this.postalAddressRecIdFieldSpecified;
            }
            set {
                this.postalAddressRecIdFieldSpecified = value;
                this.RaisePropertyChanged("PostalAddressRecIdSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=23)]
        public string PostBox {
            get {
                return this.postBoxField;
            }
            set {
                this.postBoxField = value;
                this.RaisePropertyChanged("PostBox");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=24)]
        public string PrivateForParty {
            get {
                return this.privateForPartyField;
            }
            set {
                this.privateForPartyField = value;
                this.RaisePropertyChanged("PrivateForParty");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=25)]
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
        
        [XmlElementAttribute(IsNullable=true, Order=26)]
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
        
        [XmlElementAttribute(IsNullable=true, Order=27)]
        public string State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
                this.RaisePropertyChanged("State");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=28)]
        public string Street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
                this.RaisePropertyChanged("Street");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=29)]
        public System.Nullable<long> StreetId_RU {
            get {
                return this.streetId_RUField;
            }
            set {
                this.streetId_RUField = value;
                this.RaisePropertyChanged("StreetId_RU");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool StreetId_RUSpecified {
            get {
                return this.streetId_RUFieldSpecified;
            }
            set {
                this.streetId_RUFieldSpecified = value;
                this.RaisePropertyChanged("StreetId_RUSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=30)]
        public string StreetNumber {
            get {
                return this.streetNumberField;
            }
            set {
                this.streetNumberField = value;
                this.RaisePropertyChanged("StreetNumber");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=31)]
        public System.Nullable<AxdEnum_Timezone> TimeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
                this.RaisePropertyChanged("TimeZone");
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool TimeZoneSpecified {
            get {
                return this.timeZoneFieldSpecified;
            }
            set {
                this.timeZoneFieldSpecified = value;
                this.RaisePropertyChanged("TimeZoneSpecified");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=32)]
        public AxdExtType_EffectiveDateTime ValidFrom {
            get {
                return this.validFromField;
            }
            set {
                this.validFromField = value;
                this.RaisePropertyChanged("ValidFrom");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=33)]
        public AxdExtType_ExpirationDateTime ValidTo {
            get {
                return this.validToField;
            }
            set {
                this.validToField = value;
                this.RaisePropertyChanged("ValidTo");
            }
        }
        
        [XmlElementAttribute(IsNullable=true, Order=34)]
        public string ZipCode {
            get {
                return this.zipCodeField;
            }
            set {
                this.zipCodeField = value;
                this.RaisePropertyChanged("ZipCode");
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
