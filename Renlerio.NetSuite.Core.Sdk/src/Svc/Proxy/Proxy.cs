namespace Renlerio.NetSuite.Core.Sdk.Svc.Proxy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum AccountType {
        
        _accountsPayable,
        
        _accountsReceivable,
        
        _bank,
        
        _costOfGoodsSold,
        
        _creditCard,
        
        _deferredExpense,
        
        _deferredRevenue,
        
        _equity,
        
        _expense,
        
        _fixedAsset,
        
        _income,
        
        _longTermLiability,
        
        _nonPosting,
        
        _otherAsset,
        
        _otherCurrentAsset,
        
        _otherCurrentLiability,
        
        _otherExpense,
        
        _otherIncome,
        
        _statistical,
        
        _unbilledReceivable,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum AccountingBookStatus {
        
        _active,
        
        _inactive,
        
        _pending,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.common_2018_2.platform.webservices.netsuite.com")]
    public enum AlcoholRecipientType {
        
        _consumer,
        
        _licensee,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum AssemblyItemEffectiveBomControl {
        
        _effectiveDate,
        
        _revisionControl,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2018_2.platform.webservices.netsuite.com")]
    public enum AsyncStatusType {
        
        failed,
        
        finishedWithErrors,
        
        pending,
        
        processing,
        
        finished,
        
        retry,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.common_2018_2.platform.webservices.netsuite.com")]
    public enum AvsMatchCode {
        
        _n,
        
        _x,
        
        _y,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum BillingScheduleFrequency {
        
        _annually,
        
        _custom,
        
        _daily,
        
        _endOfPeriod,
        
        _monthly,
        
        _never,
        
        _oneTime,
        
        _startOfPeriod,
        
        _weekly,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum BillingScheduleMonthDow {
        
        _sunday,
        
        _monday,
        
        _tuesday,
        
        _wednesday,
        
        _thursday,
        
        _friday,
        
        _saturday,
        
        _day,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum BillingScheduleMonthDowim {
        
        _first,
        
        _second,
        
        _third,
        
        _fourth,
        
        _last,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2018_2.lists.webservices.netsuite.com")]
    public enum BillingScheduleRecurrenceMode {
        
        _dom,
        
        _dowim,
    }
}
