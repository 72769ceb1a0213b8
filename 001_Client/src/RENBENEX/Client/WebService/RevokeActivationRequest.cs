namespace RENBENEX.Client.WebService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RevokeActivationRequest", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models")]
    [System.SerializableAttribute()]
    internal class RevokeActivationRequest : BaseActivationRequest {
    }
}
