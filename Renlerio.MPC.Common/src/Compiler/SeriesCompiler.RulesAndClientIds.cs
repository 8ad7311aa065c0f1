/*
 * Flags which options and categories of one series are in rule by parsing the series' rule
 * premises and conclusions. It also converts category filter formulas into stored popup filter
 * formulas, generates option and category client IDs per model, and provides formula-text helpers.
 * All database work is bound to the current series through the shared _seriesId, and _exDb
 * supplies credentials and timeouts for the DataCommand calls. FlagRuleDependencies first clears
 * every InRule flag, then collects ids in memory, and only then writes the flags back.
 * GenerateClientIds updates options model by model, optionally in parallel with deadlock retries,
 * before making one series-wide category update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.RegexLib.WebConfig;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.Compiler
{
	public sealed partial class SeriesCompiler : CompilerBase
	{
		#region [........Import Methods..........]

		/// <summary>
		/// Recomputes the InRule flags for all model options and series categories from the rules
		/// linked to this series and publish set. The method gathers ids in memory and writes them
		/// in batches, and it returns true on every normal path; database errors propagate as
		/// exceptions.
		/// </summary>
		public bool FlagRuleDependencies()
		{
			// Collects the option ids found for each model, together with the category ids, across
			// all rules, so that each set is written in one pass after the reader loop.
			ModelOptionList optionIdsPerModel = new ModelOptionList();
			UniqueDelimitedString categoryIds = new UniqueDelimitedString();

			Debug.WriteLine("Optimizing Option Load");

			// start out by marking all ModelOption records for the series as out of rule, to
			// be undone by the logic below
			using (var cmd = new DataCommand("UPDATE CT_ModelOption SET InRule = 0 WHERE SeriesID = @seriesId", CommandType.Text))
			{
				cmd.Credentials = _exDb.DatabaseCredentials;
				cmd.CommandTimeout = _exDb.CommandTimeout;
				cmd.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				Data.Execute(cmd);
			}

			// Categories are reset the same way as options, so a category that no rule mentions
			// stays out of rule unless the requirement query below brings it back.
			using (var cmd = new DataCommand("UPDATE CT_SeriesCat SET InRule = 0 WHERE SeriesID = @seriesId", CommandType.Text))
			{
				cmd.Credentials = _exDb.DatabaseCredentials;
				cmd.CommandTimeout = _exDb.CommandTimeout;
				cmd.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				Data.Execute(cmd);
			}

			// process rule premises
			string sql =
				"SELECT r.RuleID, mr.ModelID, r.Premise, r.Conclusion, r.Type, r.Priority " +
				"FROM CT_Rule r " +
				"INNER JOIN CT_ModelRule mr " +
				"ON r.RuleID = mr.RuleID and r.PublishSetID = mr.PublishSetID " +
				"WHERE mr.SeriesID  = @seriesId " +
				"AND mr.PublishSetID = " + _seriesId.PublishSetId + " " +
				"ORDER BY ModelID, RuleID";

			// Remembers which model-plus-rule tokens have already cascaded, keyed by
			// getModelRuleKey, so repeated references across all rules of a model expand only
			// once.
			var processedRuleFlags = new CaseInsensitiveDictionary<string>();

			using (var cm = new DataCommand(sql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
				{
					while (dr.Read())
					{
						string ruleId = dr.GetString(0);
						string modelId = dr.GetString(1);
						string premise = dr.GetString(2);
						string conclusion = dr.IsDBNull(3) ? string.Empty : dr.GetString(3);

						string ruleType = dr.GetString(4);
						// Unboxing cast: it succeeds only if the Priority column comes back as a
						// 16-bit integer; any other integer type throws InvalidCastException.
						short priority = (short)dr[5];

						Debug.WriteLine("Processing rule '" + ruleId + "'");

						// if this is a Set rule, extract the set targets and process them too
						if (ruleType == "SET")
						{
							// A SET rule adds its target options and categories directly, in
							// addition to whatever its premise and conclusion text reference.
							processSetRule(ruleId, modelId, optionIdsPerModel, categoryIds);
						}

						// Premises are parsed without cascading, so a category named in a premise
						// marks only the category itself in rule, not its options.
						processRule(modelId, premise, false, optionIdsPerModel, categoryIds, processedRuleFlags);
						// The conclusion cascades a referenced category to all of the model's
						// options in that category only when the rule type is EXC and the priority
						// is greater than 1; for example, EXC with priority 1 does not cascade.
						processRule(
							modelId, conclusion,
							(ruleType == "EXC" && priority > 1), // don't cascade implicit exclusion rules
							optionIdsPerModel, categoryIds, processedRuleFlags
							);
					}
				}
			}

			// Options must be written before the requirement query runs, because its second branch
			// reads CT_ModelOption.InRule = 1 to find categories needed by in-rule options.
			updateInRule(categoryIds);
			updateInRule(optionIdsPerModel);

			// now set required categories to always be in-rule, per option requirement
			// Make sure the categories that are required and needed to fill at least one option requirement are in rule.
			UniqueDelimitedString requirementCatIds = new UniqueDelimitedString();
			// Picks out categories still out of rule that are either marked Required, or own at
			// least one option just flagged in rule; the UNION removes duplicate CatIDs.
			sql =
				$@"SELECT CatID FROM 
					CT_SeriesCat 
					WHERE PublishSetID = {_seriesId.PublishSetId}
						AND SeriesID = @seriesId
						AND Required = 1 AND InRule = 0
				UNION
				SELECT o.CatID FROM 
					CT_Option o
					INNER JOIN CT_ModelOption mo 
						ON  mo.PublishSetID = {_seriesId.PublishSetId}
						AND mo.SeriesID = @seriesId
						AND mo.OptionID = o.OptionID
						AND mo.InRule = 1
					INNER JOIN CT_SeriesCat sc 
						ON  sc.PublishSetID = {_seriesId.PublishSetId}
						AND sc.SeriesID = @seriesId
						AND sc.CatID = o.CatID
						AND sc.InRule = 0
					WHERE o.PublishSetID = { _seriesId.PublishSetId}";
			using (var cm = new DataCommand(sql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
					while (dr.Read())
						requirementCatIds.Append(dr.GetString(0));
			}
			updateInRule(requirementCatIds);

			return true;
		}

		/// <summary>
		/// Reads the explicit targets of one SET rule and adds them to the shared collections,
		/// expanding an "All" target into every option of that category for the model.
		/// </summary>
		private void processSetRule(string ruleId, string modelId, ModelOptionList optionIdsPerModel,
			UniqueDelimitedString categoryIds)
		{
			string sql = "SELECT CatID, OptionID FROM CT_SetRuleTarget WHERE RuleID = @ruleId";

			using (var cm = new DataCommand(sql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.Parameters.Add("@ruleId", SqlDbType.NVarChar).Value = ruleId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
				{
					while (dr.Read())
					{
						string catId = dr.GetString(0);
						string optId = dr.GetString(1);

						// This is a case-sensitive ordinal comparison, so only the exact text
						// "All" triggers the expansion.
						if (optId.Equals("All"))
						{
							// "All" means that we need *every* option in the cat that's associated with this model
							foreach (string id in enumOptions(modelId, catId))
							{
								optionIdsPerModel.Add(modelId, id);
							}
						}
						else
						{
							optionIdsPerModel.Add(modelId, optId);
						}

						// The target category is added whether the target was a single option or
						// "All".
						categoryIds.Append(catId); // category for sure is in rule
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator: the query runs only when enumeration starts, and its reader stays open
		/// until enumeration finishes, which happens while processSetRule's own reader is still
		/// open.
		/// </summary>
		private IEnumerable<string> enumOptions(string modelId, string catId)
		{
			string sql =
				"SELECT mo.OptionID FROM CT_ModelOption mo " +
				"INNER JOIN CT_Option o ON o.CatID = @catId AND o.OptionID = mo.OptionID " +
				"WHERE mo.SeriesID = @seriesId AND mo.ModelID = @modelId";

			using (var cm = new DataCommand(sql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.Parameters.Add("@catId", SqlDbType.NVarChar).Value = catId;
				cm.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				cm.Parameters.Add("@modelId", SqlDbType.NVarChar).Value = modelId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
				{
					while (dr.Read())
					{
						yield return dr.GetString(0);
					}
				}
			}
		}

		/// <summary>
		/// Scans a premise or conclusion with the RegRulePremise pattern and adds each referenced
		/// option or category to the shared collections. The first character of a token selects its
		/// kind, and the text from the third character on is used as the id.
		/// </summary>
		private void processRule(
			string modelId, string ruleString, bool cascadeCategoryToOptions, ModelOptionList optionIdsPerModel,
			UniqueDelimitedString categoryIds, CaseInsensitiveDictionary<string> processedRuleFlags
			)
		{
			// we use the same patterns as the conversion regex -- not exactly the same for
			// conclusions, but we parse the same way
			var regEx = new RegRulePremise();
			MatchCollection matches = regEx.Matches(ruleString);

			for (int i = 0; i < matches.Count; i++)
			{
				string token = matches[i].Groups[0].Value;
				// Any token whose first character is not S, C or R is skipped; for example, a
				// token starting with X contributes nothing.
				if (-1 == "SCR".IndexOf(token[0]))
				{
					continue;
				}

				string id = token.Substring(2);

				switch (token[0])
				{
					case 'S': // specific option
						optionIdsPerModel.Add(modelId, id);
						break;

					case 'C': // category
						categoryIds.Append(id);
						if (cascadeCategoryToOptions) cascadeInRuleToCategoryOptions(modelId, id, optionIdsPerModel);
						break;

					// The R token's id is treated as a category id: its options for this model are
					// cascaded in rule and the category itself is added.
					case 'R': // another rule
						// require category and cascade ruleset in rule for this model the first time
						string modelRuleKey = getModelRuleKey(modelId, token);
						// This continue moves to the next regex match, so a repeated R token for
						// the same model adds nothing more.
						if (processedRuleFlags.ContainsKey(modelRuleKey))
						{
							continue;
						}

						cascadeInRuleToCategoryOptions(modelId, id, optionIdsPerModel);

						categoryIds.Append(id);
						processedRuleFlags.Add(modelRuleKey, null);

						break;
				}
			}
		}

		/// <summary>
		/// Builds the key from the full token, not the stripped id; for example, model "M1" and
		/// token "R_5" give "M1.R_5".
		/// </summary>
		private static string getModelRuleKey(string modelId, string ruleToken)
		{
			return modelId + "." + ruleToken;
		}

		/// <summary>
		/// Adds every option of the given category that is linked to this model in the current
		/// publish set to the model's option list.
		/// </summary>
		private void cascadeInRuleToCategoryOptions(string modelId, string catId, ModelOptionList optionIdsPerModel)
		{
			// get the options for this category in our model, and make sure they're flagged in rule
			string sql = string.Format(
@"SELECT DISTINCT mo.OptionID FROM CT_ModelOption mo 
	INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID
		AND mo.OptionID = o.OptionID
WHERE mo.PublishSetID = {0} 
  AND mo.SeriesID = @seriesId 
  AND mo.ModelID = @modelId 
  AND o.CatID = @catId"
, _seriesId.PublishSetId);
			using (var cm = new DataCommand(sql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.Parameters.Add("@seriesId", SqlDbType.NVarChar).Value = _seriesId.SeriesId;
				cm.Parameters.Add("@modelId", SqlDbType.NVarChar).Value = modelId;
				cm.Parameters.Add("@catId", SqlDbType.NVarChar).Value = catId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
					while (dr.Read()) optionIdsPerModel.Add(modelId, dr.GetString(0));
			}
		}

		/// <summary>
		/// Category flags are series-wide, so the model id is passed as null with object type 'C'.
		/// </summary>
		private void updateInRule(UniqueDelimitedString categoryIds)
		{
			updateInRuleImpl(null, 'C', categoryIds);
		}

		/// <summary>
		/// Options are flagged per model, with one updateInRuleImpl call for each model that
		/// collected any ids, using object type 'O'.
		/// </summary>
		private void updateInRule(ModelOptionList modelOptions)
		{
			foreach (KeyValuePair<string, UniqueDelimitedString> kvp in modelOptions.EnumModelOptions())
				updateInRuleImpl(kvp.Key, 'O', kvp.Value);
		}

		private void updateInRuleImpl(string modelId, char objectTypeCh, UniqueDelimitedString idList)
		{
			foreach (string idListPart in idList.EnumParts(RuleIdListLength))
			{
				using (var cmd = new DataCommand("CP_UpdateInRule", CommandType.StoredProcedure))
				{
					cmd.Credentials = _exDb.DatabaseCredentials;
					cmd.CommandTimeout = _exDb.CommandTimeout;
					cmd.Parameters.Add("@seriesId", SqlDbType.NVarChar, 50).Value = _seriesId.SeriesId;
					cmd.Parameters.Add("@modelId", SqlDbType.NVarChar, 50).Value = modelId;
					cmd.Parameters.Add("@objectType", SqlDbType.Char, 1).Value = objectTypeCh.ToString();
					cmd.Parameters.Add("@idList", SqlDbType.NVarChar, RuleIdListLength).Value = idListPart;
					Data.Execute(cmd);
				}
			}
		}
		/// <summary>
		/// Looks up a category's filter formula by id and, when one exists, translates it four
		/// times and stores each result. The four variants cover global and non-global lookups
		/// against the master and the global-master extension query.
		/// </summary>
		private void convertFilterFormula(string catId, string mpcFormula)
		{
			int pubSetId = _db.PublishSetId;

			string vgcFormula = getFormula(mpcFormula);
			// A null or empty formula text means there is nothing to convert, and no stored
			// formula is touched.
			if (!string.IsNullOrEmpty(vgcFormula))
			{
				try
				{
					// Design-center databases use their own connection string, while the others
					// build one from the execution database credentials.
					string connectionString = _db.IsDesignCenterDb
						? _db.DcDb.ConnectionString
						: _db.ExDb.DatabaseCredentials.GetConnectionString();

					// Master query
					var masterExtension = MasterCategoryExtensionQuery.LoadExtensionQuery(catId, _seriesId, connectionString, false);
					// The ?. operator leaves the context dictionary null when no extension query
					// was loaded; ToDictionary throws if two entries share a CatId.
					var contextMaster = masterExtension?.ToEnumerable().ToDictionary(eq => eq.CatId, eq => eq);

					// Global master query
					var masterGlobalExtension = MasterCategoryExtensionQuery.LoadExtensionQuery(catId, _seriesId, connectionString, true);
					var contextGlobalMaster = masterGlobalExtension?.ToEnumerable().ToDictionary(eq => eq.CatId, eq => eq);

					// The fifth argument of GetLookupColumns is the global flag: false here and
					// true in the next call, each combined with one of the two context
					// dictionaries.
					List<FilterFormulaColumnInfo> lookupMpcCols = _db.IsDesignCenterDb
						? FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, false, contextMaster, _db.DcDb)
						: FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, false, contextMaster, _db.ExDb);


					List<FilterFormulaColumnInfo> lookupMpcColsGlobal = _db.IsDesignCenterDb
						? FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, true, contextMaster, _db.DcDb)
						: FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, true, contextMaster, _db.ExDb);

					// Master query version
					List<FilterFormulaColumnInfo> lookupMpcColsMaster = _db.IsDesignCenterDb
						? FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, false, contextGlobalMaster, _db.DcDb)
						: FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, false, contextGlobalMaster, _db.ExDb);

					List<FilterFormulaColumnInfo> lookupMpcColsMasterGlobal = _db.IsDesignCenterDb
						? FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, true, contextGlobalMaster, _db.DcDb)
						: FilterFormula.GetLookupColumns(pubSetId, new[] { catId }, null, 1, true, contextGlobalMaster, _db.ExDb);

					using (var translator = new MpcTranslator())
					{
						string popupFilterFormula = translator.Translate(vgcFormula, pubSetId, catId, lookupMpcCols, _boolProps,
							getBaseFieldType, _db.IsAccessDb, masterExtension);
						string popupFilterFormulaGlobal = translator.Translate(vgcFormula, pubSetId, catId, lookupMpcColsGlobal, _boolProps,
							getBaseFieldType, _db.IsAccessDb, masterExtension);

						string popupFilterFormulaMaster = translator.Translate(vgcFormula, pubSetId, catId, lookupMpcColsMaster, _boolProps,
							getBaseFieldType, _db.IsAccessDb, masterGlobalExtension);
						string popupFilterFormulaGlobalMaster = translator.Translate(vgcFormula, pubSetId, catId, lookupMpcColsMasterGlobal, _boolProps,
							getBaseFieldType, _db.IsAccessDb, masterGlobalExtension);

						// The first two stores have no series id and update category-level fields;
						// the last two pass the series id and update the series-specific fields.
						storePopupFilterFormula(pubSetId, catId, popupFilterFormula);
						storeGlobalPopupFilterFormula(pubSetId, catId, popupFilterFormulaGlobal);
						storePopupFilterFormula(pubSetId, catId, popupFilterFormulaMaster, _seriesId.SeriesId);
						storeGlobalPopupFilterFormula(pubSetId, catId, popupFilterFormulaGlobalMaster, _seriesId.SeriesId);
					}
				}
				catch (Exception ex)
				{
					// The log keeps both the formula id and the fetched formula text, while the
					// rethrown ApplicationException names only the category and keeps the original
					// exception as its inner exception.
					Log.WriteException(ex,
						string.Format(
							"Error converting formula {0} for category {1}:\r\n{2}",
							mpcFormula,
							catId,
							vgcFormula
							)
						);
					throw new ApplicationException(
						$"Error converting filter formula for category {catId}.  Check the error log for details.", ex);
				}
			}
		}
		#endregion // PopupFilterFormulas

		

		/// <summary>
		/// Helper for deadlock retry logic.  See below.
		/// </summary>
		private bool deadlockRetryHelper(DataCommand cmd)
		{
			// Returns true when the command ran, and false after a deadlock to tell the caller to
			// call again. Any other error is rethrown unchanged.
			try
			{
				Data.Execute(cmd);
				return true;
			}
			catch (SqlException e)
			{
				// SQL Server reports 1205 when it picks this statement as the deadlock victim.
				if (e.Number == 1205)
				{
					_deadlockRetryCount++;
					// The back-off grows with the shared counter: 100 ms after the first deadlock,
					// 200 ms after the second, and so on. On the fifth counted deadlock the
					// exception is rethrown after the 500 ms sleep.
					Thread.Sleep(_deadlockRetryCount * 100);
					if (_deadlockRetryCount >= 5) throw;
					return false;
				}
				throw;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns the ids of all models in the current series and publish set, in the order the
		/// reader yields them, or an empty list if there are none.
		/// </summary>
		private IList<string> getModelIds()
		{
			var modelIds = new List<string>();

			string modelchkSql =
				$"SELECT ModelID FROM CT_Model WHERE PublishSetID = @publishSetId AND SeriesID = @seriesId";

			using (var cm = new DataCommand(modelchkSql))
			{
				cm.Credentials = _exDb.DatabaseCredentials;
				cm.CommandTimeout = _exDb.CommandTimeout;
				cm.AddParameter("@publishSetId", DataType.Int).Value = _seriesId.PublishSetId;
				cm.AddParameter("@seriesId", DataType.VarChar).Value = _seriesId.SeriesId;
				using (SqlDataReader dr = Data.GetDataReader(cm))
				{
					while (dr.Read())
					{
						modelIds.Add(dr.GetString(0));
					}
				}
			}

			return modelIds;
		}

		/// <summary>
		/// Runs CP_UpdateOptClientID once per model and then CP_UpdateCatClientID once for the
		/// series. It returns false when a notification handler cancels, and true on completion.
		/// </summary>
		public bool GenerateClientIds(bool parallelize = false)
		{
			// Get the models in the series
			var modelIds = getModelIds();
			// OnNotify returning false is treated as a cancel request, so nothing is updated.
			if (!OnNotify(new CompilerMessageEventArgs(
				$"Updating ClientIDs - Retrieved {modelIds.Count} models for series: {_seriesId}",
				CompilerMessageType.Detail)))
			{
				return false;
			}

			// Function to create a command for specified model id.  Each
			// command should have its own connection, which we pool in the
			// data access layer.
			Func<string, DataCommand> getCommand = m =>
			{
				// Each model gets its own DataCommand, so parallel iterations never share a
				// command object.
				var cm = new DataCommand("CP_UpdateOptClientID", CommandType.StoredProcedure)
					{ Credentials = _exDb.DatabaseCredentials, CommandTimeout = _exDb.CommandTimeout };
				cm.AddParameter("@seriesId", DataType.VarChar, 50).Value = _seriesId.SeriesId;
				cm.AddParameter("@modelId", DataType.VarChar, 50).Value = m;
				return cm;
			};

			// Run the option clientId update for each model
			var modelSuccess = true;
			// In parallel mode each model's update is retried on deadlock through
			// deadlockRetryHelper; the serial path below runs each command once with no retry.
			if (parallelize)
			{
				try
				{
					Parallel.ForEach(modelIds, modelId =>
					{
						try
						{
							var sw = Stopwatch.StartNew();
							// The empty loop body repeats the same command until
							// deadlockRetryHelper reports success or throws.
							using (var cmd = getCommand(modelId)) while (!deadlockRetryHelper(cmd)) ;
							// Resets the retry counter shared by all iterations once a command has
							// succeeded.
							_deadlockRetryCount = 0;
							sw.Stop();
							if (!OnNotify(new CompilerMessageEventArgs(
								$"Updated ClientIDs for Model: {modelId} - Elapsed: {sw.Elapsed}",
								CompilerMessageType.Detail)))
							{
								// A cancel in parallel mode only marks the run as failed; models
								// already started or still scheduled continue, and the category
								// step is skipped afterward.
								modelSuccess = false;
							}
							
						}
						catch (Exception ex)
						{
							throw new ApplicationException(
								"Error generating Client IDs for Model: " + modelId + " in CP_UpdateOptClientID: " +
								ex.Message);
						}
					});
				}
				catch (AggregateException ae)
				{
					// Parallel.ForEach wraps iteration exceptions, so the first inner message is
					// surfaced, and the aggregate is kept as the inner exception.
					throw new ApplicationException(ae.InnerExceptions?.Count > 0
						? ae.InnerExceptions[0].Message
						: ae.Message, ae);
				}
			}
			else
			{
				foreach (var modelId in modelIds)
				{
					try
					{
						var sw = Stopwatch.StartNew();
						using (var cmd = getCommand(modelId)) Data.Execute(cmd);
						sw.Stop();
						Log.WriteDiag(
							$"Updated ClientIDs for Model: {modelId} - Elapsed: {sw.Elapsed}");
						if (!OnNotify(new CompilerMessageEventArgs(
							$"Updated ClientIDs for Model: {modelId} - Elapsed: {sw.Elapsed}",
							CompilerMessageType.Detail)))
						{
							modelSuccess = false;
							// In serial mode a cancel stops the loop immediately, so later models
							// are not updated.
							break;
						}
					}
					catch (Exception ex)
					{
						throw new ApplicationException("Error generating Client IDs for Model: " + modelId +
													   " in CP_UpdateOptClientID: " + ex.Message);
					}
				}
			}

			// Stop here if the update was cancelled for any model
			if (!modelSuccess)
				return false;

			// Run the category
			try
			{
				// The category update runs only after every model's option update has finished
				// without a cancel.
				using (var cm = new DataCommand("CP_UpdateCatClientID", CommandType.StoredProcedure))
				{
					cm.Credentials = _exDb.DatabaseCredentials;
					cm.CommandTimeout = _exDb.CommandTimeout;
					cm.AddParameter("@seriesId", DataType.VarChar, 50).Value = _seriesId.SeriesId;
					Data.Execute(cm);
				}
				Log.WriteDiag("Updated ClientIDs for Series: " + _seriesId.SeriesId);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Error generating Client IDs in CP_UpdateCatClientID: " + ex.Message);
			}

			return true;
		}

		/// <summary>
		/// Looks up one property of a category and returns its id, label, type data, format and
		/// category data, or null when no row matches.
		/// </summary>
		private FilterFormulaColumnInfo getBaseFieldType(string catId, string colName, bool isAccessDb)
		{
			FilterFormulaColumnInfo info = null;
			// Falls back to the property id when the label is null, written in Access syntax or in
			// SQL Server syntax depending on the target database.
			string propLabelField =
				(isAccessDb ? "IIF(ISNULL(p.PropLabel), p.PropID, p.PropLabel)" : "ISNULL(p.PropLabel, p.PropID)");

			string sql =
				"SELECT p.PropID, " +
				propLabelField +
				", p.TypeData, p.Format, cp.ModelSpecific, cp.Source " +
				"FROM CT_Property p " +
				"INNER JOIN CT_CatProp cp " +
				"ON ( p.PublishSetID = cp.PublishSetID AND cp.CatID = @catId AND p.PropID = cp.PropID ) " +
				"WHERE p.PublishSetID = @publishSetId " +
				"AND p.PropID = @propId";
			var cb = new VoidDataReaderCallback(dr =>
			{
				if (dr.Read())
				{
					string propSpecific = dr.GetString(4); //ModSpecific
					info = new FilterFormulaColumnInfo(dr.GetString(0), dr.GetString(1),
						dr.GetString(2), dr.IsDBNull(3) ? null : dr.GetString(3));
					// Only the first character of the ModelSpecific column is passed on, so the
					// column must hold at least one character or indexing throws.
					info.AddCategoryData(catId, propSpecific[0], dr.GetString(5));
				}
			});
			_db.GetData(sql, cb, _db.Param("@catId", catId), _db.Param("@publishSetId", null),
				_db.Param("@propId", colName));

			return info;
		}

		/// <summary>
		/// With a series id, it writes the series-level compiled filter formula; without one, it
		/// writes the category-level formula. Design-center builds store it in the in-memory result
		/// instead of the database.
		/// </summary>
		private void storePopupFilterFormula(int pubSetId, string catId, string formula, string seriesId = null)
		{
			if (_db.IsDesignCenterDb)
			{
				// The result must already hold precompiled data for this category.
				PrecompiledCatData info = _result.PrecompiledDataPerCat[catId];
				if (seriesId != null) info.SeriesCompiledFilterFormula = formula;
				else info.CompiledFilterFormula = formula;
			}
			else
			{
				string tableName = (seriesId != null) ? "CT_SeriesCat" : "CT_Category";
				string where = (seriesId != null) ? " AND SeriesID = @seriesId" : string.Empty;
				string query = string.Concat("UPDATE ", tableName, " SET CompiledFilterFormula = @formula",
					" WHERE PublishSetID = @publishSetID AND CatID = @catID", where);
				// When no series id is given, the fourth parameter is null, matching the query
				// that has no @seriesId clause.
				_db.Execute(query, _db.Param("@formula", formula), _db.Param("@publishSetID", pubSetId),
					_db.Param("@catID", catId), seriesId != null ? _db.Param("@seriesId", seriesId) : null);
			}
		}

		/// <summary>
		/// Same routing as storePopupFilterFormula, but it targets the global filter formula
		/// fields.
		/// </summary>
		private void storeGlobalPopupFilterFormula(int pubSetId, string catId, string formula, string seriesId = null)
		{
			if (_db.IsDesignCenterDb)
			{
				PrecompiledCatData info = _result.PrecompiledDataPerCat[catId];
				if (seriesId != null) info.SeriesCompiledGlobalFilterFormula = formula;
				else info.CompiledGlobalFilterFormula = formula;
			}
			else
			{
				string tableName = (seriesId != null) ? "CT_SeriesCat" : "CT_Category";
				string where = (seriesId != null) ? " AND SeriesID = @seriesId" : string.Empty;
				string query = string.Concat("UPDATE ", tableName, " SET CompiledGlobalFilterFormula = @formula",
					" WHERE PublishSetID = @publishSetID AND CatID = @catID", where);
				_db.Execute(query, _db.Param("@formula", formula), _db.Param("@publishSetID", pubSetId),
					_db.Param("@catID", catId), seriesId != null ? _db.Param("@seriesId", seriesId) : null);
			}
			
		}

		/// <summary>
		/// Returns the formula text stored under the given formula id; convertFilterFormula treats
		/// an empty result as no formula.
		/// </summary>
		private string getFormula(string formulaId)
		{
			return _db.GetValue<string>("SELECT Formula FROM CT_Formula WHERE PublishSetID = @publishSetID AND FormulaID = @formulaID", string.Empty,
				_db.Param("@publishSetID", null), _db.Param("@formulaID", formulaId));
		}

		/// <summary>
		/// Returns the id, text and type of one formula as a case-insensitive column-name map.
		/// </summary>
		private CaseInsensitiveDictionary<object> getFormulaData(string formulaId)
		{
			return _db.GetValues("SELECT FormulaId, Formula, FormulaType FROM CT_Formula WHERE PublishSetID = @publishSetID AND FormulaID = @formulaID",
				_db.Param("@publishSetID", null), _db.Param("@formulaID", formulaId));
		}

		#region Compile Internals

		/// <summary>
		/// Strips everything up to and including the first underscore; for example, "abc_def" gives
		/// "def". A name that starts with an underscore or has none is returned unchanged.
		/// </summary>
		private string extractQueryName(string formulaName)
		{
			int pos = formulaName.IndexOf('_');
			return (pos > 0 ? formulaName.Substring(pos + 1) : formulaName);
		}

		/// <summary>
		/// Wraps the query name in double quotes so it can be used as a string literal inside
		/// formula text.
		/// </summary>
		private string extractQueryNameAsExpr(string formulaName)
		{
			return "\"" + extractQueryName(formulaName) + "\"";
		}

		/// <summary>
		/// Rewrites a query function call so it looks up only when this category's selection cell
		/// is filled. For example, with the SalesCode row at 4, "LOOKUP(a,b)" becomes IF( D5 = "",
		/// blank, LOOKUPIF( NOT( D5 = "" ), ROW() - 1, "name", a,b ) ).
		/// </summary>
		private string wrapDynamicQueryFormulaBasedOnSelection(string formulaName, string formulaText, string catId,
			string typeData)
		{
			// GetCellRow's result is shifted by one to form the spreadsheet cell reference in
			// column D.
			string selectionCell = "D" + (_fps.GetCellRow(catId, "SalesCode") + 1);
			string selectionTest = "NOT( " + selectionCell + " = \"\" )";

			int openParenPos = formulaText.IndexOf('(');
			string funcName = formulaText.Left(openParenPos);
			// Takes the text between the first "(" and the last character, so the formula must end
			// with ")"; for "SUMIF(x>1,y)" this gives "x>1,y".
			string funcParams = formulaText.Substring(openParenPos + 1, formulaText.Length - openParenPos - 2);

			string queryName = extractQueryNameAsExpr(formulaName);

			string newFormulaText;

			// handle this two ways -- if we have a custom 'IF' call, we have to implement custom logic
			if (!funcName.EndsWith("IF", StringComparison.InvariantCultureIgnoreCase))
			{
				// use our test as the condition.  item index is ROW() - 1 because of the HEADER line
				// in the data returned from the server, which makes this look like row 2 on the
				// sheet will be returned as row 1 in the result table lookup.
				newFormulaText = funcName + "IF( " + selectionTest + ", ROW() - 1, " + queryName + ", " + funcParams +
				                 " )";
			}
			else
			{
				// break apart the function call "IF" on the first comma
				int comPos = funcParams.IndexOf(',');
				// The IF form needs at least one comma in its arguments; otherwise comPos is -1
				// and Substring throws. For "SUMIF(x>1,y)", origCondition is "x>1" and the
				// remainder ",y" follows the query name.
				string origCondition = funcParams.Substring(0, comPos);

				// merge the original condition and the selection test together in a new "IF"
				string newCondition = "AND( " + selectionTest + "," + origCondition + " )";

				// finally, reformat the function for a three-param "IF"
				newFormulaText = funcName + "( " + newCondition + ", ROW() - 1, " + queryName +
				                 funcParams.Substring(origCondition.Length) + " )";
			}

			// wrap the whole thing with an IF check to know if nothing was selected
			newFormulaText = "IF( " + selectionCell + " = \"\", " + getBlankValue(typeData) + ", " + newFormulaText + " )";
			// The outer IF returns the type's blank value whenever the selection cell is empty, so
			// the lookup is never evaluated in that case.
			return newFormulaText;
		}

		/// <summary>
		/// Convenience overload for callers that don't need the reference type computed by the full
		/// compileFormula.
		/// </summary>
		private void compileFormula(string catId, string formula, string formulaName, int rf,
			int cf)
		{
			FormulaRefType reftype;
			compileFormula(catId, formula, formulaName, rf, cf, out reftype);
		}
		#endregion

	}

}
