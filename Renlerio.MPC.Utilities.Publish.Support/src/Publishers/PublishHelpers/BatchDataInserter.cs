/*
 * Copies a table's rows from a text file into a database in batches: the file's first line names
 * the target table, its second line gives the field list, and each later line holds one row's
 * values. The constructor consumes those two header lines, so InsertDataBatches then reads only
 * data lines from the same reader, filling a reused array through readNextBatch and sending each
 * batch as one SQL text through insertBatchData. When a batch fails, recoverBatch retries its rows
 * one at a time. Progress, cancellation and error prompts go through two notifier delegates whose
 * boolean results decide whether work continues, and Dispose closes the file.
 */
namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.PublishHelpers
{
	using System;
	using System.IO;

	using Renlerio.Common.DataAccess;
	using Renlerio.Common.Utility;
	using Renlerio.MPC.Utilities.Publish.Support.Publishers;
using Renlerio.Core.Mpc.DataAccess;

	/// <summary>
	/// Reads records (one per line) from a text file which is presumed to be a copy of a data table
	/// and builds INSERT statements to transfer each row to a specific database.
	/// </summary>
	internal sealed class BatchDataInserter : IDisposable
	{
		#region Fields

		/// <summary>
		/// Shared by the constructor and readNextBatch; after construction it sits just past the
		/// two header lines.
		/// </summary>
		private readonly StreamReader _rdr;
		/// <summary>
		/// Null when the file is empty; otherwise the first line, with the publish set placeholder
		/// already substituted for the three special table kinds.
		/// </summary>
		private readonly string _tableName;
		/// <summary>
		/// Null when the file has fewer than two lines.
		/// </summary>
		private readonly string _fieldList;

		private readonly bool _isListLookupTable;
		private readonly bool _isListLocalization;
		private readonly bool _isPriceExtTable;
		private readonly DataConnectionInfo _db;
		private readonly int _pubSetId;
		/// <summary>
		/// Sets the length of the reused row array, and ten times this value is the progress
		/// reporting interval.
		/// </summary>
		private readonly int _batchSize;
		private readonly DataPublisherBase.ItemProgressNotifier _progressNotifier;
		private readonly MessageNotifier _messageNotifier;

		#endregion Fields
		#region Properties

		/// <summary>
		/// True only when both header lines were present; InsertDataBatches does not check this
		/// itself.
		/// </summary>
		public bool IsValidToInsert
		{
			get { return this._tableName != null && this._fieldList != null; }
		}

		#endregion Properties
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BatchDataInserter"/> class, while specifying progress notification handling.
		/// </summary>
		/// <param name="filepath">The filepath to the source file containing table data.</param>
		/// <param name="isListLookupTable">If set to true, indicates that the target table is a list lookup table, in which case the
		/// string "{PUBLISHSETID}" will be replaced in any table names with the pub set id, and the generated inserts will include
		/// the PubSetId of the row - for publishing purposes.</param>
		/// <param name="isListLocalization">If set to true, indicates that the target table is a list localization table, in which case the
		/// string "{PUBLISHSETID}" will be replaced in any table names with the pub set id, and the generated inserts will include
		/// the PubSetId of the row - for publishing purposes.</param>
		/// <param name="isPriceExtTable">If set to true, indicates that the target table is a price ext table, in which case the
		/// string "{PUBLISHSETID}" will be replaced in any table names with the pub set id, and the generated inserts will include
		/// the PubSetId of the row - for publishing purposes.</param>
		/// <param name="db">The <see cref="DataConnectionInfo"/> for the database connection.</param>
		/// <param name="pubSetId">The <see cref="PubSetInfo.ID"/>.</param>
		/// <param name="batchSize">Size of the batch - the number of records batched per connection to database.</param>
		/// <param name="progressNotifier">The progress notifier.</param>
		/// <param name="warningNotifier">The message notifier.</param>
		public BatchDataInserter(string filepath, bool isListLookupTable, bool isListLocalization, bool isPriceExtTable, DataConnectionInfo db, int pubSetId, int batchSize, DataPublisherBase.ItemProgressNotifier progressNotifier, MessageNotifier warningNotifier)
		{
			this._rdr = new StreamReader(filepath);
			this._tableName = null;
			this._fieldList = null;
			if (!this._rdr.EndOfStream) { this._tableName = this._rdr.ReadLine(); }
			if (!this._rdr.EndOfStream) { this._fieldList = this._rdr.ReadLine(); }
			// The id is padded to four digits, so a pubSetId of 7 turns "{PUBLISHSETID}" into
			// "0007".
			if ((isListLookupTable || isListLocalization || isPriceExtTable) && this._tableName != null) { this._tableName = this._tableName.Replace("{PUBLISHSETID}", pubSetId.ToString("0000")); }
			this._isListLookupTable = isListLookupTable;
			this._isListLocalization = isListLocalization;
			this._isPriceExtTable = isPriceExtTable;
			this._db = db;
			this._pubSetId = pubSetId;
			this._batchSize = batchSize;
			this._progressNotifier = progressNotifier;
			this._messageNotifier = warningNotifier;
		}

		#endregion Constructors
		#region Methods

		/// <summary>
		/// Returns false as soon as the progress notifier, the error prompt or recovery asks to
		/// stop, and true once the file has been read to the end; tableRowCount is only used for
		/// progress reporting and the empty case.
		/// </summary>
		public bool InsertDataBatches(int tableRowCount)
		{
			string itemName = "Publishing: " + this._tableName;

			// Handle no rows in file - empty table
			if (tableRowCount == 0) { return this._progressNotifier(itemName, this._tableName, 0, 0); }

			// Insert data into destination table - declare a rowCounter to report progress
			string[] batchRows = new string[this._batchSize];           // size of the batch
			int rowCounter = 0;
			// With a batch size of 100, progress is reported at rows 0, 1000, 2000 and so on,
			// since rowCounter grows by whole batches until the final short one.
			int notificationInterval = this._batchSize * 10;
			while (!this._rdr.EndOfStream)
			{
				// Read first, so rowCounter still holds the file position of this batch's first
				// row when it is passed to the insert and recovery calls.
				int batchRowCountRead = this.readNextBatch(batchRows);

				// Report progress periodically
				if ((rowCounter % notificationInterval) == 0 && !this._progressNotifier(itemName, this._tableName, rowCounter, tableRowCount))
				{
					return false;
				}

				// Insert batch to destination
				OperationResult result = this.insertBatchData(batchRows, rowCounter, 0, false);
				if (!result.Continue) { return false; }
				if (!result.Success)
				{
					// Only Continue is checked after recovery; the whole batch is counted as
					// handled either way.
					result = this.recoverBatch(batchRows, rowCounter, tableRowCount);
					if (!result.Continue) { return false; }
				}
				// Advanced after the insert so that rowCounter is the 0-based data row where the
				// next batch starts.
				rowCounter += batchRowCountRead;
			}
			return true;
		}

		/// <summary>
		/// Reads the batch size from the file reader into an array - at the end just sits at end of file, leaving any remaining entries in the array cleared.
		/// </summary>
		/// <param name="batchRows">The <c>String[]</c> containing the next <see cref="BatchDataInserter._batchSize"/> rows from the data file being read.</param>
		/// <returns>
		/// Returns the number of records read into the array - typically this will match the <see cref="BatchDataInserter._batchSize"/>, unless close to end of file.
		/// </returns>
		private int readNextBatch(string[] batchRows)
		{
			// The purge stops at the first null, which is enough because rows are always filled
			// from index 0 without gaps.
			int rowsReadCount = 0;

			// Purge any previously-unused rows at end of batch array
			while (rowsReadCount < this._batchSize && batchRows[rowsReadCount] != null) { batchRows[rowsReadCount++] = null; }

			// Populate batch array
			rowsReadCount = 0;
			while (rowsReadCount < this._batchSize && !this._rdr.EndOfStream)
			{
				batchRows[rowsReadCount++] = this._rdr.ReadLine();
			}
			// Any slots past this count are null, which is what recoverBatch's loop uses to find
			// the end of a short final batch.
			return rowsReadCount;
		}

		/// <summary>
		/// Executes a more targeted recovery process, after a batch failed, inserting the rows of the batch one at a time.
		/// </summary>
		/// <param name="batchRows">The batch rows.</param>
		/// <param name="batchRowInFile">The batch row in file - 0-based index as rdr position prior to reading current batch.</param>
		/// <remarks>Returns a successful, continuing result on successfully being able to insert all data;
		/// otherwise the result of the first row that did not succeed, or a non-continuing result when cancelled.</remarks>
		/// <returns>OperationResult</returns>
		private OperationResult recoverBatch(string[] batchRows, int batchRowInFile, int tableRowCount)
		{
			string recoverySuffix = this._tableName + " (auto-recovery)";
			string itemName = "Publishing: " + recoverySuffix;
			// Stops at the first null slot, so a short final batch is not retried past its real
			// rows.
			for (int i = 0; i < this._batchSize && batchRows[i] != null; i++)
			{
				if (!this._progressNotifier(itemName, recoverySuffix, batchRowInFile + i, tableRowCount))
				{
					// Cancellation is reported as success without Continue, so the caller stops
					// without treating it as a failed row.
					return new OperationResult(true, false);
				}
				OperationResult result = this.insertBatchData(batchRows, batchRowInFile, i, true);
				// Anything other than exactly Success and Continue is passed straight back; a row
				// that throws in recovery mode leaves this method and InsertDataBatches through
				// the exception.
				if (result.Flags != (OperationResultFlag.Success | OperationResultFlag.Continue)) { return result; }
			}
			return new OperationResult(true, true);
		}

		/// <summary>
		/// Inserts the currently defined batch of data from the specified batch rows.
		/// </summary>
		/// <param name="batchRows">The array of data lines that will be inserted in this batch execution.</param>
		/// <param name="batchRowInFile">The batch row in file - 0-based index as rdr position prior to reading current batch.</param>
		/// <param name="rowInBatch">The row in batch - 0-based index of current batch batch being worked.</param>
		/// <param name="autoRecoveryMode">if set to <c>true</c> only the single row at <paramref name="rowInBatch"/> is inserted,
		/// and any exception is logged and propagated upwards.</param>
		/// <returns>
		/// Returns a successful result if the insert worked as expected.
		/// Returns an unsuccessful result if the batch failed; its Continue flag tells whether the operation should proceed.
		/// </returns>
		private OperationResult insertBatchData(string[] batchRows, int batchRowInFile, int rowInBatch, bool autoRecoveryMode)
		{
			// Prepare result flags
			//	Success flag initialized to true, and handled again when trapping batch failures
			//	Continue flag initialized to true, and handled again if showing progress message
			bool resultSuccess = true;
			bool resultContinue = true;

			InsertStatementAssembler inserter = new InsertStatementAssembler(this._tableName, this._fieldList);
			// A normal run puts every row of the array into one statement, while recovery puts in
			// only the row at rowInBatch.
			if (!autoRecoveryMode) inserter.AddValueListRange(batchRows, true);
			else inserter.AddValueList(batchRows[rowInBatch], true);
			string nextInsert = inserter.Build();

			// Replace PubSetID
			string sqlText;
			// List localization tables take the other branch, so their SQL gets the declared
			// variable rather than text substitution.
			if (this._isListLookupTable || this._isPriceExtTable)
			{
				sqlText = nextInsert.Replace("{PUBLISHSETID}", this._pubSetId.ToString("0000"));
			}
			else
			{
				// For a pubSetId of 12 this produces "DECLARE @publishSetID int; SET @publishSetID
				// = 12; " followed by the INSERT, so the statement can refer to @publishSetID.
				sqlText = $"DECLARE @publishSetID int; SET @publishSetID = {this._pubSetId}; {nextInsert}";
			}

			// Set settings to allow easy creation of connection for specified database
			try
			{
				// Execute the command.  Will automatically cleanup connection when complete.
				using (DataCommand dc = new DataCommand(sqlText))
				{
					dc.Credentials = this._db.DatabaseCredentials;
					dc.CommandTimeout = this._db.CommandTimeout;
					Data.Execute(dc);
				}

				// Clear values after each execution to save memory - this command is run thousands of times, and memory usage adds up quickly.
				inserter.ClearValues();
			}
			catch (Exception ex)
			{
				// Indicate fail state for maintenance purposes
				autoRecoveryMode |= this._batchSize == 1;
				// A batch size of 1 is treated as recovery because a one-row batch has nothing to
				// split; the row number counts data lines from 1, so batchRowInFile 200 and
				// rowInBatch 3 report row 204.
				string exMessage = autoRecoveryMode ? $"(In auto-recovery mode) Detected error at row {batchRowInFile + rowInBatch + 1} on statement: {sqlText}"
					: $"Batch insert failed for table {this._tableName}; entering auto-recovery mode.";
				Log.WriteException(ex, exMessage);
				// In recovery mode the error is not turned into a result; it propagates to the
				// caller after being logged.
				if (autoRecoveryMode) { throw; }

				// Prompt for user input whether to continue
				resultContinue = this._messageNotifier(exMessage + "  Check log file for error details.");
				// Reaching here means a full batch failed, which makes InsertDataBatches start
				// recovery if the prompt allowed continuing.
				resultSuccess = false;
			}

			// Without an exception this is always success with Continue.
			return new OperationResult(resultSuccess, resultContinue);
		}

		#endregion Methods
		#region IDisposable Members

		public void Dispose()
		{
			// Closes the file held open since construction; the caller must dispose after
			// inserting.
			this._rdr.Close();
			this._rdr.Dispose();
		}

		#endregion IDisposable Members
		#region Internal types

		/// <summary>
		/// Success and Continue are independent bits, so a result can fail yet still allow the run
		/// to go on.
		/// </summary>
		[Flags]
		private enum OperationResultFlag
		{
			None = 0,
			Success = 1,
			Continue = 2,
		}

		[System.Diagnostics.DebuggerDisplay("{Flags}")]
		private class OperationResult
		{
			public OperationResultFlag Flags { get; private set; }

			public bool Success { get { return (this.Flags & OperationResultFlag.Success) != 0; } }

			public bool Continue { get { return (this.Flags & OperationResultFlag.Continue) != 0; } }

			public OperationResult(bool success, bool proceed)
			{
				// For example, success false with proceed true gives Flags of Continue alone,
				// value 2.
				this.Flags = (success ? OperationResultFlag.Success : OperationResultFlag.None)
					| (proceed ? OperationResultFlag.Continue : OperationResultFlag.None);
			}
		}
		/// <summary>
		/// The returned boolean is taken as the answer to whether publishing should continue after
		/// the reported error.
		/// </summary>
		public delegate bool MessageNotifier(string message);
		#endregion Internal types
	}
}
