using System.Linq;
using System.Collections.Generic;
using Renlerio.MPC.Common.DAL.Interfaces;
using Renlerio.MPC.Common.DAL.Services;

using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Contains all PublishSets in scope
	/// </summary>
	internal class GlobalPublishSets : MasterGlobalSyncObjBase
	{
		private readonly IMasterCacheDataService _dataService = new MasterCacheDataService();
		private readonly HashSet<PublishSetInfo> _publishSets = new HashSet<PublishSetInfo>();

		//Initialize the HashSet w/ the required data
		public GlobalPublishSets()
		{
			loadPublishSets();

			// Publish sets must be loaded first, because the lookups below only attach data to
			// sets already in this dictionary; ToDictionary throws if two sets share an Id.
			var publishSets = _publishSets.ToDictionary(x => x.Id, x => x);

			loadPublishSetInfo(publishSets);
			loadSeries(publishSets);
		}

		public override string CacheDependencyFile { get { return null; } }


		/// <summary>
		/// All of the PublishSets defined
		/// </summary>
		public IEnumerable<PublishSetInfo> PublishSets()
		{
			return _publishSets;
		}

		/// <summary>
		/// Returns the PublishSet for the given ID, or null if unknown
		/// </summary>
		/// <param name="pubSetId"></param>
		/// <returns>Returns null if unknown</returns>
		public PublishSetInfo PublishSet(IPublishSetIdentifier pubSetId)
		{
			// A linear scan matching by numeric Id only.
			return _publishSets.FirstOrDefault(ps => ps.Id == pubSetId.PublishSetId);
		}

		private void loadPublishSets()
		{
			_publishSets.AddRange(_dataService.GetPublishSets()
									.Select(dto => new
									{
										dto,
										psi = new PublishSetIdentifier(dto.PublishSetId, dto.PublishSetGuid, dto.PublishSetName)
									})
									.Select(a => new
									{
										a.dto, a.psi,
										settings = PublishSetSettings.Init(a.psi.PublishSetId)
									})
									.Select(a => new PublishSetInfo
												 (	a.psi, a.dto.FriendlyName, a.dto.SeqNo, a.dto.PublishRequired,
													a.dto.SeriesTemplate, a.dto.SeriesOptionTemplate, a.dto.ConfigScreenTemplate,
													a.settings
												 )
									)
			);
		}

		private void loadPublishSetInfo(Dictionary<int, PublishSetInfo> dictPublishSet)
		{
			// Only query the dictionary when the publish set changes.
			PublishSetInfo currentPs = null;
			// The single cached lookup pays off only when rows arrive grouped by publish set. Rows
			// for an unknown set leave currentPs null and are skipped.
			foreach (var set in _dataService.GetPublishSetInfo())
			{
				var id = set.PublishSetId;
				// TryGetValue sets currentPs to null on a miss, so the next row looks it up again.
				if (null == currentPs || id != currentPs.Id)
				{
					dictPublishSet.TryGetValue(id, out currentPs);
				}

				if (null != currentPs)
				{
					var catId = set.CategoryId;
					if (set.DirectPrice) currentPs.AddDirectPriceCat(catId);
					if (set.AllowZeroNegQty)	currentPs.AddAllowZeroNegQtyCat(catId);
					if (set.SuppressSalesLines)  currentPs.AddSuppressSalesLineCat(catId);
				}
			}
		}

		private void loadSeries(Dictionary<int, PublishSetInfo> dictPublishSet)
		{
			// Only query the dictionary when the publish set changes.
			PublishSetInfo currentPs = null;
			foreach (var tuple in _dataService.GetSeries())
			{
				int pubSetId = tuple.Item1;
				if (null == currentPs || pubSetId != currentPs.Id)
				{
					dictPublishSet.TryGetValue(pubSetId, out currentPs);
				}

				currentPs?.AddSeries(tuple.Item2);
			}
		}
	}
}
