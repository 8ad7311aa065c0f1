/*
 * Declares one call that returns company names as a string array.
 */
namespace Renlerio.MSAx.Core.Sdk {
    public interface ISystemServiceClient {
        string[] GetCompanyNames_Internal();
    }
}
