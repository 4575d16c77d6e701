namespace PuntoDeVenta.AFIP.wsfe1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", ConfigurationName="AFIP.wsfe1.ServiceSoap")]
    public interface ServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAESolicitar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAESolicitarResponse FECAESolicitar(PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECompTotXRequest", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestResponse FECompTotXRequest(PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEDummy", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEDummyResponse FEDummy(PuntoDeVenta.AFIP.wsfe1.FEDummyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECompUltimoAutorizado", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoResponse FECompUltimoAutorizado(PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECompConsultar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECompConsultarResponse FECompConsultar(PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAEARegInformativo", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoResponse FECAEARegInformativo(PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAEASolicitar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarResponse FECAEASolicitar(PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAEASinMovimientoConsultar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarResponse FECAEASinMovimientoConsultar(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAEASinMovimientoInformar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarResponse FECAEASinMovimientoInformar(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FECAEAConsultar", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarResponse FECAEAConsultar(PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetCotizacion", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionResponse FEParamGetCotizacion(PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposTributos", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosResponse FEParamGetTiposTributos(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposMonedas", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasResponse FEParamGetTiposMonedas(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposIva", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaResponse FEParamGetTiposIva(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposOpcional", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalResponse FEParamGetTiposOpcional(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposOpcionalRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposConcepto", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoResponse FEParamGetTiposConcepto(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetPtosVenta", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaResponse FEParamGetPtosVenta(PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposCbte", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteResponse FEParamGetTiposCbte(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposDoc", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocResponse FEParamGetTiposDoc(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://ar.gov.afip.dif.FEV1/FEParamGetTiposPaises", ReplyAction="*")]
        PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesResponse FEParamGetTiposPaises(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAESolicitarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAESolicitar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequestBody Body;
        
        public FECAESolicitarRequest() {
        }
        
        public FECAESolicitarRequest(PuntoDeVenta.AFIP.wsfe1.FECAESolicitarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAESolicitarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PuntoDeVenta.AFIP.wsfe1.FECAERequest FeCAEReq;
        
        public FECAESolicitarRequestBody() {
        }
        
        public FECAESolicitarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECAERequest FeCAEReq) {
            this.Auth = Auth;
            this.FeCAEReq = FeCAEReq;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAESolicitarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAESolicitarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAESolicitarResponseBody Body;
        
        public FECAESolicitarResponse() {
        }
        
        public FECAESolicitarResponse(PuntoDeVenta.AFIP.wsfe1.FECAESolicitarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAESolicitarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEResponse FECAESolicitarResult;
        
        public FECAESolicitarResponseBody() {
        }
        
        public FECAESolicitarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEResponse FECAESolicitarResult) {
            this.FECAESolicitarResult = FECAESolicitarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompTotXRequestRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompTotXRequest", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequestBody Body;
        
        public FECompTotXRequestRequest() {
        }
        
        public FECompTotXRequestRequest(PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompTotXRequestRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FECompTotXRequestRequestBody() {
        }
        
        public FECompTotXRequestRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompTotXRequestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompTotXRequestResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestResponseBody Body;
        
        public FECompTotXRequestResponse() {
        }
        
        public FECompTotXRequestResponse(PuntoDeVenta.AFIP.wsfe1.FECompTotXRequestResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompTotXRequestResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FERegXReqResponse FECompTotXRequestResult;
        
        public FECompTotXRequestResponseBody() {
        }
        
        public FECompTotXRequestResponseBody(PuntoDeVenta.AFIP.wsfe1.FERegXReqResponse FECompTotXRequestResult) {
            this.FECompTotXRequestResult = FECompTotXRequestResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEDummyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEDummy", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEDummyRequestBody Body;
        
        public FEDummyRequest() {
        }
        
        public FEDummyRequest(PuntoDeVenta.AFIP.wsfe1.FEDummyRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEDummyRequestBody {
        
        public FEDummyRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEDummyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEDummyResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEDummyResponseBody Body;
        
        public FEDummyResponse() {
        }
        
        public FEDummyResponse(PuntoDeVenta.AFIP.wsfe1.FEDummyResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEDummyResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.DummyResponse FEDummyResult;
        
        public FEDummyResponseBody() {
        }
        
        public FEDummyResponseBody(PuntoDeVenta.AFIP.wsfe1.DummyResponse FEDummyResult) {
            this.FEDummyResult = FEDummyResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompUltimoAutorizadoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompUltimoAutorizado", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequestBody Body;
        
        public FECompUltimoAutorizadoRequest() {
        }
        
        public FECompUltimoAutorizadoRequest(PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompUltimoAutorizadoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int PtoVta;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int CbteTipo;
        
        public FECompUltimoAutorizadoRequestBody() {
        }
        
        public FECompUltimoAutorizadoRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int PtoVta, int CbteTipo) {
            this.Auth = Auth;
            this.PtoVta = PtoVta;
            this.CbteTipo = CbteTipo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompUltimoAutorizadoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompUltimoAutorizadoResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoResponseBody Body;
        
        public FECompUltimoAutorizadoResponse() {
        }
        
        public FECompUltimoAutorizadoResponse(PuntoDeVenta.AFIP.wsfe1.FECompUltimoAutorizadoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompUltimoAutorizadoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FERecuperaLastCbteResponse FECompUltimoAutorizadoResult;
        
        public FECompUltimoAutorizadoResponseBody() {
        }
        
        public FECompUltimoAutorizadoResponseBody(PuntoDeVenta.AFIP.wsfe1.FERecuperaLastCbteResponse FECompUltimoAutorizadoResult) {
            this.FECompUltimoAutorizadoResult = FECompUltimoAutorizadoResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompConsultarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompConsultar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequestBody Body;
        
        public FECompConsultarRequest() {
        }
        
        public FECompConsultarRequest(PuntoDeVenta.AFIP.wsfe1.FECompConsultarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompConsultarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PuntoDeVenta.AFIP.wsfe1.FECompConsultaReq FeCompConsReq;
        
        public FECompConsultarRequestBody() {
        }
        
        public FECompConsultarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECompConsultaReq FeCompConsReq) {
            this.Auth = Auth;
            this.FeCompConsReq = FeCompConsReq;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECompConsultarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECompConsultarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompConsultarResponseBody Body;
        
        public FECompConsultarResponse() {
        }
        
        public FECompConsultarResponse(PuntoDeVenta.AFIP.wsfe1.FECompConsultarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECompConsultarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECompConsultaResponse FECompConsultarResult;
        
        public FECompConsultarResponseBody() {
        }
        
        public FECompConsultarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECompConsultaResponse FECompConsultarResult) {
            this.FECompConsultarResult = FECompConsultarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEARegInformativoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEARegInformativo", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequestBody Body;
        
        public FECAEARegInformativoRequest() {
        }
        
        public FECAEARegInformativoRequest(PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEARegInformativoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEARequest FeCAEARegInfReq;
        
        public FECAEARegInformativoRequestBody() {
        }
        
        public FECAEARegInformativoRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, PuntoDeVenta.AFIP.wsfe1.FECAEARequest FeCAEARegInfReq) {
            this.Auth = Auth;
            this.FeCAEARegInfReq = FeCAEARegInfReq;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEARegInformativoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEARegInformativoResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoResponseBody Body;
        
        public FECAEARegInformativoResponse() {
        }
        
        public FECAEARegInformativoResponse(PuntoDeVenta.AFIP.wsfe1.FECAEARegInformativoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEARegInformativoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEAResponse FECAEARegInformativoResult;
        
        public FECAEARegInformativoResponseBody() {
        }
        
        public FECAEARegInformativoResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEAResponse FECAEARegInformativoResult) {
            this.FECAEARegInformativoResult = FECAEARegInformativoResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASolicitarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASolicitar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequestBody Body;
        
        public FECAEASolicitarRequest() {
        }
        
        public FECAEASolicitarRequest(PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASolicitarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int Periodo;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public short Orden;
        
        public FECAEASolicitarRequestBody() {
        }
        
        public FECAEASolicitarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int Periodo, short Orden) {
            this.Auth = Auth;
            this.Periodo = Periodo;
            this.Orden = Orden;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASolicitarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASolicitarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarResponseBody Body;
        
        public FECAEASolicitarResponse() {
        }
        
        public FECAEASolicitarResponse(PuntoDeVenta.AFIP.wsfe1.FECAEASolicitarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASolicitarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEASolicitarResult;
        
        public FECAEASolicitarResponseBody() {
        }
        
        public FECAEASolicitarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEASolicitarResult) {
            this.FECAEASolicitarResult = FECAEASolicitarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASinMovimientoConsultarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASinMovimientoConsultar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequestBody Body;
        
        public FECAEASinMovimientoConsultarRequest() {
        }
        
        public FECAEASinMovimientoConsultarRequest(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASinMovimientoConsultarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string CAEA;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int PtoVta;
        
        public FECAEASinMovimientoConsultarRequestBody() {
        }
        
        public FECAEASinMovimientoConsultarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, string CAEA, int PtoVta) {
            this.Auth = Auth;
            this.CAEA = CAEA;
            this.PtoVta = PtoVta;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASinMovimientoConsultarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASinMovimientoConsultarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarResponseBody Body;
        
        public FECAEASinMovimientoConsultarResponse() {
        }
        
        public FECAEASinMovimientoConsultarResponse(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoConsultarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASinMovimientoConsultarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovConsResponse FECAEASinMovimientoConsultarResult;
        
        public FECAEASinMovimientoConsultarResponseBody() {
        }
        
        public FECAEASinMovimientoConsultarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovConsResponse FECAEASinMovimientoConsultarResult) {
            this.FECAEASinMovimientoConsultarResult = FECAEASinMovimientoConsultarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASinMovimientoInformarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASinMovimientoInformar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequestBody Body;
        
        public FECAEASinMovimientoInformarRequest() {
        }
        
        public FECAEASinMovimientoInformarRequest(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASinMovimientoInformarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int PtoVta;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string CAEA;
        
        public FECAEASinMovimientoInformarRequestBody() {
        }
        
        public FECAEASinMovimientoInformarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int PtoVta, string CAEA) {
            this.Auth = Auth;
            this.PtoVta = PtoVta;
            this.CAEA = CAEA;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEASinMovimientoInformarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEASinMovimientoInformarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarResponseBody Body;
        
        public FECAEASinMovimientoInformarResponse() {
        }
        
        public FECAEASinMovimientoInformarResponse(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovimientoInformarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEASinMovimientoInformarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEASinMovResponse FECAEASinMovimientoInformarResult;
        
        public FECAEASinMovimientoInformarResponseBody() {
        }
        
        public FECAEASinMovimientoInformarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEASinMovResponse FECAEASinMovimientoInformarResult) {
            this.FECAEASinMovimientoInformarResult = FECAEASinMovimientoInformarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEAConsultarRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEAConsultar", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequestBody Body;
        
        public FECAEAConsultarRequest() {
        }
        
        public FECAEAConsultarRequest(PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEAConsultarRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int Periodo;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public short Orden;
        
        public FECAEAConsultarRequestBody() {
        }
        
        public FECAEAConsultarRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, int Periodo, short Orden) {
            this.Auth = Auth;
            this.Periodo = Periodo;
            this.Orden = Orden;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FECAEAConsultarResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FECAEAConsultarResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarResponseBody Body;
        
        public FECAEAConsultarResponse() {
        }
        
        public FECAEAConsultarResponse(PuntoDeVenta.AFIP.wsfe1.FECAEAConsultarResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEAConsultarResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEAConsultarResult;
        
        public FECAEAConsultarResponseBody() {
        }
        
        public FECAEAConsultarResponseBody(PuntoDeVenta.AFIP.wsfe1.FECAEAGetResponse FECAEAConsultarResult) {
            this.FECAEAConsultarResult = FECAEAConsultarResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetCotizacionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetCotizacion", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequestBody Body;
        
        public FEParamGetCotizacionRequest() {
        }
        
        public FEParamGetCotizacionRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetCotizacionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string MonId;
        
        public FEParamGetCotizacionRequestBody() {
        }
        
        public FEParamGetCotizacionRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth, string MonId) {
            this.Auth = Auth;
            this.MonId = MonId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetCotizacionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetCotizacionResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionResponseBody Body;
        
        public FEParamGetCotizacionResponse() {
        }
        
        public FEParamGetCotizacionResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetCotizacionResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetCotizacionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FECotizacionResponse FEParamGetCotizacionResult;
        
        public FEParamGetCotizacionResponseBody() {
        }
        
        public FEParamGetCotizacionResponseBody(PuntoDeVenta.AFIP.wsfe1.FECotizacionResponse FEParamGetCotizacionResult) {
            this.FEParamGetCotizacionResult = FEParamGetCotizacionResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposTributosRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposTributos", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequestBody Body;
        
        public FEParamGetTiposTributosRequest() {
        }
        
        public FEParamGetTiposTributosRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposTributosRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposTributosResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FETributoResponse FEParamGetTiposTributosResult;
        
        public FEParamGetTiposTributosResponseBody() {
        }
        
        public FEParamGetTiposTributosResponseBody(PuntoDeVenta.AFIP.wsfe1.FETributoResponse FEParamGetTiposTributosResult) {
            this.FEParamGetTiposTributosResult = FEParamGetTiposTributosResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposMonedasRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposMonedas", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequestBody Body;
        
        public FEParamGetTiposMonedasRequest() {
        }
        
        public FEParamGetTiposMonedasRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposMonedasRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposMonedasRequestBody() {
        }
        
        public FEParamGetTiposMonedasRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposMonedasResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposMonedasResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasResponseBody Body;
        
        public FEParamGetTiposMonedasResponse() {
        }
        
        public FEParamGetTiposMonedasResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposMonedasResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposMonedasResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.MonedaResponse FEParamGetTiposMonedasResult;
        
        public FEParamGetTiposMonedasResponseBody() {
        }
        
        public FEParamGetTiposMonedasResponseBody(PuntoDeVenta.AFIP.wsfe1.MonedaResponse FEParamGetTiposMonedasResult) {
            this.FEParamGetTiposMonedasResult = FEParamGetTiposMonedasResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposIvaRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposIva", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequestBody Body;
        
        public FEParamGetTiposIvaRequest() {
        }
        
        public FEParamGetTiposIvaRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposIvaRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposIvaRequestBody() {
        }
        
        public FEParamGetTiposIvaRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposIvaResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposIvaResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaResponseBody Body;
        
        public FEParamGetTiposIvaResponse() {
        }
        
        public FEParamGetTiposIvaResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposIvaResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposIvaResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.IvaTipoResponse FEParamGetTiposIvaResult;
        
        public FEParamGetTiposIvaResponseBody() {
        }
        
        public FEParamGetTiposIvaResponseBody(PuntoDeVenta.AFIP.wsfe1.IvaTipoResponse FEParamGetTiposIvaResult) {
            this.FEParamGetTiposIvaResult = FEParamGetTiposIvaResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposOpcionalRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposOpcionalRequestBody() {
        }
        
        public FEParamGetTiposOpcionalRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposOpcionalResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.OpcionalTipoResponse FEParamGetTiposOpcionalResult;
        
        public FEParamGetTiposOpcionalResponseBody() {
        }
        
        public FEParamGetTiposOpcionalResponseBody(PuntoDeVenta.AFIP.wsfe1.OpcionalTipoResponse FEParamGetTiposOpcionalResult) {
            this.FEParamGetTiposOpcionalResult = FEParamGetTiposOpcionalResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposConceptoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposConcepto", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequestBody Body;
        
        public FEParamGetTiposConceptoRequest() {
        }
        
        public FEParamGetTiposConceptoRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposConceptoRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposConceptoRequestBody() {
        }
        
        public FEParamGetTiposConceptoRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposConceptoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposConceptoResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoResponseBody Body;
        
        public FEParamGetTiposConceptoResponse() {
        }
        
        public FEParamGetTiposConceptoResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposConceptoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposConceptoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.ConceptoTipoResponse FEParamGetTiposConceptoResult;
        
        public FEParamGetTiposConceptoResponseBody() {
        }
        
        public FEParamGetTiposConceptoResponseBody(PuntoDeVenta.AFIP.wsfe1.ConceptoTipoResponse FEParamGetTiposConceptoResult) {
            this.FEParamGetTiposConceptoResult = FEParamGetTiposConceptoResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetPtosVentaRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetPtosVenta", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequestBody Body;
        
        public FEParamGetPtosVentaRequest() {
        }
        
        public FEParamGetPtosVentaRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetPtosVentaRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetPtosVentaRequestBody() {
        }
        
        public FEParamGetPtosVentaRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetPtosVentaResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetPtosVentaResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaResponseBody Body;
        
        public FEParamGetPtosVentaResponse() {
        }
        
        public FEParamGetPtosVentaResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetPtosVentaResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetPtosVentaResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEPtoVentaResponse FEParamGetPtosVentaResult;
        
        public FEParamGetPtosVentaResponseBody() {
        }
        
        public FEParamGetPtosVentaResponseBody(PuntoDeVenta.AFIP.wsfe1.FEPtoVentaResponse FEParamGetPtosVentaResult) {
            this.FEParamGetPtosVentaResult = FEParamGetPtosVentaResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposCbteRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposCbte", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequestBody Body;
        
        public FEParamGetTiposCbteRequest() {
        }
        
        public FEParamGetTiposCbteRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposCbteRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposCbteRequestBody() {
        }
        
        public FEParamGetTiposCbteRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposCbteResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposCbteResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteResponseBody Body;
        
        public FEParamGetTiposCbteResponse() {
        }
        
        public FEParamGetTiposCbteResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposCbteResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposCbteResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.CbteTipoResponse FEParamGetTiposCbteResult;
        
        public FEParamGetTiposCbteResponseBody() {
        }
        
        public FEParamGetTiposCbteResponseBody(PuntoDeVenta.AFIP.wsfe1.CbteTipoResponse FEParamGetTiposCbteResult) {
            this.FEParamGetTiposCbteResult = FEParamGetTiposCbteResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposDocRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposDoc", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequestBody Body;
        
        public FEParamGetTiposDocRequest() {
        }
        
        public FEParamGetTiposDocRequest(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposDocRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposDocRequestBody() {
        }
        
        public FEParamGetTiposDocRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposDocResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposDocResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocResponseBody Body;
        
        public FEParamGetTiposDocResponse() {
        }
        
        public FEParamGetTiposDocResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposDocResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposDocResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.DocTipoResponse FEParamGetTiposDocResult;
        
        public FEParamGetTiposDocResponseBody() {
        }
        
        public FEParamGetTiposDocResponseBody(PuntoDeVenta.AFIP.wsfe1.DocTipoResponse FEParamGetTiposDocResult) {
            this.FEParamGetTiposDocResult = FEParamGetTiposDocResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEParamGetTiposPaisesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth;
        
        public FEParamGetTiposPaisesRequestBody() {
        }
        
        public FEParamGetTiposPaisesRequestBody(PuntoDeVenta.AFIP.wsfe1.FEAuthRequest Auth) {
            this.Auth = Auth;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class FEParamGetTiposPaisesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FEParamGetTiposPaisesResponse", Namespace="http://ar.gov.afip.dif.FEV1/", Order=0)]
        public PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesResponseBody Body;
        
        public FEParamGetTiposPaisesResponse() {
        }
        
        public FEParamGetTiposPaisesResponse(PuntoDeVenta.AFIP.wsfe1.FEParamGetTiposPaisesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FEAuthRequest")]
    public class FEAuthRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SignField;
        
        private long CuitField;
        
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
        public string Token {
            get {
                return this.TokenField;
            }
            set {
                if ((object.ReferenceEquals(this.TokenField, value) != true)) {
                    this.TokenField = value;
                    this.RaisePropertyChanged("Token");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public string Sign {
            get {
                return this.SignField;
            }
            set {
                if ((object.ReferenceEquals(this.SignField, value) != true)) {
                    this.SignField = value;
                    this.RaisePropertyChanged("Sign");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public long Cuit {
            get {
                return this.CuitField;
            }
            set {
                if ((this.CuitField.Equals(value) != true)) {
                    this.CuitField = value;
                    this.RaisePropertyChanged("Cuit");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAERequest")]
    public class FECAERequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.FECAECabRequest FeCabReqField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.FECAEDetRequest[] FeDetReqField;
        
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
        public PuntoDeVenta.AFIP.wsfe1.FECAECabRequest FeCabReq {
            get {
                return this.FeCabReqField;
            }
            set {
                if ((object.ReferenceEquals(this.FeCabReqField, value) != true)) {
                    this.FeCabReqField = value;
                    this.RaisePropertyChanged("FeCabReq");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public PuntoDeVenta.AFIP.wsfe1.FECAEDetRequest[] FeDetReq {
            get {
                return this.FeDetReqField;
            }
            set {
                if ((object.ReferenceEquals(this.FeDetReqField, value) != true)) {
                    this.FeDetReqField = value;
                    this.RaisePropertyChanged("FeDetReq");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAECabRequest")]
    public class FECAECabRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int CantRegField;
        
        private int PtoVtaField;
        
        private int CbteTipoField;
        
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
        public int CantReg {
            get {
                return this.CantRegField;
            }
            set {
                if ((this.CantRegField.Equals(value) != true)) {
                    this.CantRegField = value;
                    this.RaisePropertyChanged("CantReg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public int PtoVta {
            get {
                return this.PtoVtaField;
            }
            set {
                if ((this.PtoVtaField.Equals(value) != true)) {
                    this.PtoVtaField = value;
                    this.RaisePropertyChanged("PtoVta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int CbteTipo {
            get {
                return this.CbteTipoField;
            }
            set {
                if ((this.CbteTipoField.Equals(value) != true)) {
                    this.CbteTipoField = value;
                    this.RaisePropertyChanged("CbteTipo");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEDetRequest")]
    public class FECAEDetRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int ConceptoField;
        
        private int DocTipoField;
        
        private long DocNroField;
        
        private long CbteDesdeField;
        
        private long CbteHastaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CbteFchField;
        
        private double ImpTotalField;
        
        private double ImpTotConcField;
        
        private double ImpNetoField;
        
        private double ImpOpExField;
        
        private double ImpTribField;
        
        private double ImpIVAField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchServDesdeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchServHastaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FchVtoPagoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MonIdField;
        
        private double MonCotizField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.Tributo[] TributosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.AlicIva[] IvaField;
        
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
        public int Concepto {
            get {
                return this.ConceptoField;
            }
            set {
                if ((this.ConceptoField.Equals(value) != true)) {
                    this.ConceptoField = value;
                    this.RaisePropertyChanged("Concepto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public int DocTipo {
            get {
                return this.DocTipoField;
            }
            set {
                if ((this.DocTipoField.Equals(value) != true)) {
                    this.DocTipoField = value;
                    this.RaisePropertyChanged("DocTipo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public long DocNro {
            get {
                return this.DocNroField;
            }
            set {
                if ((this.DocNroField.Equals(value) != true)) {
                    this.DocNroField = value;
                    this.RaisePropertyChanged("DocNro");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public long CbteDesde {
            get {
                return this.CbteDesdeField;
            }
            set {
                if ((this.CbteDesdeField.Equals(value) != true)) {
                    this.CbteDesdeField = value;
                    this.RaisePropertyChanged("CbteDesde");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public long CbteHasta {
            get {
                return this.CbteHastaField;
            }
            set {
                if ((this.CbteHastaField.Equals(value) != true)) {
                    this.CbteHastaField = value;
                    this.RaisePropertyChanged("CbteHasta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5, EmitDefaultValue=false)]
        public string CbteFch {
            get {
                return this.CbteFchField;
            }
            set {
                if ((object.ReferenceEquals(this.CbteFchField, value) != true)) {
                    this.CbteFchField = value;
                    this.RaisePropertyChanged("CbteFch");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public double ImpTotal {
            get {
                return this.ImpTotalField;
            }
            set {
                if ((this.ImpTotalField.Equals(value) != true)) {
                    this.ImpTotalField = value;
                    this.RaisePropertyChanged("ImpTotal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public double ImpTotConc {
            get {
                return this.ImpTotConcField;
            }
            set {
                if ((this.ImpTotConcField.Equals(value) != true)) {
                    this.ImpTotConcField = value;
                    this.RaisePropertyChanged("ImpTotConc");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=8)]
        public double ImpNeto {
            get {
                return this.ImpNetoField;
            }
            set {
                if ((this.ImpNetoField.Equals(value) != true)) {
                    this.ImpNetoField = value;
                    this.RaisePropertyChanged("ImpNeto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public double ImpOpEx {
            get {
                return this.ImpOpExField;
            }
            set {
                if ((this.ImpOpExField.Equals(value) != true)) {
                    this.ImpOpExField = value;
                    this.RaisePropertyChanged("ImpOpEx");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=10)]
        public double ImpTrib {
            get {
                return this.ImpTribField;
            }
            set {
                if ((this.ImpTribField.Equals(value) != true)) {
                    this.ImpTribField = value;
                    this.RaisePropertyChanged("ImpTrib");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=11)]
        public double ImpIVA {
            get {
                return this.ImpIVAField;
            }
            set {
                if ((this.ImpIVAField.Equals(value) != true)) {
                    this.ImpIVAField = value;
                    this.RaisePropertyChanged("ImpIVA");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12, EmitDefaultValue=false)]
        public string FchServDesde {
            get {
                return this.FchServDesdeField;
            }
            set {
                if ((object.ReferenceEquals(this.FchServDesdeField, value) != true)) {
                    this.FchServDesdeField = value;
                    this.RaisePropertyChanged("FchServDesde");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13, EmitDefaultValue=false)]
        public string FchServHasta {
            get {
                return this.FchServHastaField;
            }
            set {
                if ((object.ReferenceEquals(this.FchServHastaField, value) != true)) {
                    this.FchServHastaField = value;
                    this.RaisePropertyChanged("FchServHasta");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14, EmitDefaultValue=false)]
        public string FchVtoPago {
            get {
                return this.FchVtoPagoField;
            }
            set {
                if ((object.ReferenceEquals(this.FchVtoPagoField, value) != true)) {
                    this.FchVtoPagoField = value;
                    this.RaisePropertyChanged("FchVtoPago");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15, EmitDefaultValue=false)]
        public string MonId {
            get {
                return this.MonIdField;
            }
            set {
                if ((object.ReferenceEquals(this.MonIdField, value) != true)) {
                    this.MonIdField = value;
                    this.RaisePropertyChanged("MonId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=16)]
        public double MonCotiz {
            get {
                return this.MonCotizField;
            }
            set {
                if ((this.MonCotizField.Equals(value) != true)) {
                    this.MonCotizField = value;
                    this.RaisePropertyChanged("MonCotiz");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17, EmitDefaultValue=false)]
        public PuntoDeVenta.AFIP.wsfe1.Tributo[] Tributos {
            get {
                return this.TributosField;
            }
            set {
                if ((object.ReferenceEquals(this.TributosField, value) != true)) {
                    this.TributosField = value;
                    this.RaisePropertyChanged("Tributos");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=18, EmitDefaultValue=false)]
        public PuntoDeVenta.AFIP.wsfe1.AlicIva[] Iva {
            get {
                return this.IvaField;
            }
            set {
                if ((object.ReferenceEquals(this.IvaField, value) != true)) {
                    this.IvaField = value;
                    this.RaisePropertyChanged("Iva");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="AlicIva")]
    public class AlicIva : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int IdField;
        
        private double BaseImpField;
        
        private double ImporteField;
        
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
        public int Id {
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public double BaseImp {
            get {
                return this.BaseImpField;
            }
            set {
                if ((this.BaseImpField.Equals(value) != true)) {
                    this.BaseImpField = value;
                    this.RaisePropertyChanged("BaseImp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public double Importe {
            get {
                return this.ImporteField;
            }
            set {
                if ((this.ImporteField.Equals(value) != true)) {
                    this.ImporteField = value;
                    this.RaisePropertyChanged("Importe");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEResponse")]
    public class FECAEResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.FECAEDetResponse[] FeDetRespField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.Err[] ErrorsField;
        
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
        public PuntoDeVenta.AFIP.wsfe1.FECAEDetResponse[] FeDetResp {
            get {
                return this.FeDetRespField;
            }
            set {
                if ((object.ReferenceEquals(this.FeDetRespField, value) != true)) {
                    this.FeDetRespField = value;
                    this.RaisePropertyChanged("FeDetResp");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public PuntoDeVenta.AFIP.wsfe1.Err[] Errors {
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEDetResponse")]
    public class FECAEDetResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultadoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.Obs[] ObservacionesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CAEField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CAEFchVtoField;
        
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
        public string Resultado {
            get {
                return this.ResultadoField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultadoField, value) != true)) {
                    this.ResultadoField = value;
                    this.RaisePropertyChanged("Resultado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
        public PuntoDeVenta.AFIP.wsfe1.Obs[] Observaciones {
            get {
                return this.ObservacionesField;
            }
            set {
                if ((object.ReferenceEquals(this.ObservacionesField, value) != true)) {
                    this.ObservacionesField = value;
                    this.RaisePropertyChanged("Observaciones");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2, EmitDefaultValue=false)]
        public string CAE {
            get {
                return this.CAEField;
            }
            set {
                if ((object.ReferenceEquals(this.CAEField, value) != true)) {
                    this.CAEField = value;
                    this.RaisePropertyChanged("CAE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3, EmitDefaultValue=false)]
        public string CAEFchVto {
            get {
                return this.CAEFchVtoField;
            }
            set {
                if ((object.ReferenceEquals(this.CAEFchVtoField, value) != true)) {
                    this.CAEFchVtoField = value;
                    this.RaisePropertyChanged("CAEFchVto");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="Err")]
    public class Err : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1, EmitDefaultValue=false)]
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="Evt")]
    public class Evt : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECompConsultaReq")]
    public class FECompConsultaReq : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int CbteTipoField;
        
        private long CbteNroField;
        
        private int PtoVtaField;
        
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
        public int CbteTipo {
            get {
                return this.CbteTipoField;
            }
            set {
                if ((this.CbteTipoField.Equals(value) != true)) {
                    this.CbteTipoField = value;
                    this.RaisePropertyChanged("CbteTipo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public long CbteNro {
            get {
                return this.CbteNroField;
            }
            set {
                if ((this.CbteNroField.Equals(value) != true)) {
                    this.CbteNroField = value;
                    this.RaisePropertyChanged("CbteNro");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int PtoVta {
            get {
                return this.PtoVtaField;
            }
            set {
                if ((this.PtoVtaField.Equals(value) != true)) {
                    this.PtoVtaField = value;
                    this.RaisePropertyChanged("PtoVta");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECompConsultaResponse")]
    public class FECompConsultaResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private PuntoDeVenta.AFIP.wsfe1.FECompConsResponse ResultGetField;
        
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
        public PuntoDeVenta.AFIP.wsfe1.FECompConsResponse ResultGet {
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECompConsResponse")]
    public class FECompConsResponse : PuntoDeVenta.AFIP.wsfe1.FECAEDetRequest {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultadoField;
        
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Resultado {
            get {
                return this.ResultadoField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultadoField, value) != true)) {
                    this.ResultadoField = value;
                    this.RaisePropertyChanged("Resultado");
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="DummyResponse")]
    public class DummyResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEARequest")]
    public class FECAEARequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEAResponse")]
    public class FECAEAResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEAGetResponse")]
    public class FECAEAGetResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEASinMovConsResponse")]
    public class FECAEASinMovConsResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECAEASinMovResponse")]
    public class FECAEASinMovResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FECotizacionResponse")]
    public class FECotizacionResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="ConceptoTipoResponse")]
    public class ConceptoTipoResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="CbteTipoResponse")]
    public class CbteTipoResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="DocTipoResponse")]
    public class DocTipoResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://ar.gov.afip.dif.FEV1/", Name="FEPaisResponse")]
    public class FEPaisResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
}
