/*
 * Declares an empty page type, so the prompt page takes all of its behaviour from ConfigPageBase.
 */
using System.Web.UI;
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Handlers;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
   public class Prompt : ConfigPageBase
   {
   }
}
