namespace RENBENEX.Client.WebService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WebService.IActivationService", Namespace="https://key.licensing.example")]
    internal interface IActivationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RequestLicenseActivationBySerial", ReplyAction="https://key.licensing.example/IActivationService/RequestLicenseActivationBySerialRespon" +
            "se")]
        ActivationResponse RequestLicenseActivationBySerial(SerialNumberActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RequestLicenseActivationBySerial", ReplyAction="https://key.licensing.example/IActivationService/RequestLicenseActivationBySerialRespon" +
            "se")]
        System.Threading.Tasks.Task<ActivationResponse> RequestLicenseActivationBySerialAsync(SerialNumberActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RequestLicenseActivationByIP", ReplyAction="https://key.licensing.example/IActivationService/RequestLicenseActivationByIPResponse")]
        ActivationResponse RequestLicenseActivationByIP(IPAddressActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RequestLicenseActivationByIP", ReplyAction="https://key.licensing.example/IActivationService/RequestLicenseActivationByIPResponse")]
        System.Threading.Tasks.Task<ActivationResponse> RequestLicenseActivationByIPAsync(IPAddressActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RevokeActivation", ReplyAction="https://key.licensing.example/IActivationService/RevokeActivationResponse")]
        ActivationResponse RevokeActivation(RevokeActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://key.licensing.example/IActivationService/RevokeActivation", ReplyAction="https://key.licensing.example/IActivationService/RevokeActivationResponse")]
        System.Threading.Tasks.Task<ActivationResponse> RevokeActivationAsync(RevokeActivationRequest request);
    }
}
