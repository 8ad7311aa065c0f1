using System.CodeDom;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.CodeunitModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    /// <summary>
    /// Represents the abstraction over the underlying after save codeunit on the NAV side.
    /// </summary>
    internal class MSNavAfterSaveCodeunitProxy : MSNavCodeunitProxyBase<IAfterSaveServiceClient>
    {
        private readonly string _webServiceName;

        private readonly string _afterSaveFunctionName;

        /// <summary>
        /// Initializes a new instance of <see cref="MSNavAfterSaveCodeunitProxy"/>.
        /// </summary>
        internal MSNavAfterSaveCodeunitProxy(NavContext navContext, NetworkCredential credentialOverride, string webServiceName, string afterSaveFunctionName)
            : base(navContext, credentialOverride)
        {
            _webServiceName = webServiceName;
            _afterSaveFunctionName = afterSaveFunctionName;
        }

        /// <summary>
        /// Gets the name of the service client.
        /// </summary>
        /// <value>The name of the service client.</value>
        protected override string ClientTypeName
        {
            // The generated client class name is the service name plus "_PortClient"; for example,
            // service "PostDoc" gives "PostDoc_PortClient".
            get { return _webServiceName + "_PortClient"; }
        }

        /// <summary>
        /// Gets the name of the MSNav web service as it's defined in the web service.
        /// </summary>
        /// <value>The name of the web service.</value>
        /// <remarks>This is not the same as <see cref="ClientTypeName"/>. A service name X may have more than one clients defined.</remarks>
        protected override string MSNavServiceName
        {
            get { return _webServiceName; }
        }

        /// <summary>
        /// Gets the type of the object underlying proxy provides the abstraction over.
        /// </summary>
        /// <value>The type of the object.</value>
        protected override MSNavObjectType ObjectType
        {
            get { return MSNavObjectType.Codeunit; }
        }

        public override PreDefinedCodeunitType CodeunitType => PreDefinedCodeunitType.AfterSave;

        public override object Call(params object[] parameters)
        {
            // This expects at least two string arguments, the document type and then the document
            // number; fewer throws IndexOutOfRangeException and a non-string throws
            // InvalidCastException.
            return AfterSave((string)parameters[0], (string)parameters[1]);
        }


        /// <summary>
        /// Invoked on the events of the code compiler triggered by ServiceReferenceProxyWrapper.
        /// </summary>
        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // This adds a fixed-name wrapper to the generated client so that the interface can
            // call one known method whatever the configured function name is.
            var saveMethod = new CodeMemberMethod();

            saveMethod.Name = "_AfterSaveFunction_";
            saveMethod.ReturnType = new CodeTypeReference(typeof(string));
            
            saveMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "documentType"));
            saveMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "documentNo"));

            // The function name is pasted into the source as is, so it must match a method on the
            // generated client or compilation fails.
            saveMethod.Statements.Add(new CodeSnippetExpression("return " + _afterSaveFunctionName + "(documentType, documentNo);"));

            saveMethod.Attributes = MemberAttributes.Public;

            this.AddMethod(e.CodeCompileUnit, saveMethod);
            
            // The base handler runs after the method is added, so it sees the extended compile
            // unit.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public string AfterSave(string entityType, string entityId)
        {
            return this.ExecuteWithHeader(proxy => proxy._AfterSaveFunction_(entityType, entityId));
        }
    }
}
