using System;

namespace Renlerio.TableDesigner.Support.Exceptions
{
    /// <summary>
    /// A field that an Access table or view definition was expected to have is missing.
    /// </summary>
    public class MdbFieldNotFoundException : Exception
    {
        public MdbFieldNotFoundException(string message) : base(message) { }
    }
}
