/*
 * Defines the wire contracts and the proxy the client uses to call the remote activation service.
 * Every request derives from BaseLicensingRequest through BaseActivationRequest. The service
 * answers with an ActivationResponse, which extends BaseServiceResponse with an ActivationData
 * record and an encrypted string. ActivationServiceClient forwards each call, blocking or
 * Task-based, to a channel for IActivationService. Every contract class raises PropertyChanged
 * only when a setter changes the stored value, and keeps unrecognised wire members in
 * ExtensionData so they are written back on a later serialization.
 */
namespace RENBENEX.Client.WebService
{
	using RENBENEX.Client.Data;

	/// <summary>
	/// Wire form of an activation record. DataContractSerializer reads and writes the DataMember
	/// properties even though they are internal. The contract Name and Namespace must match what
	/// the service sends for the type to be recognised. The global:: prefixes stop the names from
	/// resolving against the RENBENEX.Client namespaces.
	/// </summary>
	[ global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Runtime.Serialization", "4.0.0.0" )]
	[ global::System.SerializableAttribute()]
	[ global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[ global::System.Runtime.Serialization.DataContractAttribute( Name="ActivationData", Namespace="http://schemas.datacontract.org/2004/07/CLS.Data.WebData" )]
	internal class ActivationData : object, global::System.ComponentModel.INotifyPropertyChanged, global::System.Runtime.Serialization.IExtensibleDataObject
	{
        /// <summary>
        /// Holds members received from the service that this contract does not declare, so they go
        /// back out unchanged if the object is serialized again. NonSerialized keeps this field out
        /// of binary serialization under SerializableAttribute.
        /// </summary>
        [global::System.NonSerialized()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        /// <summary>
        /// OptionalField lets binary deserialization succeed when a stream lacks this field; every
        /// field marked this way below behaves the same.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::System.DateTimeOffset ActivatedAtField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private global::System.Guid ActivationCodeField;
        /// <summary>
        /// Carried on the wire, though Activation has no matching property.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HardwareIdField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsLicenseExpirableField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsOfflineField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsUnboundActivationField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTimeOffset> LastUsedAtField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseDescriptionField;
        /// <summary>
        /// Uses the client's own Feature class. Feature carries no contract attributes, so the
        /// serializer maps its public read-write properties and relies on its public parameterless
        /// constructor.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private Feature[] LicensedFeaturesField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseeCompanyNameField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseeDisplayNameField;
        /// <summary>
        /// Spelled Renewal here but Renewable in Activation. The wire name is the one that has to
        /// match the service.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTimeOffset> RenewalPeriodEndsAtField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ActivationStatus StatusField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TakenSeatsCountField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalSeatsCountField;
        /// <summary>
        /// Required by IExtensibleDataObject; Browsable(false) hides it from designers and property
        /// grids.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute( false )]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// The wire member name defaults to the property name, so renaming any of these properties
        /// changes the contract.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.DateTimeOffset ActivatedAt {
            get {
                return this.ActivatedAtField;
            }
            set {
                // Value-type members use Equals against the stored value, so assigning the same
                // value again raises no PropertyChanged.
                if ((this.ActivatedAtField.Equals( value ) != true)) {
                    this.ActivatedAtField = value;
                    this.RaisePropertyChanged( "ActivatedAt" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal global::System.Guid ActivationCode {
            get {
                return this.ActivationCodeField;
            }
            set {
                if ((this.ActivationCodeField.Equals( value ) != true)) {
                    this.ActivationCodeField = value;
                    this.RaisePropertyChanged( "ActivationCode" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string HardwareId {
            get {
                return this.HardwareIdField;
            }
            set {
                // Strings are compared by reference, not by content. An equal string held in a
                // different instance still raises PropertyChanged, while null over null does not.
                if ((object.ReferenceEquals( this.HardwareIdField, value ) != true)) {
                    this.HardwareIdField = value;
                    this.RaisePropertyChanged( "HardwareId" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsLicenseExpirable {
            get {
                return this.IsLicenseExpirableField;
            }
            set {
                if ((this.IsLicenseExpirableField.Equals( value ) != true)) {
                    this.IsLicenseExpirableField = value;
                    this.RaisePropertyChanged( "IsLicenseExpirable" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsOffline {
            get {
                return this.IsOfflineField;
            }
            set {
                if ((this.IsOfflineField.Equals( value ) != true)) {
                    this.IsOfflineField = value;
                    this.RaisePropertyChanged( "IsOffline" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsUnboundActivation {
            get {
                return this.IsUnboundActivationField;
            }
            set {
                if ((this.IsUnboundActivationField.Equals( value ) != true)) {
                    this.IsUnboundActivationField = value;
                    this.RaisePropertyChanged( "IsUnboundActivation" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Nullable<System.DateTimeOffset> LastUsedAt {
            get {
                return this.LastUsedAtField;
            }
            set {
                // Nullable Equals treats two nulls as equal and a null against a value as
                // different, so clearing a set date raises the event once.
                if ((this.LastUsedAtField.Equals( value ) != true)) {
                    this.LastUsedAtField = value;
                    this.RaisePropertyChanged( "LastUsedAt" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string LicenseDescription {
            get {
                return this.LicenseDescriptionField;
            }
            set {
                if ((object.ReferenceEquals( this.LicenseDescriptionField, value ) != true)) {
                    this.LicenseDescriptionField = value;
                    this.RaisePropertyChanged( "LicenseDescription" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal Feature[] LicensedFeatures {
            get {
                return this.LicensedFeaturesField;
            }
            set {
                // Compared by reference: changing elements of the current array raises nothing;
                // only assigning a different array does.
                if ((object.ReferenceEquals( this.LicensedFeaturesField, value ) != true)) {
                    this.LicensedFeaturesField = value;
                    this.RaisePropertyChanged( "LicensedFeatures" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string LicenseeCompanyName {
            get {
                return this.LicenseeCompanyNameField;
            }
            set {
                if ((object.ReferenceEquals( this.LicenseeCompanyNameField, value ) != true)) {
                    this.LicenseeCompanyNameField = value;
                    this.RaisePropertyChanged( "LicenseeCompanyName" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string LicenseeDisplayName {
            get {
                return this.LicenseeDisplayNameField;
            }
            set {
                if ((object.ReferenceEquals( this.LicenseeDisplayNameField, value ) != true)) {
                    this.LicenseeDisplayNameField = value;
                    this.RaisePropertyChanged( "LicenseeDisplayName" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Nullable<System.DateTimeOffset> RenewalPeriodEndsAt {
            get {
                return this.RenewalPeriodEndsAtField;
            }
            set {
                if ((this.RenewalPeriodEndsAtField.Equals( value ) != true)) {
                    this.RenewalPeriodEndsAtField = value;
                    this.RaisePropertyChanged( "RenewalPeriodEndsAt" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal ActivationStatus Status {
            get {
                return this.StatusField;
            }
            set {
                // The enum is boxed and compared by value, so assigning the same status again is
                // silent.
                if ((this.StatusField.Equals( value ) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged( "Status" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal int TakenSeatsCount {
            get {
                return this.TakenSeatsCountField;
            }
            set {
                if ((this.TakenSeatsCountField.Equals( value ) != true)) {
                    this.TakenSeatsCountField = value;
                    this.RaisePropertyChanged( "TakenSeatsCount" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal int TotalSeatsCount {
            get {
                return this.TotalSeatsCountField;
            }
            set {
                if ((this.TotalSeatsCountField.Equals( value ) != true)) {
                    this.TotalSeatsCountField = value;
                    this.RaisePropertyChanged( "TotalSeatsCount" );
                }
            }
        }
        
        /// <summary>
        /// Each root contract class declares its own event; subclasses raise it through the
        /// protected helper below.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Copies the delegate into a local before the null test, so a handler removed on another
        /// thread between the test and the call cannot cause a null reference. With no subscribers
        /// nothing happens.
        /// </summary>
        protected void RaisePropertyChanged( string propertyName ) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged( this, new global::System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
    
    /// <summary>
    /// Answer type for all three service operations. It inherits ErrorCode, ErrorMessage,
    /// ExtensionData and the event from BaseServiceResponse, and its setters raise through the base
    /// class's protected RaisePropertyChanged.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Runtime.Serialization", "4.0.0.0" )]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute( Name="ActivationResponse", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models" )]
    internal class ActivationResponse : BaseServiceResponse
	{
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ActivationData ActivationDataField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EncryptedActivationDataField;
        /// <summary>
        /// A reference-type member, so its setter compares by reference like the string members.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal ActivationData ActivationData {
            get {
                return this.ActivationDataField;
            }
            set {
                if ((object.ReferenceEquals( this.ActivationDataField, value ) != true)) {
                    this.ActivationDataField = value;
                    this.RaisePropertyChanged( "ActivationData" );
                }
            }
        }
        
        /// <summary>
        /// Kept as an opaque string; nothing here interprets its content.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string EncryptedActivationData {
            get {
                return this.EncryptedActivationDataField;
            }
            set {
                if ((object.ReferenceEquals( this.EncryptedActivationDataField, value ) != true)) {
                    this.EncryptedActivationDataField = value;
                    this.RaisePropertyChanged( "EncryptedActivationData" );
                }
            }
        }
    }
    
    /// <summary>
    /// Proxy whose methods each pass the request straight to the channel that ClientBase builds for
    /// IActivationService. As a ClientBase, each instance owns a communication channel and should
    /// be closed, or aborted after a failure, when it is no longer needed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.ServiceModel", "4.0.0.0" )]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class ActivationServiceClient : global::System.ServiceModel.ClientBase<IActivationService>, IActivationService
	{
        
        /// <summary>
        /// Uses the one endpoint for IActivationService in the application configuration. If the
        /// configuration has more than one such endpoint, the choice is ambiguous and construction
        /// throws.
        /// </summary>
        public ActivationServiceClient()
        {
        }
        
        /// <summary>
        /// Selects the configured endpoint with this name.
        /// </summary>
        public ActivationServiceClient( string endpointConfigurationName )  : 
                base( endpointConfigurationName )
        {
        }
        
        /// <summary>
        /// Takes binding and behaviours from the named endpoint, but sends to remoteAddress instead
        /// of the configured address.
        /// </summary>
        public ActivationServiceClient( string endpointConfigurationName, string remoteAddress )  : 
                base( endpointConfigurationName, remoteAddress )
        {
        }
        
        public ActivationServiceClient( string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress ) : 
                base( endpointConfigurationName, remoteAddress )
        {
        }
        
        /// <summary>
        /// Uses no configuration; the caller supplies both binding and address.
        /// </summary>
        public ActivationServiceClient( global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress ) :
                base( binding, remoteAddress )
        {
        }
        
        public ActivationResponse RequestLicenseActivationBySerial( SerialNumberActivationRequest request )
        {
            // Blocks until the service replies. Communication failures and service faults are
            // thrown by the channel as exceptions.
            return base.Channel.RequestLicenseActivationBySerial( request );
        }
        
        public global::System.Threading.Tasks.Task<ActivationResponse> RequestLicenseActivationBySerialAsync( SerialNumberActivationRequest request )
        {
            // Task-based form of the same operation; a failure surfaces when the task is awaited.
            return base.Channel.RequestLicenseActivationBySerialAsync( request );
        }
        
        public ActivationResponse RequestLicenseActivationByIP( IPAddressActivationRequest request )
        {
            // Same forwarding as the serial-number call, for the IP-address request.
            return base.Channel.RequestLicenseActivationByIP( request );
        }
        
        public global::System.Threading.Tasks.Task<ActivationResponse> RequestLicenseActivationByIPAsync( IPAddressActivationRequest request )
        {
            return base.Channel.RequestLicenseActivationByIPAsync( request );
        }
        
        /// <summary>
        /// Revocation also answers with an ActivationResponse, so callers read the same error
        /// fields.
        /// </summary>
        public ActivationResponse RevokeActivation( RevokeActivationRequest request )
        {
            return base.Channel.RevokeActivation( request );
        }
        
        public global::System.Threading.Tasks.Task<ActivationResponse> RevokeActivationAsync( RevokeActivationRequest request )
        {
            return base.Channel.RevokeActivationAsync( request );
        }
    }
    
    /// <summary>
    /// Members shared by the three activation requests. KnownType lists each derived request so the
    /// serializer accepts it where a BaseActivationRequest is declared. A new request type needs an
    /// entry here and in BaseLicensingRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Runtime.Serialization", "4.0.0.0" )]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute( Name="BaseActivationRequest", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models.Prototyping" )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( global::RENBENEX.Client.WebService.SerialNumberActivationRequest ) )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( global::RENBENEX.Client.WebService.RevokeActivationRequest ) )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( global::RENBENEX.Client.WebService.IPAddressActivationRequest ) )]
    internal class BaseActivationRequest : BaseLicensingRequest
	{
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTimeOffset CreatedAtField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DomainNameField;
        /// <summary>
        /// Nullable, so the request can leave it unset instead of sending a default Guid;
        /// ExistingActivationStart works the same way for its date.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ExistingActivationCodeField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTimeOffset> ExistingActivationStartField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Version InstalledProductVersionField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MachineNameField;
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.DateTimeOffset CreatedAt {
            get {
                return this.CreatedAtField;
            }
            set {
                if ((this.CreatedAtField.Equals( value ) != true)) {
                    this.CreatedAtField = value;
                    this.RaisePropertyChanged( "CreatedAt" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string DomainName {
            get {
                return this.DomainNameField;
            }
            set {
                if ((object.ReferenceEquals( this.DomainNameField, value ) != true)) {
                    this.DomainNameField = value;
                    this.RaisePropertyChanged( "DomainName" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Nullable<System.Guid> ExistingActivationCode {
            get {
                return this.ExistingActivationCodeField;
            }
            set {
                // Nullable Equals compares the values when both are set and treats null against
                // null as unchanged.
                if ((this.ExistingActivationCodeField.Equals( value ) != true)) {
                    this.ExistingActivationCodeField = value;
                    this.RaisePropertyChanged( "ExistingActivationCode" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Nullable<System.DateTimeOffset> ExistingActivationStart {
            get {
                return this.ExistingActivationStartField;
            }
            set {
                if ((this.ExistingActivationStartField.Equals( value ) != true)) {
                    this.ExistingActivationStartField = value;
                    this.RaisePropertyChanged( "ExistingActivationStart" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Version InstalledProductVersion {
            get {
                return this.InstalledProductVersionField;
            }
            set {
                // Version is a class, so this uses the reference check: a new Version equal to the
                // old one still raises the event.
                if ((object.ReferenceEquals( this.InstalledProductVersionField, value ) != true)) {
                    this.InstalledProductVersionField = value;
                    this.RaisePropertyChanged( "InstalledProductVersion" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string MachineName {
            get {
                return this.MachineNameField;
            }
            set {
                if ((object.ReferenceEquals( this.MachineNameField, value ) != true)) {
                    this.MachineNameField = value;
                    this.RaisePropertyChanged( "MachineName" );
                }
            }
        }
    }
    
    /// <summary>
    /// Root of every request contract, holding what each request carries: product code, hardware
    /// id, a certificate string and a signature string. KnownType lists every subtype, direct and
    /// indirect, so any of them can stand where this base type is declared.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Runtime.Serialization", "4.0.0.0" )]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute( Name="BaseLicensingRequest", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models.Prototyping" )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( BaseActivationRequest ) )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( RevokeActivationRequest ) )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( IPAddressActivationRequest ) )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( SerialNumberActivationRequest ) )]
    internal class BaseLicensingRequest : global::System.ComponentModel.INotifyPropertyChanged, global::System.Runtime.Serialization.IExtensibleDataObject
	{
        [global::System.NonSerialized()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EncryptionCertificateField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HardwareIdField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ProductCodeField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SignatureField;
        /// <summary>
        /// Same round-trip store for unknown members as in ActivationData.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute( false )]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string EncryptionCertificate {
            get {
                return this.EncryptionCertificateField;
            }
            set {
                if ((object.ReferenceEquals( this.EncryptionCertificateField, value ) != true)) {
                    this.EncryptionCertificateField = value;
                    this.RaisePropertyChanged( "EncryptionCertificate" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string HardwareId {
            get {
                return this.HardwareIdField;
            }
            set {
                if ((object.ReferenceEquals( this.HardwareIdField, value ) != true)) {
                    this.HardwareIdField = value;
                    this.RaisePropertyChanged( "HardwareId" );
                }
            }
        }
        
        /// <summary>
        /// A value-type member, so an unset request sends Guid.Empty rather than omitting it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal global::System.Guid ProductCode {
            get {
                return this.ProductCodeField;
            }
            set {
                if ((this.ProductCodeField.Equals( value ) != true)) {
                    this.ProductCodeField = value;
                    this.RaisePropertyChanged( "ProductCode" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string Signature {
            get {
                return this.SignatureField;
            }
            set {
                if ((object.ReferenceEquals( this.SignatureField, value ) != true)) {
                    this.SignatureField = value;
                    this.RaisePropertyChanged( "Signature" );
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same local-copy pattern as ActivationData; the request classes all raise their events
        /// through this one.
        /// </summary>
        protected void RaisePropertyChanged( string propertyName ) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged( this, new global::System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
    
    /// <summary>
    /// Root of the response contracts, carrying the service's error code and message. KnownType
    /// lets an ActivationResponse be read where this base type is declared.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute( "System.Runtime.Serialization", "4.0.0.0" )]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute( Name="BaseServiceResponse", Namespace="http://schemas.datacontract.org/2004/07/CLS.Service.Models.Prototyping" )]
    [global::System.Runtime.Serialization.KnownTypeAttribute( typeof( ActivationResponse ) )]
    internal class BaseServiceResponse : global::System.ComponentModel.INotifyPropertyChanged, global::System.Runtime.Serialization.IExtensibleDataObject
	{
        [global::System.NonSerialized()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        /// <summary>
        /// An int, so it reads as 0 whenever the response leaves it out.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ErrorCodeField;
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ErrorMessageField;
        [global::System.ComponentModel.BrowsableAttribute( false )]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal int ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                if ((this.ErrorCodeField.Equals( value ) != true)) {
                    this.ErrorCodeField = value;
                    this.RaisePropertyChanged( "ErrorCode" );
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        internal string ErrorMessage {
            get {
                return this.ErrorMessageField;
            }
            set {
                if ((object.ReferenceEquals( this.ErrorMessageField, value ) != true)) {
                    this.ErrorMessageField = value;
                    this.RaisePropertyChanged( "ErrorMessage" );
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Shared by ActivationResponse, which has no event or raiser of its own.
        /// </summary>
        protected void RaisePropertyChanged( string propertyName ) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged( this, new global::System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
