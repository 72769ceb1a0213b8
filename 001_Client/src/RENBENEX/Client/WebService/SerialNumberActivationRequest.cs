namespace RENBENEX.Client.WebService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SerialNumberActivationRequest", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models")]
    [System.SerializableAttribute()]
    internal class SerialNumberActivationRequest : BaseActivationRequest {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SerialNumberField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.SerialNumberField, value) != true)) {
                    this.SerialNumberField = value;
                    this.RaisePropertyChanged(ManifestStringLoader.GetString(-1802367724));
                }
            }
        }
    }
}
