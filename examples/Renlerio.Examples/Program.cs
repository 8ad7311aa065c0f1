using System;

namespace Renlerio.Examples
{
    /// <summary>One short example a library, one subcommand each (see README.md).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("usage: Renlerio.Examples <command> ARGS... (see README.md)");
            return 2;
        }
    }
}
