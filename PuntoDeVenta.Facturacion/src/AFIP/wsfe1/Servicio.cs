namespace PuntoDeVenta.AFIP.wsfe1 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="Obs")]
    public class Obs : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MsgField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int Code {
            get {
                return this.CodeField;
            }
            set {
                if ((this.CodeField.Equals(value) != true)) {
                    this.CodeField = value;
                    this.RaisePropertyChanged("Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Msg {
            get {
                return this.MsgField;
            }
            set {
                if ((object.ReferenceEquals(this.MsgField, value) != true)) {
                    this.MsgField = value;
                    this.RaisePropertyChanged("Msg");
                }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="Opcional")]
    public class Opcional : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValorField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Id {
            get {
                return this.IdField;
            }
            set {
                if ((object.ReferenceEquals(this.IdField, value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Valor {
            get {
                return this.ValorField;
            }
            set {
                if ((object.ReferenceEquals(this.ValorField, value) != true)) {
                    this.ValorField = value;
                    this.RaisePropertyChanged("Valor");
                }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="OpcionalTipo")]
    public class OpcionalTipo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchDesdeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchHastaField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Id {
            get {
                return this.IdField;
            }
            set {
                if ((object.ReferenceEquals(this.IdField, value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string Desc {
            get {
                return this.DescField;
            }
            set {
                if ((object.ReferenceEquals(this.DescField, value) != true)) {
                    this.DescField = value;
                    this.RaisePropertyChanged("Desc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2, EmitDefaultValue=false)]
        public string FchDesde {
            get {
                return this.FchDesdeField;
            }
            set {
                if ((object.ReferenceEquals(this.FchDesdeField, value) != true)) {
                    this.FchDesdeField = value;
                    this.RaisePropertyChanged("FchDesde");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3, EmitDefaultValue=false)]
        public string FchHasta {
            get {
                return this.FchHastaField;
            }
            set {
                if ((object.ReferenceEquals(this.FchHastaField, value) != true)) {
                    this.FchHastaField = value;
                    this.RaisePropertyChanged("FchHasta");
                }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="OpcionalTipoResponse")]
    public class OpcionalTipoResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private OpcionalTipo[] ResultGetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Err[] ErrorsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Evt[] EventsField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public OpcionalTipo[] ResultGet {
            get {
                return this.ResultGetField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultGetField, value) != true)) {
                    this.ResultGetField = value;
                    this.RaisePropertyChanged("ResultGet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public Err[] Errors {
            get {
                return this.ErrorsField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorsField, value) != true)) {
                    this.ErrorsField = value;
                    this.RaisePropertyChanged("Errors");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2, EmitDefaultValue=false)]
        public Evt[] Events {
            get {
                return this.EventsField;
            }
            set {
                if ((object.ReferenceEquals(this.EventsField, value) != true)) {
                    this.EventsField = value;
                    this.RaisePropertyChanged("Events");
                }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="PaisTipo")]
    public class PaisTipo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private short IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public short Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string Desc {
            get {
                return this.DescField;
            }
            set {
                if ((object.ReferenceEquals(this.DescField, value) != true)) {
                    this.DescField = value;
                    this.RaisePropertyChanged("Desc");
                }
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="PtoVenta")]
    public class PtoVenta : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private short NroField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EmisionTipoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BloqueadoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchBajaField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public short Nro {
            get {
                return this.NroField;
            }
            set {
                if ((this.NroField.Equals(value) != true)) {
                    this.NroField = value;
                    this.RaisePropertyChanged("Nro");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string EmisionTipo {
            get {
                return this.EmisionTipoField;
            }
            set {
                if ((object.ReferenceEquals(this.EmisionTipoField, value) != true)) {
                    this.EmisionTipoField = value;
                    this.RaisePropertyChanged("EmisionTipo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2, EmitDefaultValue=false)]
        public string Bloqueado {
            get {
                return this.BloqueadoField;
            }
            set {
                if ((object.ReferenceEquals(this.BloqueadoField, value) != true)) {
                    this.BloqueadoField = value;
                    this.RaisePropertyChanged("Bloqueado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3, EmitDefaultValue=false)]
        public string FchBaja {
            get {
                return this.FchBajaField;
            }
            set {
                if ((object.ReferenceEquals(this.FchBajaField, value) != true)) {
                    this.FchBajaField = value;
                    this.RaisePropertyChanged("FchBaja");
                }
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSoapClient"/> class.
        /// </summary>
        public ServiceSoapClient() {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configuration name</param>
        public ServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configuration name</param>
        /// <param name="remoteAddress">The remote address</param>
        public ServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSoapClient"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">The endpoint configuration name</param>
        /// <param name="remoteAddress">The remote address</param>
        public ServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSoapClient"/> class.
        /// </summary>
        /// <param name="binding">The binding</param>
        /// <param name="remoteAddress">The remote address</param>
        public ServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAESolicitarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAESolicitar(PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequest request) {
            return base.Channel.FECAESolicitar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEResponse FECAESolicitar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECAERequest FeCAEReq) {
            PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.FeCAEReq = FeCAEReq;
            PuntoDeVenta.AFIP.wsfe1.FECAESolicitarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAESolicitar(inValue);
            return retVal.Body.FECAESolicitarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECompTotXRequest(PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequest request) {
            return base.Channel.FECompTotXRequest(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FERegXReqResponse FECompTotXRequest(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECompTotXRequest(inValue);
            return retVal.Body.FECompTotXRequestResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEDummyResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEDummy(PuntoDeVenta.AFIP.wsfe1.FEDummyRequest request) {
            return base.Channel.FEDummy(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.DummyResponse FEDummy() {
            PuntoDeVenta.AFIP.wsfe1.FEDummyRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEDummyRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEDummyRequestBody();
            PuntoDeVenta.AFIP.wsfe1.FEDummyResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEDummy(inValue);
            return retVal.Body.FEDummyResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECompUltimoAutorizado(PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequest request) {
            return base.Channel.FECompUltimoAutorizado(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FERecuperaLastCbteResponse FECompUltimoAutorizado(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int PtoVta, int CbteTipo) {
            PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.PtoVta = PtoVta;
            inValue.Body.CbteTipo = CbteTipo;
            PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECompUltimoAutorizado(inValue);
            return retVal.Body.FECompUltimoAutorizadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECompConsultarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECompConsultar(PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequest request) {
            return base.Channel.FECompConsultar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECompConsultaResponse FECompConsultar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECompConsultaReq FeCompConsReq) {
            PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.FeCompConsReq = FeCompConsReq;
            PuntoDeVenta.AFIP.wsfe1.FECompConsultarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECompConsultar(inValue);
            return retVal.Body.FECompConsultarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAEARegInformativo(PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequest request) {
            return base.Channel.FECAEARegInformativo(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEAResponse FECAEARegInformativo(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECAEARequest FeCAEARegInfReq) {
            PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.FeCAEARegInfReq = FeCAEARegInfReq;
            PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAEARegInformativo(inValue);
            return retVal.Body.FECAEARegInformativoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAEASolicitar(PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequest request) {
            return base.Channel.FECAEASolicitar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEASolicitar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int Periodo, short Orden) {
            PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.Periodo = Periodo;
            inValue.Body.Orden = Orden;
            PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAEASolicitar(inValue);
            return retVal.Body.FECAEASolicitarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAEASinMovimientoConsultar(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequest request) {
            return base.Channel.FECAEASinMovimientoConsultar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovConsResponse FECAEASinMovimientoConsultar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, string CAEA, int PtoVta) {
            PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.CAEA = CAEA;
            inValue.Body.PtoVta = PtoVta;
            PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAEASinMovimientoConsultar(inValue);
            return retVal.Body.FECAEASinMovimientoConsultarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAEASinMovimientoInformar(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequest request) {
            return base.Channel.FECAEASinMovimientoInformar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovResponse FECAEASinMovimientoInformar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int PtoVta, string CAEA) {
            PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.PtoVta = PtoVta;
            inValue.Body.CAEA = CAEA;
            PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAEASinMovimientoInformar(inValue);
            return retVal.Body.FECAEASinMovimientoInformarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FECAEAConsultar(PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequest request) {
            return base.Channel.FECAEAConsultar(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEAConsultar(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int Periodo, short Orden) {
            PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.Periodo = Periodo;
            inValue.Body.Orden = Orden;
            PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FECAEAConsultar(inValue);
            return retVal.Body.FECAEAConsultarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetCotizacion(PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequest request) {
            return base.Channel.FEParamGetCotizacion(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FECotizacionResponse FEParamGetCotizacion(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, string MonId) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequestBody();
            inValue.Body.Auth = Auth;
            inValue.Body.MonId = MonId;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetCotizacion(inValue);
            return retVal.Body.FEParamGetCotizacionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposTributos(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequest request) {
            return base.Channel.FEParamGetTiposTributos(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FETributoResponse FEParamGetTiposTributos(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposTributos(inValue);
            return retVal.Body.FEParamGetTiposTributosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposMonedas(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequest request) {
            return base.Channel.FEParamGetTiposMonedas(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.MonedaResponse FEParamGetTiposMonedas(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposMonedas(inValue);
            return retVal.Body.FEParamGetTiposMonedasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposIva(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequest request) {
            return base.Channel.FEParamGetTiposIva(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.IvaTipoResponse FEParamGetTiposIva(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposIva(inValue);
            return retVal.Body.FEParamGetTiposIvaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposOpcional(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalRequest request) {
            return base.Channel.FEParamGetTiposOpcional(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.OpcionalTipoResponse FEParamGetTiposOpcional(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposOpcional(inValue);
            return retVal.Body.FEParamGetTiposOpcionalResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposConcepto(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequest request) {
            return base.Channel.FEParamGetTiposConcepto(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.ConceptoTipoResponse FEParamGetTiposConcepto(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposConcepto(inValue);
            return retVal.Body.FEParamGetTiposConceptoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetPtosVenta(PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequest request) {
            return base.Channel.FEParamGetPtosVenta(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FEPtoVentaResponse FEParamGetPtosVenta(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetPtosVenta(inValue);
            return retVal.Body.FEParamGetPtosVentaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposCbte(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequest request) {
            return base.Channel.FEParamGetTiposCbte(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.CbteTipoResponse FEParamGetTiposCbte(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposCbte(inValue);
            return retVal.Body.FEParamGetTiposCbteResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposDoc(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequest request) {
            return base.Channel.FEParamGetTiposDoc(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.DocTipoResponse FEParamGetTiposDoc(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposDoc(inValue);
            return retVal.Body.FEParamGetTiposDocResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesResponse PuntoDeVenta.AFIP.wsfe1.ServiceSoap.FEParamGetTiposPaises(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesRequest request) {
            return base.Channel.FEParamGetTiposPaises(request);
        }
        
        public PuntoDeVenta.AFIP.wsfe1.FEPaisResponse FEParamGetTiposPaises(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesRequest inValue = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesRequest();
            inValue.Body = new PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesRequestBody();
            inValue.Body.Auth = Auth;
            PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesResponse retVal = ((PuntoDeVenta.AFIP.wsfe1.ServiceSoap)(this)).FEParamGetTiposPaises(inValue);
            return retVal.Body.FEParamGetTiposPaisesResult;
        }
    }
}
