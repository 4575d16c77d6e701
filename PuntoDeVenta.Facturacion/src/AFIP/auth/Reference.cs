namespace PuntoDeVenta.AFIP.auth {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://wsaa.view.sua.dvadac.desein.afip.gov", ConfigurationName="AFIP.auth.LoginCMS")]
    public interface LoginCMS {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="loginCmsReturn")]
        string loginCms(string in0);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LoginCMSClient : System.ServiceModel.ClientBase<PuntoDeVenta.AFIP.auth.LoginCMS>, PuntoDeVenta.AFIP.auth.LoginCMS {
        
        public LoginCMSClient() {
        }
        
        public string loginCms(string in0) {
            return base.Channel.loginCms(in0);
        }
    }
}
