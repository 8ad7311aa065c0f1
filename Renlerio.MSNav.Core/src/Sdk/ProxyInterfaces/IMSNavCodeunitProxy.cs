/*
 * Exposes a codeunit proxy's type and a Call taking any number of untyped arguments.
 */
using System;
using Renlerio.MSNav.Core.Sdk.CodeunitModel;

namespace Renlerio.MSNav.Core.Sdk.ProxyInterfaces
{
    public interface IMSNavCodeunitProxy
    {
        PreDefinedCodeunitType CodeunitType { get; }

        object Call(params Object[] parameters);
    }
}
