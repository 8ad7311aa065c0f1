namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    /// <summary>
    /// This class is auto generated using WCF Dynamic Proxy.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Exp_LeanEntrySingleServiceClient : System.ServiceModel.ClientBase<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService>, Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService
    {

        /// <summary>
        /// Initializes a new instance of the Exp_LeanEntrySingleServiceClient class.
        /// </summary>
        public Exp_LeanEntrySingleServiceClient()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Exp_LeanEntrySingleServiceClient class.
        /// </summary>
        /// <param name="endpointConfigurationName">System.String that contains the name of the endpoint configuration</param>
        public Exp_LeanEntrySingleServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Exp_LeanEntrySingleServiceClient class.
        /// </summary>
        /// <param name="endpointConfigurationName">System.String that contains the name of the endpoint configuration</param>
        /// <param name="remoteAddress">The System.String address of the endpoint</param>
        public Exp_LeanEntrySingleServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Exp_LeanEntrySingleServiceClient class.
        /// </summary>
        /// <param name="endpointConfigurationName">System.String that contains the name of the endpoint configuration</param>
        /// <param name="remoteAddress">A System.ServiceModel.EndpointAddress that contains the address of the endpoint</param>
        public Exp_LeanEntrySingleServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Exp_LeanEntrySingleServiceClient class.
        /// </summary>
        /// <param name="binding">A System.ServiceModel.Channels.Binding with which to call the endpoint</param>
        /// <param name="remoteAddress">A System.ServiceModel.EndpointAddress that contains the address of the endpoint</param>
        public Exp_LeanEntrySingleServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.find(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest request)
        {
            return base.Channel.find(request);
        }

        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle find(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).find(inValue);
            return retVal.Exp_LeanEntrySingle;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.findAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest request)
        {
            return base.Channel.findAsync(request);
        }

        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindResponse> findAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.QueryCriteria QueryCriteria)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceFindRequest();
            inValue.CallContext = CallContext;
            inValue.QueryCriteria = QueryCriteria;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).findAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.read(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest request)
        {
            return base.Channel.read(request);
        }

        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle read(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).read(inValue);
            return retVal.Exp_LeanEntrySingle;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.readAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest request)
        {
            return base.Channel.readAsync(request);
        }

        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadResponse> readAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceReadRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).readAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.create(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest request)
        {
            return base.Channel.create(request);
        }

        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] create(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).create(inValue);
            return retVal.EntityKeyList;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.createAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest request)
        {
            return base.Channel.createAsync(request);
        }

        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateResponse> createAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceCreateRequest();
            inValue.CallContext = CallContext;
            inValue.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).createAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateResponse Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.update(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest request)
        {
            return base.Channel.update(request);
        }

        public void update(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateResponse retVal = ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).update(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateResponse> Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService.updateAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest request)
        {
            return base.Channel.updateAsync(request);
        }

        public System.Threading.Tasks.Task<Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateResponse> updateAsync(Renlerio.MSAx.Core.Ax2012RenlerioServices.CallContext CallContext, Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKey[] EntityKeyList, Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdExp_LeanEntrySingle Exp_LeanEntrySingle)
        {
            Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest inValue = new Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleServiceUpdateRequest();
            inValue.CallContext = CallContext;
            inValue.EntityKeyList = EntityKeyList;
            inValue.Exp_LeanEntrySingle = Exp_LeanEntrySingle;
            return ((Renlerio.MSAx.Core.Ax2012RenlerioServices.Exp_LeanEntrySingleService)(this)).updateAsync(inValue);
        }
    }
}
