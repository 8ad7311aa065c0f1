using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Renlerio.MPC.WinApps.Common.Model;

namespace Renlerio.MPC.WinApps.Common
{
	/// <summary>
	/// Reads the categories of a design database (SQL Server).
	/// </summary>
	public static class GenConfigUtil
	{
		/// <summary>
		/// The categories of CT_Category in sequence order.
		/// </summary>
		public static List<GenCategory> LoadCategories(string connectionString)
		{
			var result = new List<GenCategory>();
			using (var cn = new SqlConnection(connectionString))
			using (var cm = new SqlCommand("SELECT CatID, Description, CatSeqNo FROM CT_Category ORDER BY CatSeqNo, CatID", cn))
			{
				cn.Open();
				using (SqlDataReader r = cm.ExecuteReader())
					while (r.Read())
						result.Add(new GenCategory(r.GetString(0), r.IsDBNull(1) ? string.Empty : r.GetString(1),
							r.IsDBNull(2) ? 0 : Convert.ToInt32(r.GetValue(2))));
			}
			return result;
		}

		/// <summary>
		/// Sets OptionCount of each category to the number of its rows in CT_Option.
		/// </summary>
		public static void CalcCountCatOptions(string connectionString, List<GenCategory> categories)
		{
			var counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			using (var cn = new SqlConnection(connectionString))
			using (var cm = new SqlCommand("SELECT CatID, COUNT(*) FROM CT_Option GROUP BY CatID", cn))
			{
				cn.Open();
				using (SqlDataReader r = cm.ExecuteReader())
					while (r.Read())
						counts[r.GetString(0)] = r.GetInt32(1);
			}
			foreach (GenCategory cat in categories)
				cat.OptionCount = counts.TryGetValue(cat.Id, out int n) ? n : 0;
		}
	}
}
