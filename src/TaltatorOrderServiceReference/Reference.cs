namespace IS.DaldeNia.DAL.GISGMP.TaltatorOrderServiceReference {
    using System.Diagnostics;
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TaltatorOrderServiceReference.ITaltatorOrderService")]
    public interface ITaltatorOrderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITaltatorOrderService/SetStatus", ReplyAction="http://tempuri.org/ITaltatorOrderService/SetStatusResponse")]
        string SetStatus(string requestId, long orderId, long statusCode, string comment, string author, bool isSetTestHeader, byte[] byteArray);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITaltatorOrderService/SetStatus71", ReplyAction="http://tempuri.org/ITaltatorOrderService/SetStatus71Response")]
        string SetStatus71(string requestId, string caseNumber, long orderId, long statusCode, string comment, string author, string inspectorateAddress, bool isSetTestHeader, System.Nullable<System.DateTime> recordDatetime, string modeRecord);
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class TaltatorOrderServiceClient : System.ServiceModel.ClientBase<ITaltatorOrderService>, ITaltatorOrderService {
        
        /// <remarks/>
        public TaltatorOrderServiceClient() {
        }
        
        /// <remarks/>
        public TaltatorOrderServiceClient(string endpointConfigurationName) : 
                base(new System.ServiceModel.BasicHttpBinding(), new System.ServiceModel.EndpointAddress("http://localhost/")) {
        }
        
        /// <remarks/>
        public TaltatorOrderServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(new System.ServiceModel.BasicHttpBinding(), new System.ServiceModel.EndpointAddress(remoteAddress)) {
        }
        
        /// <remarks/>
        public TaltatorOrderServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(new System.ServiceModel.BasicHttpBinding(), remoteAddress) {
        }
        
        /// <remarks/>
        public TaltatorOrderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public string SetStatus(string requestId, long orderId, long statusCode, string comment, string author, bool isSetTestHeader, byte[] byteArray) {
            return base.Channel.SetStatus(requestId, orderId, statusCode, comment, author, isSetTestHeader, byteArray);
        }
        
        /// <remarks/>
        public string SetStatus71(string requestId, string caseNumber, long orderId, long statusCode, string comment, string author, string inspectorateAddress, bool isSetTestHeader, System.Nullable<System.DateTime> recordDatetime, string modeRecord) {
            return base.Channel.SetStatus71(requestId, caseNumber, orderId, statusCode, comment, author, inspectorateAddress, isSetTestHeader, recordDatetime, modeRecord);
        }
    }
}
