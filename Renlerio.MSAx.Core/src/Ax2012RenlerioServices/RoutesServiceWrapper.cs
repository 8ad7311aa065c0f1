namespace Renlerio.MSAx.Core.Ax2012RenlerioServices
{
    /// <summary>
    /// The type Routes service find response.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceFindResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class RoutesServiceFindResponse
    {
        /// <summary>
        /// The routes.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute( Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes", Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceFindResponse"/> class.
        /// </summary>
        public RoutesServiceFindResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceFindResponse"/> class.
        /// </summary>
        /// <param name="Routes">The routes.</param>
        public RoutesServiceFindResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes)
        {
            // The Routes document is kept by reference, not copied, so later changes to the passed
            // AxdRoutes show up in this response. The element namespace on the field is the
            // 2008/01 Routes documents namespace, while the wrapper uses the tempuri namespace;
            // changing either breaks matching against the service's SOAP body.
            this.Routes = Routes;
        }
    }

    /// <summary>
    /// The type Routes service get changed keys response.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceGetChangedKeysResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class RoutesServiceGetChangedKeysResponse
    {

        /// <summary>
        /// The entity key page.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute( Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceGetChangedKeysResponse"/> class.
        /// </summary>
        public RoutesServiceGetChangedKeysResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceGetChangedKeysResponse"/> class.
        /// </summary>
        /// <param name="EntityKeyPage">The entity key page.</param>
        public RoutesServiceGetChangedKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            // The key page is stored as given; a null argument leaves EntityKeyPage null, and the
            // serializer then writes no element or an empty wrapper rather than failing here.
            this.EntityKeyPage = EntityKeyPage;
        }
    }

    /// <summary>
    /// The type Routes service get keys response.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceGetKeysResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class RoutesServiceGetKeysResponse
    {

        /// <summary>
        /// The entity key page.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute( Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage", Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2011/02/documents/EntityKeyPage")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceGetKeysResponse"/> class.
        /// </summary>
        public RoutesServiceGetKeysResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceGetKeysResponse"/> class.
        /// </summary>
        /// <param name="EntityKeyPage">The entity key page.</param>
        public RoutesServiceGetKeysResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.EntityKeyPage EntityKeyPage)
        {
            // Same shape as the changed-keys response: one EntityKeyPage body member at Order 0 in
            // the EntityKeyPage 2011/02 namespace. Both wrapper names and this namespace must
            // match what the service sends, or deserialization leaves the field null without an
            // error.
            this.EntityKeyPage = EntityKeyPage;
        }
    }

    /// <summary>
    /// The type Routes service read response.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="RoutesServiceReadResponse", WrapperNamespace="http://tempuri.org", IsWrapped=true)]
    public class RoutesServiceReadResponse
    {
        /// <summary>
        /// The routes.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute( Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes", Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/dynamics/2008/01/documents/Routes")]
        public Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceReadResponse"/> class.
        /// </summary>
        public RoutesServiceReadResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoutesServiceReadResponse"/> class.
        /// </summary>
        /// <param name="Routes">The routes.</param>
        public RoutesServiceReadResponse(Renlerio.MSAx.Core.Ax2012RenlerioServices.AxdRoutes Routes)
        {
            // Read and find responses carry the same AxdRoutes body member; only the wrapper name
            // differs. Because IsWrapped is true, the wrapper element name
            // RoutesServiceReadResponse must be kept exactly as the service emits it, and Order 0
            // fixes this as the only body member.
            this.Routes = Routes;
        }
    }
}
