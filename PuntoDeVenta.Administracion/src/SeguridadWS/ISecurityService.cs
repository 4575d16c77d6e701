namespace PuntoDeVenta.SeguridadWS {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SeguridadWS.ISecurityService")]
    public interface ISecurityService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/IsValid", ReplyAction="http://tempuri.org/ISecurityService/IsValidResponse")]
        string IsValid(string identidad, string publicKey);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/IsValid2", ReplyAction="http://tempuri.org/ISecurityService/IsValid2Response")]
        string IsValid2(string identidad, string publicKey, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/AIS", ReplyAction="http://tempuri.org/ISecurityService/AISResponse")]
        bool AIS(string xml, string nombre, string comercio, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/SaveImage", ReplyAction="http://tempuri.org/ISecurityService/SaveImageResponse")]
        string SaveImage(byte[] bytes, string name, string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/IAS", ReplyAction="http://tempuri.org/ISecurityService/IASResponse")]
        string IAS(string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/IASv272", ReplyAction="http://tempuri.org/ISecurityService/IASv272Response")]
        string IASv272(string email, string info);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISecurityService/KVP", ReplyAction="http://tempuri.org/ISecurityService/KVPResponse")]
        string KVP(string email);
    }
}
