/*
 * Base for every page section. It holds the owning UIDefn, the publish set the section belongs to,
 * and the templates and access the section renders with. Template file names are prefixed either
 * with a publish-set GUID and an underscore or with the shared Global_ prefix. The constructor
 * starts every section on the global prefix, and subclasses can replace it using the GetFilePrefix
 * helpers.
 */
using System;
using Renlerio.Common.Security;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.UI
{
	public abstract class UIDefnPageSectionBase
	{
		private const string GlobalTemplatePrefix = "Global_";

		protected UIDefnPageSectionBase(UIDefn uiDefn, IPublishSetIdentifier publishSet)
		{
			FilePrefix = GlobalTemplatePrefix;
			UIDefn = uiDefn;
			PublishSet = publishSet;
		}

		protected static string GetFilePrefix(PublishSetIdentifier publishSetId)
		{
			// A null identifier or a PublishSetId of -1 falls back to the global prefix; otherwise
			// the prefix is the GUID followed by an underscore.
			return publishSetId != (PublishSetIdentifier)null && -1 != publishSetId.PublishSetId
				? publishSetId.PublishSetGuid + "_" : GlobalTemplatePrefix;
		}

		protected static string GetFilePrefix(Guid publishSetGuid)
		{
			// An empty GUID falls back to the global prefix.
			return (Guid.Empty != publishSetGuid ? publishSetGuid.ToString() + "_" : GlobalTemplatePrefix);
		}

		public IPublishSetIdentifier PublishSet { get; }

		public UIDefn UIDefn { get; }

		public string SectionTemplate { get; protected set; }

		public string ItemTemplate { get; protected set; }

		public string FilePrefix { get; protected set; }

		public UserAccess UserAccess { get; protected set; }
	}
}
