namespace RENBENEX.Client.WebService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Feature", Namespace="http://schemas.datacontract.org/2004/07/CLS.Data.WebData.DTO")]
    [System.SerializableAttribute()]
    internal class Feature : object, System.ComponentModel.INotifyPropertyChanged, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid FeatureCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Description {
            get {
                return this.DescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.DescriptionField, value) != true)) {
                    this.DescriptionField = value;
                    this.RaisePropertyChanged(ManifestStringLoader.GetString(-1802367647));
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Guid FeatureCode {
            get {
                return this.FeatureCodeField;
            }
            set {
                if ((this.FeatureCodeField.Equals(value) != true)) {
                    this.FeatureCodeField = value;
                    this.RaisePropertyChanged(ManifestStringLoader.GetString(-1802367661));
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged(ManifestStringLoader.GetString(-1802367667));
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler v = this.propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler v2;
                do {
                    v2 = v;
                    System.ComponentModel.PropertyChangedEventHandler v3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(v2, value)));
                    v = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, v3, v2);
                } while ((v != v2));
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler v = this.propertyChangedHandler;
                System.ComponentModel.PropertyChangedEventHandler v2;
                do {
                    v2 = v;
                    System.ComponentModel.PropertyChangedEventHandler v3 = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(v2, value)));
                    v = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, v3, v2);
                } while ((v != v2));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
