/*
 * Remembers record IDs of removed selections per key, so a selection added back reuses them, most
 * recently removed first, before any new GUID is issued.
 */
using Renlerio.Core.Utility.Collections;
using System;
using System.Collections.Generic;

namespace Renlerio.MPC.Common
{
	public sealed class RecordIdHistory
	{
		private readonly CaseInsensitiveDictionary<Stack<string>> _dic = new CaseInsensitiveDictionary<Stack<string>>();

		public void SelectionRemoved(ISelection selection)
		{
			string internalRecordId = selection.InternalRecordId;
			if (!string.IsNullOrEmpty(internalRecordId))
			{
				string key = getKey(selection);
				if (((_dic.Count == 0) || !_dic.TryGetValue(key, out var value)) ? true : false)
				{
					value = new Stack<string>();
					_dic.Add(key, value);
				}
				value.Push(internalRecordId);
			}
		}

		public string LookupPreviousRid(ISelection sel)
		{
			if (((_dic.Count == 0) || !_dic.TryGetValue(getKey(sel), out var value) || (value.Count == 0)) ? true : false)
			{
				return null;
			}
			return value.Pop();
		}

		public string RequestRid(ISelection sel)
		{
			return LookupPreviousRid(sel) ?? Guid.NewGuid().ToString();
		}

		private string getKey(ISelection sel)
		{
			// Runtime-category selections, and those whose Id differs from their option's Id, are
			// keyed by "ID:" plus the Id; others share their option's ClientId.
			if (sel.Category.IsRuntimeCategory || sel.Id != sel.Option.Id)
			{
				return "ID:" + sel.Id;
			}
			return sel.Option.ClientId;
		}
	}
}
