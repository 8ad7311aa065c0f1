/*
 * Flags that mark special list, lookup and language columns in separate bit ranges. NotInitialized
 * sets the top four bits, which no other member uses.
 */
using System;

namespace Renlerio.TableDesigner.Support
{
	[Flags]
	public enum SpecialColumnFlags : uint
	{
		NotInitialized = 0xF0000000,
		None = 0x0,
		ListSeqNo = 0x1,
		ListValue = 0x2,
		ListDetail = 0x4,
		ListVisual = 0x8,
		LookupIndex = 0x10000,
		LookupData = 0x20000,
		LangKey = 0x100000,
		DefaultLanguage = 0x200000,
		Language = 0x400000,
		LangSeqNo = 0x800000
	}
}
