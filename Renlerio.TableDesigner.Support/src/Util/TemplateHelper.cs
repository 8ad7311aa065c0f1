/*
 * Starts the TemplateUtil program to update or delete a template id. The connection string, the
 * action, the id type and both ids are passed as command-line arguments.
 */
using Renlerio.MPC.WinApps.Common.Utility;

namespace Renlerio.TableDesigner.Support.Util
{
    public static class TemplateHelper
    {
		public static void ChangeTemplate(string connectionString, string idType, string oldId, string newId, bool doDelete = false)
		{
			var actionval = doDelete ? "DELETEID" : "UPDATEID";
			// Double quotes inside the connection string are backslash-escaped so that it stays
			// one quoted argument.
			string parmString = $@"/dbCnStr:""{connectionString?.Replace("\"", "\\\"")}"" /action:{actionval} /idType:{idType} {oldId} {newId}";
			ProcessHelper.StartProcess("TemplateUtil", parmString, true, true, true);
		}
    }
}
