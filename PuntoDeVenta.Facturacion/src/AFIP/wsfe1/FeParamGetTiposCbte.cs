using PuntoDeVenta.AFIP.wsfe1;
using System.Diagnostics;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.CodeDom.Compiler;
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Xml.Schema;

namespace PuntoDeVenta.AFIP.wsfe1
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DebuggerStepThrough]
    [MessageContract(IsWrapped = false)]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposOpcionalRequest
    {
        [MessageBodyMember(Order = 0, Name = "FEParamGetTiposOpcional", Namespace = "http://ar.gov.afip.dif.FEV1/")]
        public FEParamGetTiposOpcionalRequestBody Body;

        public FEParamGetTiposOpcionalRequest()
        {
        }

        public FEParamGetTiposOpcionalRequest(FEParamGetTiposOpcionalRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DebuggerStepThrough]
    [MessageContract(IsWrapped = false)]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposOpcionalResponse
    {
        [MessageBodyMember(Order = 0, Name = "FEParamGetTiposOpcionalResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
        public FEParamGetTiposOpcionalResponseBody Body;

        public FEParamGetTiposOpcionalResponse()
        {
        }

        public FEParamGetTiposOpcionalResponse(FEParamGetTiposOpcionalResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DebuggerStepThrough]
    [MessageContract(IsWrapped = false)]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposPaisesRequest
    {
        [MessageBodyMember(Order = 0, Name = "FEParamGetTiposPaises", Namespace = "http://ar.gov.afip.dif.FEV1/")]
        public FEParamGetTiposPaisesRequestBody Body;

        public FEParamGetTiposPaisesRequest()
        {
        }

        public FEParamGetTiposPaisesRequest(FEParamGetTiposPaisesRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposPaisesResponseBody
    {
        [DataMember(Order = 0, EmitDefaultValue = false)] public
    FEPaisResponse FEParamGetTiposPaisesResult;

        public FEParamGetTiposPaisesResponseBody()
        {
        }

        public FEParamGetTiposPaisesResponseBody(FEPaisResponse FEParamGetTiposPaisesResult)
        {
            this.FEParamGetTiposPaisesResult = FEParamGetTiposPaisesResult;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposTributosRequestBody
    {
        [DataMember(Order = 0, EmitDefaultValue = false)] public
    FEAuthRequest Auth;

        public FEParamGetTiposTributosRequestBody()
        {
        }

        public FEParamGetTiposTributosRequestBody(FEAuthRequest Auth)
        {
            this.Auth = Auth;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DebuggerStepThrough]
    [MessageContract(IsWrapped = false)]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FEParamGetTiposTributosResponse
    {
        [MessageBodyMember(Order = 0, Name = "FEParamGetTiposTributosResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
        public FEParamGetTiposTributosResponseBody Body;

        public FEParamGetTiposTributosResponse()
        {
        }

        public FEParamGetTiposTributosResponse(FEParamGetTiposTributosResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [DataContract(Name = "FEPtoVentaResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class FEPtoVentaResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private PtoVenta[] ResultGetField;
        [OptionalField] private Err[] ErrorsField;
        [OptionalField] private Evt[] EventsField;

        public FEPtoVentaResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }


        [DataMember(EmitDefaultValue = false)]
        public PtoVenta[] ResultGet
        {
            get { return ResultGetField; }
            set
            {
                if ((object) ResultGetField != value)
                {
                    ResultGetField = value;
                    RaisePropertyChanged(global::p.hu(1172087516));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "FERecuperaLastCbteResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class FERecuperaLastCbteResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private Err[] ErrorsField;
        private int PtoVtaField;
        private int CbteTipoField;
        private int CbteNroField;
        [OptionalField] private Evt[] EventsField;

        public FERecuperaLastCbteResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(IsRequired = true)]
        public int PtoVta
        {
            get { return PtoVtaField; }
            set
            {
                if (!PtoVtaField.Equals(value))
                {
                    PtoVtaField = value;
                    RaisePropertyChanged(global::p.hu(1172088092));
                }
            }
        }

        [DataMember(Order = 2, IsRequired = true)]
        public int CbteTipo
        {
            get { return CbteTipoField; }
            set
            {
                if (!CbteTipoField.Equals(value))
                {
                    CbteTipoField = value;
                    RaisePropertyChanged(global::p.hu(1172087317));
                }
            }
        }

        [DataMember(Order = 3, IsRequired = true)]
        public int CbteNro
        {
            get { return CbteNroField; }
            set
            {
                if (!CbteNroField.Equals(value))
                {
                    CbteNroField = value;
                    RaisePropertyChanged(global::p.hu(1172087000));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "FERegXReqResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class FERegXReqResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        private int RegXReqField;
        [OptionalField] private Err[] ErrorsField;
        [OptionalField] private Evt[] EventsField;

        public FERegXReqResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember(IsRequired = true)]
        public int RegXReq
        {
            get { return RegXReqField; }
            set
            {
                if (!RegXReqField.Equals(value))
                {
                    RegXReqField = value;
                    RaisePropertyChanged(global::p.hu(1172087278));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "FETributoResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class FETributoResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private TributoTipo[] ResultGetField;
        [OptionalField] private Err[] ErrorsField;
        [OptionalField] private Evt[] EventsField;

        public FETributoResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }


        [DataMember(EmitDefaultValue = false)]
        public TributoTipo[] ResultGet
        {
            get { return ResultGetField; }
            set
            {
                if ((object) ResultGetField != value)
                {
                    ResultGetField = value;
                    RaisePropertyChanged(global::p.hu(1172087516));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "IvaTipo", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class IvaTipo : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private string IdField;
        [OptionalField] private string DescField;
        [OptionalField] private string FchDesdeField;
        [OptionalField] private string FchHastaField;

        public IvaTipo()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public string Id
        {
            get { return IdField; }
            set
            {
                if ((object) IdField != value)
                {
                    IdField = value;
                    RaisePropertyChanged(global::p.hu(1172088140));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string Desc
        {
            get { return DescField; }
            set
            {
                if ((object) DescField != value)
                {
                    DescField = value;
                    RaisePropertyChanged(global::p.hu(1172088075));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string FchDesde
        {
            get { return FchDesdeField; }
            set
            {
                if ((object) FchDesdeField != value)
                {
                    FchDesdeField = value;
                    RaisePropertyChanged(global::p.hu(1172088126));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string FchHasta
        {
            get { return FchHastaField; }
            set
            {
                if ((object) FchHastaField != value)
                {
                    FchHastaField = value;
                    RaisePropertyChanged(global::p.hu(1172088109));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "IvaTipoResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class IvaTipoResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private IvaTipo[] ResultGetField;
        [OptionalField] private Err[] ErrorsField;
        [OptionalField] private Evt[] EventsField;

        public IvaTipoResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }


        [DataMember(EmitDefaultValue = false)]
        public IvaTipo[] ResultGet
        {
            get { return ResultGetField; }
            set
            {
                if ((object) ResultGetField != value)
                {
                    ResultGetField = value;
                    RaisePropertyChanged(global::p.hu(1172087516));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "Moneda", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class Moneda : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private string IdField;
        [OptionalField] private string DescField;
        [OptionalField] private string FchDesdeField;
        [OptionalField] private string FchHastaField;

        public Moneda()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public string Id
        {
            get { return IdField; }
            set
            {
                if ((object) IdField != value)
                {
                    IdField = value;
                    RaisePropertyChanged(global::p.hu(1172088140));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string Desc
        {
            get { return DescField; }
            set
            {
                if ((object) DescField != value)
                {
                    DescField = value;
                    RaisePropertyChanged(global::p.hu(1172088075));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string FchDesde
        {
            get { return FchDesdeField; }
            set
            {
                if ((object) FchDesdeField != value)
                {
                    FchDesdeField = value;
                    RaisePropertyChanged(global::p.hu(1172088126));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string FchHasta
        {
            get { return FchHastaField; }
            set
            {
                if ((object) FchHastaField != value)
                {
                    FchHastaField = value;
                    RaisePropertyChanged(global::p.hu(1172088109));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract(Name = "MonedaResponse", Namespace = "http://ar.gov.afip.dif.FEV1/")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    public class MonedaResponse : INotifyPropertyChanged, IExtensibleDataObject
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;
        [OptionalField] private Moneda[] ResultGetField;
        [OptionalField] private Err[] ErrorsField;
        [OptionalField] private Evt[] EventsField;

        public MonedaResponse()
        {
        }

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return extensionDataField; }
            set { extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public Moneda[] ResultGet
        {
            get { return ResultGetField; }
            set
            {
                if ((object) ResultGetField != value)
                {
                    ResultGetField = value;
                    RaisePropertyChanged(global::p.hu(1172087516));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public Err[] Errors
        {
            get { return ErrorsField; }
            set
            {
                if ((object) ErrorsField != value)
                {
                    ErrorsField = value;
                    RaisePropertyChanged(global::p.hu(1172087500));
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public Evt[] Events
        {
            get { return EventsField; }
            set
            {
                if ((object) EventsField != value)
                {
                    EventsField = value;
                    RaisePropertyChanged(global::p.hu(1172087489));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
