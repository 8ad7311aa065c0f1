/*
 * Base for per-model diagnostic cache objects; it keeps the model identifier given at construction
 * for subclasses to read through ModelIdent.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.StateManagement
{
	internal abstract class MasterDiagSyncObjBase
	{
		private readonly ModelIdentifier _modelIdentifier;
		protected ModelIdentifier ModelIdent { get { return _modelIdentifier; } }

		protected MasterDiagSyncObjBase(ModelIdentifier modelIdent)
		{
			_modelIdentifier = modelIdent;
		}
	}
}
