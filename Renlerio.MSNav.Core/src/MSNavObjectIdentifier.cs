/*
 * Identifies a NAV/BC object by type, numeric id and optional name. The three fields are public
 * and mutable, and both ToString and the debugger display render them as type, id and quoted name.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System;
using System.Diagnostics;

namespace Renlerio.MSNav.Core
{
    [DebuggerDisplay("{Type} / {Id} / {Name}")]
    public class MSNavObjectIdentifier
    {
        /// <summary>
        /// One shared instance built without a name, so its Name is null and ToString prints empty
        /// quotes. Because the fields are public, any change to it is seen by every caller.
        /// </summary>
        private static readonly MSNavObjectIdentifier _integrationServiceCodeunit =
                                            new MSNavObjectIdentifier(MSNavObjectType.Codeunit, 14124801);

        public MSNavObjectType Type;
        public int Id;
        public string Name;

        public static MSNavObjectIdentifier IntegrationServiceCodeunit { get { return _integrationServiceCodeunit; } }

        public MSNavObjectIdentifier()
        {
        }
        public MSNavObjectIdentifier(MSNavObjectType type, int id, string name)
        {
            this.Type = type;
            this.Id = id;
            this.Name = name;
        }
        public MSNavObjectIdentifier(MSNavObjectType type, int id)
        {
            this.Type = type;
            this.Id = id;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} \"{2}\"", Type.ToString(), Id, Name);
        }
    }

}
