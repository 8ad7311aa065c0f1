/*
 * Holds the unchanging description of one list within a publish set: its id, list type, two
 * behavior flags and metadata XML, all set once by the internal constructor. CreateUserList hands
 * this definition, with a row and a dependent row number, to a new UserList, so one MasterList can
 * back many UserList objects.
 */
using System.Diagnostics;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Shown in the debugger as its Id and Type.
    /// </summary>
    [DebuggerDisplay("MasterList: {Id}:{Type}")]
    public sealed class MasterList
    {
        internal MasterList(PublishSetIdentifier publishSetIdentifier,
                string id,
                ListType type,
                bool behaviorRetainPrevPropVal,
                bool behaviorSelectNoItem,
                string metadataXml)
        {
            PublishSetIdentifier = publishSetIdentifier;
            Id                   = id;
            Type                 = type;
            BehaviorRetainPrevPropVal = behaviorRetainPrevPropVal;
            BehaviorSelectNoItem = behaviorSelectNoItem;
            MetadataXml          = metadataXml;
        }

        public PublishSetIdentifier PublishSetIdentifier
        {
            get;
        }

        public string Id
        {
            get;
        }

        public ListType Type
        {
            get;
        }

        public bool BehaviorRetainPrevPropVal
        {
            get;
        }

        public bool BehaviorSelectNoItem
        {
            get;
        }

        public string MetadataXml
        {
            get;
        }

        public UserList CreateUserList(int row, int depRow)
        {
            return new UserList(this, row, depRow);
        }
    }
}
