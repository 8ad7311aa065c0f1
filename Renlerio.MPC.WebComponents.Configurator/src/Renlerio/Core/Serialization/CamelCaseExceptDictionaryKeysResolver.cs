using System;
using Newtonsoft.Json.Serialization;

namespace Renlerio.Core.Serialization
{
  /// <summary>
  /// Camel-cases member names but leaves dictionary keys as they are.
  /// </summary>
  public class CamelCaseExceptDictionaryKeysResolver : CamelCasePropertyNamesContractResolver
  {
    protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
    {
      JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
      contract.DictionaryKeyResolver = key => key;
      return contract;
    }
  }
}
