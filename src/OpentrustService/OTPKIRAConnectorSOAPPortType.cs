namespace IXVEVO.OBRANO.OpentrustService {
    using System.Xml.Serialization;
    using System;
    using System.Threading.Tasks;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3", ConfigurationName="OpentrustService.OTPKIRAConnectorSOAPPortType")]
    public interface OTPKIRAConnectorSOAPPortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/version", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType version(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/version", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> versionAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/enroll", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType enroll(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/enroll", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> enrollAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/list_profiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType list_profiles(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/list_profiles", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> list_profilesAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/profile_properties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType profile_properties(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/profile_properties", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> profile_propertiesAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/revoke", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType revoke(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/revoke", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> revokeAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/recover", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType recover(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/recover", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> recoverAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/renew", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType renew(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/renew", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> renewAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/hold", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType hold(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/hold", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> holdAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/resume", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType resume(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/resume", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> resumeAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/retrieve_cert_authorities" +
            "", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType retrieve_cert_authorities(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/retrieve_cert_authorities" +
            "", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> retrieve_cert_authoritiesAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/certificate_search_pro" +
            "perties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType certificate_search_properties(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/certificate_search_pro" +
            "perties", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> certificate_search_propertiesAsync(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/search_for_certificate" +
            "s", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        OTMessageType search_for_certificates(OTMessageType InputParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3/search_for_certificate" +
            "s", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="OutputParameter")]
        System.Threading.Tasks.Task<OTMessageType> search_for_certificatesAsync(OTMessageType InputParameter);
    }
}
