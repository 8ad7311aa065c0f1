/*
 * Defines the request and reply messages for a publishing service's file operations (listing
 * available files, downloading, deleting, uploading) and for a status query, shaped for WCF
 * message-contract serialization. Each of the four request types carries the same twenty-five
 * settings as SOAP headers in one shared XML namespace. Only each operation's own payload goes in
 * the body: a delete flag, file names, or file-info records. Replies return file data as headers,
 * the status reply mixes three headers with one body member, and the delete and upload replies
 * have no members at all. None of the types holds logic: constructors only copy arguments into
 * public fields.
 */
namespace Renlerio.MPC.Common.Network.Services {
    /// <summary>
    /// Request for the available-files operation. IsWrapped=true makes WCF nest the body member
    /// inside a wrapper element named GetAvailableFilesParameters in the publisher namespace, so
    /// renaming either changes the XML on the wire. DebuggerStepThrough makes the debugger step
    /// over these members. EditorBrowsable Advanced hides the type from some IntelliSense listings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="GetAvailableFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetAvailableFilesParameters {
        
        /// <summary>
        /// Sent as a SOAP header named after the field, in the same namespace as every other header
        /// here. It is typed as a string, so a value such as "500" travels as text and nothing in
        /// this type parses or range-checks it.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        /// <summary>
        /// With the parameterless constructor this flag stays false until assigned. Callers that
        /// build the message field by field must set every flag they need.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        /// <summary>
        /// Serialized exactly as assigned; no check or transformation happens in this type.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        /// <summary>
        /// Only describes ConnectionString to the receiver. Nothing in this type encrypts or
        /// decrypts, so the caller must keep the flag in step with the actual form of the string.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        /// <summary>
        /// An independent flag header. No flag in this class is checked against any other here, so
        /// any combination can be sent.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        /// <summary>
        /// Nullable, so "no id given" (HasValue false) and a supplied Guid are separate states the
        /// receiver can tell apart.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        /// <summary>
        /// Plain bool header; false by default.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        /// <summary>
        /// An array, unlike Include, which is a single string. The field holds the caller's array
        /// instance itself, so changing its elements after assignment changes what is serialized.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        /// <summary>
        /// A single string, not a list. Any splitting into several patterns or names is left to the
        /// receiver.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        /// <summary>
        /// One of several credential headers: this JWT, the OAuth access token, the service account
        /// name and password, and the integrated-credentials flag. Nothing here selects among them
        /// or requires any of them to be set.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        /// <summary>
        /// Plain bool header; false unless set.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        /// <summary>
        /// Nullable Guid, like DesignStudioDatabaseId; null means no value was supplied.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        /// <summary>
        /// Separate from CompileOption; both are sent as given, with no relation between them
        /// enforced here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        /// <summary>
        /// Plain bool header; false unless set.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        /// <summary>
        /// Nullable Guid. A request built with the parameterless constructor leaves it null.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        /// <summary>
        /// Another string array kept by reference, like Exclude. An empty array and null are
        /// distinct values for the caller to choose between.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;
        
        /// <summary>
        /// A single string even though the name suggests a list; any parsing of it is left to the
        /// receiver.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string SeriesList;
        
        /// <summary>
        /// Paired with ServiceAccountUserName. The text is held and sent as a header exactly as
        /// assigned.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        /// <summary>
        /// Paired with ServiceAccountPassword; neither field requires the other to be set.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        /// <summary>
        /// Another credential alternative alongside JwtBearerToken.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        /// <summary>
        /// Typed as string, not Uri, so no URL format is checked before the message is sent.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        /// <summary>
        /// Also a plain string; any malformed URL text goes out unchanged.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        /// <summary>
        /// Plain bool header; false unless set.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        /// <summary>
        /// A flag rather than credentials. Setting it does not clear the explicit credential
        /// headers, so both can travel together.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        /// <summary>
        /// A bool rather than a level, so only on or off can be expressed.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        /// <summary>
        /// The only body member, so it is the sole child of the GetAvailableFilesParameters wrapper
        /// element. Order=0 places it first in the body, which matters only if more body members
        /// are added later.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public bool RequestingDelete;
        
        /// <summary>
        /// Creates an empty request: every string, array and nullable Guid starts null and every
        /// bool false.
        /// </summary>
        public GetAvailableFilesParameters() {
        }
        
        /// <summary>
        /// Takes all twenty-six values positionally, in declaration order, with the body flag last.
        /// Many neighbouring parameters share a type (runs of bool and string), so swapping two of
        /// them still compiles; named arguments avoid that.
        /// </summary>
        public GetAvailableFilesParameters(
                    string BatchSize, 
                    bool CompileOption, 
                    string ConnectionString, 
                    bool ConnectionStringEncrypted, 
                    bool CreateArchive, 
                    System.Nullable<System.Guid> DesignStudioDatabaseId, 
                    bool DisplayCoercedData, 
                    string[] Exclude, 
                    string Include, 
                    string JwtBearerToken, 
                    bool NoCircularRefDetection, 
                    System.Nullable<System.Guid> OrganizationId, 
                    bool PreCompile, 
                    bool PublishEmptyColumns, 
                    System.Nullable<System.Guid> PublishId, 
                    string[] Selective, 
                    string SeriesList, 
                    string ServiceAccountPassword, 
                    string ServiceAccountUserName, 
                    string ServiceOAuthAccessToken, 
                    string StatusUrl, 
                    string TargetSiteTemplateUrl, 
                    bool UpdateServerDbRef, 
                    bool UseIntegratedCredentials, 
                    bool Verbosity, 
                    bool RequestingDelete) {
            // Each argument is stored as given, with no validation or null checks.
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            // The array reference is kept, not copied.
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            // The password is kept as plain text in a public field; nothing here masks or clears
            // it.
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
            // The body member is assigned last, matching its place as the final parameter.
            this.RequestingDelete = RequestingDelete;
        }
    }
    
    /// <summary>
    /// Reply to the available-files request. Its only data member, Files, is marked as a header,
    /// not a body member. The GetAvailableFilesResults wrapper element in the body therefore has no
    /// children, and the file list travels in the SOAP header section.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="GetAvailableFilesResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetAvailableFilesResults {
        
        /// <summary>
        /// An array of AvailableFile records. Null and an empty array are different values that
        /// callers should both handle.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.Common.Network.Services.AvailableFile[] Files;
        
        /// <summary>
        /// Empty reply; Files stays null until assigned.
        /// </summary>
        public GetAvailableFilesResults() {
        }
        
        /// <summary>
        /// Convenience constructor for building a reply in one call.
        /// </summary>
        public GetAvailableFilesResults(Renlerio.MPC.Common.Network.Services.AvailableFile[] Files) {
            // Keeps the passed array instance rather than a copy.
            this.Files = Files;
        }
    }
    
    /// <summary>
    /// Download request: the same twenty-five headers as GetAvailableFilesParameters, with the
    /// names of the files to fetch as the single body member inside a DownloadFilesParameters
    /// wrapper. The header fields are declared again here, not inherited. A header added or renamed
    /// in one request type must be repeated in each of the other three to keep them consistent.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DownloadFilesParameters {
        
        /// <summary>
        /// The same text-typed header as in the available-files request, with no parsing here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        /// <summary>
        /// Sent exactly as assigned, as in the other requests.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        /// <summary>
        /// Nullable Guid; null when not supplied.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        /// <summary>
        /// The caller's array instance, kept by reference.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        /// <summary>
        /// One of the credential headers, unchecked here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        /// <summary>
        /// Nullable Guid; left null by the parameterless constructor.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string SeriesList;
        
        /// <summary>
        /// Password text sent as a header, exactly as assigned.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        /// <summary>
        /// A string, so no URL validation happens here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        /// <summary>
        /// On/off only.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        /// <summary>
        /// The file names to download, as the wrapper's only child. A plain string array whose
        /// entries are not checked for emptiness, duplicates or format here.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public string[] Files;
        
        /// <summary>
        /// Empty request with every reference field null and every flag false.
        /// </summary>
        public DownloadFilesParameters() {
        }
        
        /// <summary>
        /// Same parameter order as the available-files constructor, except that the last argument
        /// is a string array of names instead of a bool.
        /// </summary>
        public DownloadFilesParameters(
                    string BatchSize, 
                    bool CompileOption, 
                    string ConnectionString, 
                    bool ConnectionStringEncrypted, 
                    bool CreateArchive, 
                    System.Nullable<System.Guid> DesignStudioDatabaseId, 
                    bool DisplayCoercedData, 
                    string[] Exclude, 
                    string Include, 
                    string JwtBearerToken, 
                    bool NoCircularRefDetection, 
                    System.Nullable<System.Guid> OrganizationId, 
                    bool PreCompile, 
                    bool PublishEmptyColumns, 
                    System.Nullable<System.Guid> PublishId, 
                    string[] Selective, 
                    string SeriesList, 
                    string ServiceAccountPassword, 
                    string ServiceAccountUserName, 
                    string ServiceOAuthAccessToken, 
                    string StatusUrl, 
                    string TargetSiteTemplateUrl, 
                    bool UpdateServerDbRef, 
                    bool UseIntegratedCredentials, 
                    bool Verbosity, 
                    string[] Files) {
            // Plain field copies with no validation.
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
            // Files keeps the caller's array; later edits to it show up in the request.
            this.Files = Files;
        }
    }
    
    /// <summary>
    /// Download reply. FileInfos is a header, so the DownloadFilesResults wrapper in the body is
    /// empty and the returned NewFileInfo records travel in the header section.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFilesResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DownloadFilesResults {
        
        /// <summary>
        /// Null when the reply was built with the parameterless constructor.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public Renlerio.MPC.Common.Network.Services.NewFileInfo[] FileInfos;
        
        /// <summary>
        /// Creates a reply with FileInfos null.
        /// </summary>
        public DownloadFilesResults() {
        }
        
        /// <summary>
        /// Stores the given array without copying it.
        /// </summary>
        public DownloadFilesResults(Renlerio.MPC.Common.Network.Services.NewFileInfo[] FileInfos) {
            this.FileInfos = FileInfos;
        }
    }
    
    /// <summary>
    /// Delete request, with the same headers and constructor shape as DownloadFilesParameters. Only
    /// the wrapper name DeleteFilesParameters tells the two bodies apart, so building the wrong one
    /// of the two types by position goes unnoticed by the compiler.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="DeleteFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class DeleteFilesParameters {
        
        /// <summary>
        /// Header repeated from the other requests; still text, unparsed here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        /// <summary>
        /// Describes ConnectionString only; no encryption takes place in this type.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        /// <summary>
        /// Array kept by reference.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        /// <summary>
        /// Nullable Guid.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string SeriesList;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        /// <summary>
        /// Credential header, paired with the password above it.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        /// <summary>
        /// Plain flag header.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        /// <summary>
        /// The file names targeted by the delete, as the wrapper's only body child. Nothing here
        /// rejects a null or empty array.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public string[] Files;
        
        /// <summary>
        /// Empty request; Files is null until set.
        /// </summary>
        public DeleteFilesParameters() {
        }
        
        /// <summary>
        /// Parameter list identical to the DownloadFilesParameters constructor.
        /// </summary>
        public DeleteFilesParameters(
                    string BatchSize, 
                    bool CompileOption, 
                    string ConnectionString, 
                    bool ConnectionStringEncrypted, 
                    bool CreateArchive, 
                    System.Nullable<System.Guid> DesignStudioDatabaseId, 
                    bool DisplayCoercedData, 
                    string[] Exclude, 
                    string Include, 
                    string JwtBearerToken, 
                    bool NoCircularRefDetection, 
                    System.Nullable<System.Guid> OrganizationId, 
                    bool PreCompile, 
                    bool PublishEmptyColumns, 
                    System.Nullable<System.Guid> PublishId, 
                    string[] Selective, 
                    string SeriesList, 
                    string ServiceAccountPassword, 
                    string ServiceAccountUserName, 
                    string ServiceOAuthAccessToken, 
                    string StatusUrl, 
                    string TargetSiteTemplateUrl, 
                    bool UpdateServerDbRef, 
                    bool UseIntegratedCredentials, 
                    bool Verbosity, 
                    string[] Files) {
            // Straight assignments with no checks.
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
            // The names array is stored by reference.
            this.Files = Files;
        }
    }
    
    /// <summary>
    /// Reply to delete. It has IsWrapped=false and no headers or body members, so the reply has an
    /// empty body and carries no data back to the caller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DeleteFilesResponse {
        
        /// <summary>
        /// The only member is this empty constructor.
        /// </summary>
        public DeleteFilesResponse() {
        }
    }
    
    /// <summary>
    /// Upload request with the same twenty-five headers. The body carries NewFileInfo records, the
    /// same element type that DownloadFilesResults returns, so an array received from a download
    /// can be assigned here directly.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="UploadFilesParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class UploadFilesParameters {
        
        /// <summary>
        /// Same text-typed header as in the other three requests.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string BatchSize;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CompileOption;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ConnectionString;
        
        /// <summary>
        /// A flag that describes ConnectionString only.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool ConnectionStringEncrypted;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool CreateArchive;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> DesignStudioDatabaseId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool DisplayCoercedData;
        
        /// <summary>
        /// Array kept by reference.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Exclude;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string Include;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string JwtBearerToken;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool NoCircularRefDetection;
        
        /// <summary>
        /// Nullable Guid; null when unset.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> OrganizationId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PreCompile;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool PublishEmptyColumns;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.Nullable<System.Guid> PublishId;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] Selective;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string SeriesList;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountPassword;
        
        /// <summary>
        /// Credential header, sent as assigned.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceAccountUserName;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string ServiceOAuthAccessToken;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string StatusUrl;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string TargetSiteTemplateUrl;
        
        /// <summary>
        /// Plain flag header.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UpdateServerDbRef;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool UseIntegratedCredentials;
        
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public bool Verbosity;
        
        /// <summary>
        /// The records to upload, the only body member inside the UploadFilesParameters wrapper.
        /// Unlike in DownloadFilesResults, these records go in the body, not a header.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public Renlerio.MPC.Common.Network.Services.NewFileInfo[] FileInfos;
        
        /// <summary>
        /// Empty request with FileInfos null.
        /// </summary>
        public UploadFilesParameters() {
        }
        
        /// <summary>
        /// Same shape as the other request constructors; the last argument is the NewFileInfo
        /// array.
        /// </summary>
        public UploadFilesParameters(
                    string BatchSize, 
                    bool CompileOption, 
                    string ConnectionString, 
                    bool ConnectionStringEncrypted, 
                    bool CreateArchive, 
                    System.Nullable<System.Guid> DesignStudioDatabaseId, 
                    bool DisplayCoercedData, 
                    string[] Exclude, 
                    string Include, 
                    string JwtBearerToken, 
                    bool NoCircularRefDetection, 
                    System.Nullable<System.Guid> OrganizationId, 
                    bool PreCompile, 
                    bool PublishEmptyColumns, 
                    System.Nullable<System.Guid> PublishId, 
                    string[] Selective, 
                    string SeriesList, 
                    string ServiceAccountPassword, 
                    string ServiceAccountUserName, 
                    string ServiceOAuthAccessToken, 
                    string StatusUrl, 
                    string TargetSiteTemplateUrl, 
                    bool UpdateServerDbRef, 
                    bool UseIntegratedCredentials, 
                    bool Verbosity, 
                    Renlerio.MPC.Common.Network.Services.NewFileInfo[] FileInfos) {
            // No validation; each argument is copied into its field.
            this.BatchSize = BatchSize;
            this.CompileOption = CompileOption;
            this.ConnectionString = ConnectionString;
            this.ConnectionStringEncrypted = ConnectionStringEncrypted;
            this.CreateArchive = CreateArchive;
            this.DesignStudioDatabaseId = DesignStudioDatabaseId;
            this.DisplayCoercedData = DisplayCoercedData;
            this.Exclude = Exclude;
            this.Include = Include;
            this.JwtBearerToken = JwtBearerToken;
            this.NoCircularRefDetection = NoCircularRefDetection;
            this.OrganizationId = OrganizationId;
            this.PreCompile = PreCompile;
            this.PublishEmptyColumns = PublishEmptyColumns;
            this.PublishId = PublishId;
            this.Selective = Selective;
            this.SeriesList = SeriesList;
            this.ServiceAccountPassword = ServiceAccountPassword;
            this.ServiceAccountUserName = ServiceAccountUserName;
            this.ServiceOAuthAccessToken = ServiceOAuthAccessToken;
            this.StatusUrl = StatusUrl;
            this.TargetSiteTemplateUrl = TargetSiteTemplateUrl;
            this.UpdateServerDbRef = UpdateServerDbRef;
            this.UseIntegratedCredentials = UseIntegratedCredentials;
            this.Verbosity = Verbosity;
            // The array instance is shared with the caller, not duplicated.
            this.FileInfos = FileInfos;
        }
    }
    
    /// <summary>
    /// Reply to upload. Like DeleteFilesResponse it has no members and is unwrapped, so its message
    /// body is empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadFilesResponse {
        
        /// <summary>
        /// The only member is this empty constructor.
        /// </summary>
        public UploadFilesResponse() {
        }
    }
    
    /// <summary>
    /// Status request with no members. Because it is wrapped, its body is just an empty
    /// GetPublishSvcStatusParameters element. Unlike the file requests, it defines none of the
    /// shared settings headers, so no credentials or connection data go with it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishSvcStatusParameters", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishSvcStatusParameters {
        
        /// <summary>
        /// Nothing to set; the request carries no data.
        /// </summary>
        public GetPublishSvcStatusParameters() {
        }
    }
    
    /// <summary>
    /// Status reply: three header values plus one body member, Status, inside the
    /// GetPublishSvcStatusResults wrapper.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.ServiceModel.MessageContractAttribute(WrapperName="GetPublishSvcStatusResults", WrapperNamespace="http://services.renlerio.com/2011/07/publisher", IsWrapped=true)]
    public class GetPublishSvcStatusResults {
        
        /// <summary>
        /// An array despite the singular name, so it can hold several names, none, or be null.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public string[] CurrentPublishSetName;
        
        /// <summary>
        /// A non-nullable DateTime, so a reply left unset holds DateTime.MinValue rather than null.
        /// Callers cannot tell "no start date" from that default by type alone.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public System.DateTime CurrentPublishSetStartDate;
        
        /// <summary>
        /// An int that defaults to 0; nothing here forbids a negative count.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://services.renlerio.com/2011/07/publisher")]
        public int QueuedOperations;
        
        /// <summary>
        /// The only body member, placed first in the wrapper by Order=0.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://services.renlerio.com/2011/07/publisher", Order=0)]
        public Renlerio.MPC.Common.Network.Services.PublishQueueStatus Status;
        
        /// <summary>
        /// Creates an empty reply: the name array and Status hold their defaults, the count is 0
        /// and the date is DateTime.MinValue.
        /// </summary>
        public GetPublishSvcStatusResults() {
        }
        
        /// <summary>
        /// Arguments follow declaration order, headers first and the body member last.
        /// </summary>
        public GetPublishSvcStatusResults(string[] CurrentPublishSetName, System.DateTime CurrentPublishSetStartDate, int QueuedOperations, Renlerio.MPC.Common.Network.Services.PublishQueueStatus Status) {
            // The name array is stored by reference, without a copy.
            this.CurrentPublishSetName = CurrentPublishSetName;
            this.CurrentPublishSetStartDate = CurrentPublishSetStartDate;
            this.QueuedOperations = QueuedOperations;
            this.Status = Status;
        }
    }
}
