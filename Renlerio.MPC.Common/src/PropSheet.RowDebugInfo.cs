/*
 * Holds one row's index, client id, name and flag word, plus that word rendered as flag
 * descriptions.
 */
using Renlerio.Core.Utility;
using System;

namespace Renlerio.MPC.Common
{
	public abstract partial class PropSheet
	{
        public class PropSheetRowDebugInfo
        {
            public int RowIndex;
            public string ClientId;
            public string Name;
            public long FlagsValue;
            public string Flags;
        }
    }
}
