namespace LoadTestApp.MasterTestService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MasterTestService.IMasterTestService")]
    public interface IMasterTestService {

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterTestService/runTest", ReplyAction="http://tempuri.org/IMasterTestService/runTestResponse")]
        string[] runTest(string ip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterTestService/runTest", ReplyAction="http://tempuri.org/IMasterTestService/runTestResponse")]
        System.Threading.Tasks.Task<string[]> runTestAsync(string ip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterTestService/getTime", ReplyAction="http://tempuri.org/IMasterTestService/getTimeResponse")]
        string getTime();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterTestService/getTime", ReplyAction="http://tempuri.org/IMasterTestService/getTimeResponse")]
        System.Threading.Tasks.Task<string> getTimeAsync();
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class MasterTestServiceClient : System.ServiceModel.ClientBase<LoadTestApp.MasterTestService.IMasterTestService>, LoadTestApp.MasterTestService.IMasterTestService {
        
        public MasterTestServiceClient() {
        }
        
        public MasterTestServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MasterTestServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterTestServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterTestServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string[] runTest(string ip) {
            return base.Channel.runTest(ip);
        }
        
        public System.Threading.Tasks.Task<string[]> runTestAsync(string ip) {
            return base.Channel.runTestAsync(ip);
        }
        
        public string getTime() {
            return base.Channel.getTime();
        }
        
        public System.Threading.Tasks.Task<string> getTimeAsync() {
            return base.Channel.getTimeAsync();
        }
    }
}
