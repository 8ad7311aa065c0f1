/*
 * Contract for an object holding a ResourceDictionary and a settable parent provider, forming a
 * chain.
 */
using System.Collections.Concurrent;

namespace Renlerio.Imaging.Lib.Core
{
    public interface IResourceProvider
    {
        ResourceDictionary Resources { get; }

        IResourceProvider GetParent();
        void SetParent(IResourceProvider parent);
    }
}
