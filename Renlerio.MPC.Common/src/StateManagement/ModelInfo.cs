using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using System;
using System.Data;
using System.Data.Common;

namespace  Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Immutable model info object.
	/// </summary>
	public sealed class ModelInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ModelInfo"/> class.
		/// </summary>
		/// <param name="langId">The language identifier.</param>
		/// <param name="modelVariantIdentifier">The model variant identifier.</param>
		/// <exception cref="ArgumentException">
		/// Invalid model specification. Unable to retrieve model information from database: <see cref="ModelIdentifier.SeriesId"/>.<see cref="ModelIdentifier.ModelId"/>
		/// </exception>
		public ModelInfo(string langId, ModelVariantIdentifier modelVariantIdentifier)
			: this(langId, modelVariantIdentifier, modelVariantIdentifier.ModelVariantId) { }
		/// <summary>Initializes a new instance of the <see cref="ModelInfo" /> class.</summary>
		/// <param name="langId">The language identifier.</param>
		/// <param name="modelIdentifier">The model identifier.</param>
		/// <param name="modelVariantId">The model variant identifier.</param>
		/// <exception cref="ArgumentException">Invalid model specification. Unable to retrieve model information from database: {modelIdentifier.SeriesId}.{modelIdentifier.ModelId}</exception>
		public ModelInfo(string langId, ModelIdentifier modelIdentifier, string modelVariantId = null)
		{
			ModelIdentifier = modelIdentifier;
			this.LangID = langId;

			// Four query shapes: with or without a language, and with or without a variant. Column
			// order must stay aligned because the reader reads by ordinal, and the variant queries
			// return NULL for the date columns 5 and 6.
			var sql = string.IsNullOrEmpty(langId)
						// parameterized query
						? (string.IsNullOrEmpty(modelVariantId)
							? @"SELECT Description, Notes, PictureFile, Searchable, SeqNo, CalcStartDate, CalcEndDate FROM CT_Model WHERE SeriesID = @seriesId AND ModelID = @modelId"
							: @"SELECT m.Description, m.Notes, m.PictureFile, m.Searchable, m.SeqNo, NULL, NULL, mv.Description, mv.Notes FROM CT_Model m LEFT OUTER JOIN CT_ModelVariant mv ON m.PublishSetID = mv.PublishSetID AND m.SeriesID = mv.SeriesID AND m.ModelID = mv.ModelID AND mv.ModelVariantID = @modelVariantId WHERE m.SeriesID = @seriesId AND m.ModelID = @modelId")
							// parameterized query (handle language settings)
						: (string.IsNullOrEmpty(modelVariantId)
							? @"SELECT ISNULL(ml.Description, m.Description) [Description], ISNULL(ml.Notes, m.Notes) [Notes], PictureFile, Searchable, SeqNo, CalcStartDate, CalcEndDate FROM CT_Model m LEFT OUTER JOIN CT_Model_Lang ml ON m.PublishSetID = ml.PublishSetID AND m.SeriesID = ml.SeriesID AND m.ModelID = ml.ModelID AND ml.LangID = @langId WHERE m.SeriesID = @seriesId AND m.ModelID = @modelId"
							: @"SELECT ISNULL(ml.Description, m.Description) [Description], ISNULL(ml.Notes, m.Notes) [Notes], PictureFile, Searchable, m.SeqNo, NULL, NULL, ISNULL(mvl.Description, mv.Description) VariantDescription, ISNULL(mvl.Notes, mv.Notes) VariantNotes FROM CT_Model m LEFT OUTER JOIN CT_ModelVariant mv ON m.PublishSetID = mv.PublishSetID AND m.SeriesID = mv.SeriesID AND m.ModelID = mv.ModelID AND mv.ModelVariantID = @modelVariantId LEFT OUTER JOIN CT_Model_Lang ml ON m.PublishSetID = ml.PublishSetID AND m.SeriesID = ml.SeriesID AND m.ModelID = ml.ModelID AND ml.LangID = @langId LEFT OUTER JOIN CT_ModelVariant_Lang mvl ON m.PublishSetID = mvl.PublishSetID AND m.SeriesID = mvl.SeriesID AND m.ModelID = mvl.ModelID AND mv.ModelVariantID = mvl.ModelVariantID AND mvl.LangID = @langId WHERE m.SeriesID = @seriesId AND m.ModelID = @modelId");

			using (var dc = new DataCommand(sql))
			{
				// Null series or model ids are sent as empty strings, so a missing id finds no row
				// and raises the ArgumentException below.
				dc.AddParameter("@seriesId", modelIdentifier.SeriesId ?? string.Empty);
				dc.AddParameter("@modelId", modelIdentifier.ModelId ?? string.Empty);
				// The variant and language parameters are added only when the chosen query text
				// references them; adding them otherwise would pass unused parameters.
				if (!string.IsNullOrEmpty(modelVariantId))
					dc.AddParameter("@modelVariantId", modelVariantId);
				if (!string.IsNullOrEmpty(langId))
					dc.AddParameter("@langId", langId);

				using (var dr = Data.GetDataReader(dc))
				{
					// Only the first row is used; if the join produced several rows the rest are
					// ignored.
					if (dr.Read())
					{
						this.Name = MiscUtil.DrGetString(dr, 0);
						this.Notes = MiscUtil.DrGetString(dr, 1);
						// The file name is prefixed with the publish set Guid, e.g. a Guid G and
						// file "car.png" give "G_car.png".
						this.PictureFile = dr.IsDBNull(2) ? null : modelIdentifier.PublishSetGuid.ToString() + "_" + dr.GetString(2);
						this.IsSearchable = dr.GetBoolean(3);
						this.SeqNo = dr.GetInt32(4);
						var s = dr.GetValue(5);
						var e = dr.GetValue(6);
						// Variant queries always yield DBNull here, so a variant model has the
						// range MinValue to MaxValue and is always in range.
						this.StartDate = s == DBNull.Value ? DateTime.MinValue : (DateTime)s;
						// The end date is truncated to midnight, marked as UTC and moved back one
						// minute, so an end of 2020-05-10 14:00 becomes 2020-05-09 23:59 UTC and
						// the end day itself is excluded.
						this.EndDate = e != DBNull.Value ? DateTime.SpecifyKind(((DateTime)e).Date, DateTimeKind.Utc).AddMinutes(-1d) : DateTime.MaxValue;

						// Ordinals 7 and 8 exist only in the variant queries, so they must not be
						// read when no variant id was given.
						if (!string.IsNullOrEmpty(modelVariantId))
						{
							this.ModelVariantName = MiscUtil.DrGetString(dr, 7);
							this.ModelVariantNotes = MiscUtil.DrGetString(dr, 8);
						}
					}
					else
					{
						throw new ArgumentException($@"Invalid model specification. Unable to retrieve model information from database for {modelIdentifier.SeriesId}.{modelIdentifier.ModelId}.");
					}
				}
			}
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the notes.
		/// </summary>
		public string Notes { get; }

		/// <summary>
		/// Gets the picture file.
		/// </summary>
		public string PictureFile { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is searchable.
		/// </summary>
		public bool IsSearchable { get; }

		/// <summary>
		/// Gets the sequence number.
		/// </summary>
		public int SeqNo { get; }

		/// <summary>
		/// Gets the model identifier.
		/// </summary>
		public ModelIdentifier ModelIdentifier { get; }

		/// <summary>
		/// Gets the language identifier.
		/// </summary>
		public string LangID { get; }

		/// <summary>
		/// Gets the model variant name.
		/// </summary>
		public string ModelVariantName { get; }

		/// <summary>
		/// Gets the model variant notes.
		/// </summary>
		public string ModelVariantNotes { get; }

		/// <summary>Gets the calculation start date.</summary>
		public DateTime StartDate { get; }

		/// <summary>Gets the calculation end date.</summary>
		public DateTime EndDate { get; }

		/// <summary>
		/// Determines whether the specified date is within range for the model.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns><c>true</c> if the specified date is within range for the model; otherwise, <c>false</c>.</returns>
		public bool IsDateWithinRangeForModel(DateTime date)
		{
			// Both bounds are inclusive; the comparison ignores DateTimeKind, so a local date is
			// compared as if it were in the same zone as the UTC end date.
			return date >= StartDate && date <= EndDate;
		}
	}
}
