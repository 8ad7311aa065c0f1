using System;
using System.Reflection;
using Microsoft.AspNet.SignalR.Infrastructure;
using Newtonsoft.Json.Serialization;
using Renlerio.Core.Serialization;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs.Serialization
{
  /// <summary>
  /// A custom SignalR contract resolver that specifically excludes dictionaries from
  /// having the first case of their keys changed to lowercase.
  /// </summary>
  public class SignalRContractResolver : IContractResolver
  {
    private readonly Assembly _assembly;
    private readonly IContractResolver _camelCaseContractResolver;
    private readonly IContractResolver _defaultContractSerializer;

    /// <summary>
    /// Initializes a new instance of the <see cref="SignalRContractResolver" /> class. 
    /// </summary>
    public SignalRContractResolver()
    {
      this._defaultContractSerializer = new DefaultContractResolver();
      this._camelCaseContractResolver = new CamelCaseExceptDictionaryKeysResolver();
      // Types from the SignalR assembly keep their default contracts so SignalR's own protocol
      // messages keep the member names it expects.
      this._assembly = typeof(Connection).Assembly;
    }

    #region IContractResolver Members

    /// <summary>
    /// Resolves the contract for a given type.
    /// </summary>
    /// <param name="type">The type to resolve a contract for.</param>
    /// <returns>The contract for a given type.</returns>
    public JsonContract ResolveContract(Type type)
    {
      // The choice is made per type, so application payloads get camel-case members while
      // dictionary keys stay unchanged.
      IContractResolver r = type.Assembly.Equals(this._assembly)
                              ? this._defaultContractSerializer
                              : this._camelCaseContractResolver;
      return r.ResolveContract(type);
    }

    #endregion
  }
}
