namespace PuntoDeVenta.SeguridadWS {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SecurityServiceClient : System.ServiceModel.ClientBase<PuntoDeVenta.SeguridadWS.ISecurityService>, PuntoDeVenta.SeguridadWS.ISecurityService {
        
        public SecurityServiceClient() {
        }
        
        public SecurityServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public string IsValid(string identidad, string publicKey) {
            return base.Channel.IsValid(identidad, publicKey);
        }
        
        public string IsValid2(string identidad, string publicKey, string email) {
            return base.Channel.IsValid2(identidad, publicKey, email);
        }
        
        public bool AIS(string xml, string nombre, string comercio, string email) {
            return base.Channel.AIS(xml, nombre, comercio, email);
        }
        
        public string SaveImage(byte[] bytes, string name, string key) {
            return base.Channel.SaveImage(bytes, name, key);
        }
        
        public string IAS(string email) {
            return base.Channel.IAS(email);
        }
        
        public string IASv272(string email, string info) {
            return base.Channel.IASv272(email, info);
        }
        
        public string KVP(string email) {
            return base.Channel.KVP(email);
        }
    }
}
