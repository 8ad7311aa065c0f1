/*
 * Abstracts a disposable database connection that runs command text and returns the results as
 * scalars, readers, data sets or tables.
 */
using System;
using System.Data;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
	public interface IDataProvider : IDisposable
	{
		void Open();

		void ExecuteNonQuery(string commandText);

		object ExecuteScalar(string commandText);

		IDataReader ExecuteReader(string commandText);

		DataSet ExecuteDataSet(string commandText);

		DataTable ExecuteDataTable(string commandText);
	}
}
