/*
 * Declares a single call returning a sequence of company strings.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2009 {
    using System.Collections.Generic;

    public interface IAx2009QueryProxy {
        IEnumerable<string> GetCompanies();
    }
}
