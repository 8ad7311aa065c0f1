using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Examples
{
    /// <summary>One short example a library, one subcommand each (see README.md).</summary>
    public static class Program
    {
        // One line a library: command name -> example (each in its own file beside this one).
        static readonly Dictionary<string, Func<string[], int>> Commands = new Dictionary<string, Func<string[], int>>
        {
            { "dataaccess", DataAccessExample.Run },
            { "common", CommonExample.Run },
            { "nav", NavExample.Run },
            { "imaging", ImagingExample.Run },
            { "mpc", MpcExample.Run },
            { "winapps", WinAppsExample.Run },
            { "netsuite", NetSuiteExample.Run },
            { "tabledesigner", TableDesignerExample.Run },
            { "publish", PublishExample.Run },
            { "salesforce", SalesforceExample.Run },
            { "ax", AxExample.Run },
        };

        public static int Main(string[] args)
        {
            if (args.Length == 0 || !Commands.ContainsKey(args[0]))
            {
                Console.Error.WriteLine("usage: Renlerio.Examples <" + string.Join("|", Commands.Keys) + "> ARGS... (see README.md)");
                return 2;
            }
            return Commands[args[0]](args.Skip(1).ToArray());
        }
    }
}
