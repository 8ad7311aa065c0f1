using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common
{
	/// <summary>
	/// Names one option property's row of a _Lang table for LocalizationHelper.GetLocalizedString.
	/// </summary>
	public sealed class OptionPropIdentifier
	{
		public OptionPropIdentifier(ModelIdentifier modelIdentifier, string catId, string optionId, string propId)
		{
			ModelIdentifier = modelIdentifier;
			CatID = catId;
			OptionID = optionId;
			PropID = propId;
		}

		public ModelIdentifier ModelIdentifier { get; }
		public string CatID { get; }
		public string OptionID { get; }
		public string PropID { get; }
	}

	/// <summary>
	/// Names one category of a series in a _Lang table for LocalizationHelper.GetLocalizedString.
	/// </summary>
	public sealed class SeriesCatIdentifier
	{
		public SeriesCatIdentifier(SeriesIdentifier seriesIdentifier, string catId)
		{
			SeriesIdentifier = seriesIdentifier;
			CatID = catId;
		}

		public SeriesIdentifier SeriesIdentifier { get; }
		public string CatID { get; }
	}
}
