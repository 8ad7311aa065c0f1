/*
 * Defines NetSuite enums for configurable record types, mappable object types and API versions.
 * Most members carry XmlEnum text, so XML stores strings such as "Sales Quote" or "Ns2015.2"
 * rather than member names, and that text must stay stable. The version enum also keeps older
 * spellings as aliases that share a value with a current member.
 */
namespace Renlerio.MPC.Common.Integration.NetSuite
{
    using System.Xml.Serialization;

    public enum NsConfigurableType
    {
        /// <summary>
        /// Unknown is 0, so an unset field or default(NsConfigurableType) reads as Unknown; it has
        /// no XmlEnum, so XML writes the plain name Unknown.
        /// </summary>
        Unknown,
        [XmlEnum ("Sales Quote")]
        SalesQuotation,
        [XmlEnum ("Sales Quotation Lines")]
        SalesQuotationLines,
        [XmlEnum ("Sales Order")]
        SalesOrder,
        [XmlEnum ("Sales Order Lines")]
        SalesOrderLines,
        [XmlEnum ("Customer")]
        Customer,
        [XmlEnum ("Product")]
        Product,
        [XmlEnum ("Bill of Materials")]
        Bom,
        [XmlEnum ("Route")]
        Route,
        [XmlEnum("Estimate")]
        Estimate,
        [XmlEnum("Opportunity")]
        Opportunity
    }

    public enum NsMappableObjectType
    {
        /// <summary>
        /// Also 0, so an unset NsMappableObjectType is Unknown.
        /// </summary>
        Unknown,

        SalesOrder,
        SalesOrderLines,
        SalesQuotation,
        SalesQuotationLines,
        Product,
        ItemUnitOfMeasure
    }

    /// <summary>
    /// Member order is not release order. Values run from Ns2012_2 = 1 through Ns2020_1 = 16, then
    /// from NetSuite2008_2 = 17 up to Ns2012_1 = 21, so numeric comparisons do not follow version
    /// age.
    /// </summary>
    public enum NsVersion
    {
        [XmlEnum ("None")]
        None,
        [XmlEnum ("Ns2012.2")]
        Ns2012_2,
        [XmlEnum ("Ns2013.1")]
        Ns2013_1,
        [XmlEnum ("Ns2013.2")]
        Ns2013_2,
        [XmlEnum ("Ns2014.1")]
        Ns2014_1,
        [XmlEnum ("Ns2014.2")]
        Ns2014_2,
        [XmlEnum ("Ns2015.1")]
        Ns2015_1,
        [XmlEnum ("Ns2015.2")]
        Ns2015_2,
        [XmlEnum ("Ns2016.1")]
        Ns2016_1,
        [XmlEnum ("Ns2016.2")]
        Ns2016_2,
        [XmlEnum ("Ns2017.1")]
        Ns2017_1,
        [XmlEnum ("Ns2017.2")]
        Ns2017_2,
        [XmlEnum("Ns2018.1")]
        Ns2018_1,
        [XmlEnum("Ns2018.2")]
        Ns2018_2,
        [XmlEnum("Ns2019.1")]
        Ns2019_1,
        [XmlEnum("Ns2019.2")]
        Ns2019_2,
        [XmlEnum("Ns2020.1")]
        Ns2020_1,
        /// <summary>
        /// Declared after Ns2020_1, so this earlier version has the value 17.
        /// </summary>
        [XmlEnum("Ns2008.2")]
        NetSuite2008_2,
        [XmlEnum("Ns2010.2")]
        Ns2010_2,
        [XmlEnum("Ns2011.1")]
        Ns2011_1,
        [XmlEnum("Ns2011.2")]
        Ns2011_2,
        [XmlEnum("Ns2012.1")]
        Ns2012_1,
        /// <summary>
        /// These two have no XmlEnum, so they serialize under their member names; they hold 22 and
        /// 23.
        /// </summary>
        Prehemies_UI_2014,
        Prehemies_UI_2016,
        // Older spellings of the versions above; XmlIgnore keeps them out of XML serialization and
        // the XmlEnum text keeps ToStringValue() the same whichever name a value prints as.
        [XmlIgnore, XmlEnum("Ns2015.2")] v2015_2 = Ns2015_2,
        [XmlIgnore, XmlEnum("Ns2016.1")] v2016_1 = Ns2016_1,
        [XmlIgnore, XmlEnum("Ns2016.2")] v2016_2 = Ns2016_2,
        [XmlIgnore, XmlEnum("Ns2017.1")] v2017_1 = Ns2017_1,
        [XmlIgnore, XmlEnum("Ns2012.2")] NetSuite2012_2 = Ns2012_2,
        [XmlIgnore, XmlEnum("Ns2013.1")] NetSuite2013_1 = Ns2013_1,
        [XmlIgnore, XmlEnum("Ns2013.2")] NetSuite2013_2 = Ns2013_2,
        [XmlIgnore, XmlEnum("Ns2014.1")] NetSuite2014_1 = Ns2014_1,
        [XmlIgnore, XmlEnum("Ns2014.2")] NetSuite2014_2 = Ns2014_2,
        [XmlIgnore, XmlEnum("Ns2015.1")] NetSuite2015_1 = Ns2015_1,
        /// <summary>
        /// Ns2015_2, v2015_2 and NetSuite2015_2 all equal 7, so parsing any of the three names
        /// gives the same value.
        /// </summary>
        [XmlIgnore, XmlEnum("Ns2015.2")] NetSuite2015_2 = Ns2015_2,
        [XmlIgnore, XmlEnum("Ns2016.1")] NetSuite2016_1 = Ns2016_1,
        [XmlIgnore, XmlEnum("Ns2016.2")] NetSuite2016_2 = Ns2016_2,
        [XmlIgnore, XmlEnum("Ns2017.1")] NetSuite2017_1 = Ns2017_1,
        [XmlIgnore, XmlEnum("Ns2017.2")] NetSuite2017_2 = Ns2017_2,
        [XmlIgnore, XmlEnum("Ns2018.1")] NetSuite2018_1 = Ns2018_1,
        [XmlIgnore, XmlEnum("Ns2018.2")] NetSuite2018_2 = Ns2018_2
    }
}
