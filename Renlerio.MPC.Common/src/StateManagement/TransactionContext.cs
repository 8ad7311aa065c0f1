using System;
using System.Collections.Generic;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Groups transaction units so they can be rolled back together. Unless Commit() or Success()
    /// has run, Dispose rolls back every unit added.
    /// </summary>
    public class TransactionContext : IDisposable
    {
        #region [ Methods ]

        /// <summary>
        /// Roll back the changes performed by the context.
        /// </summary>
        public void Dispose()
        {
            if (!_performRollback)
                return;

            var exceptions = new List<Exception>();

            // Units are rolled back in reverse order of addition, so later changes are undone
            // before the ones they depend on.
            foreach (ITransactionUnit transactionUnit in _units.EnumReverse())
            {
                try
                {
                    transactionUnit.Rollback();
                }
                catch (Exception ex)
                {
                    // Every unit gets its rollback attempt. Failures are collected and thrown
                    // together afterwards as an AggregateException.
                    exceptions.Add(ex);
                }
            }

            // This is cleared before throwing, so a second Dispose does not run the rollbacks
            // again.
            _performRollback = false;

            if (exceptions.Count > 0)
                throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Adds a transaction unit to be rolled back on dispose if Success has not been called.
        /// </summary>
        /// <param name="unit">The changes performed by the unit.</param>
        public void Add(ITransactionUnit unit)
        {
            if (unit == null)
                throw new ArgumentNullException("unit");

            _units.Add(unit);
        }

        /// <summary>
        /// Commit the state changes immediately.
        /// </summary>
        /// <param name="unit">The changes performed by the unit.</param>
        public void Commit(ITransactionUnit unit)
        {
            if (unit == null)
                throw new ArgumentNullException("unit");

            _units.Add(unit);
            // The unit is registered before it commits, so a failed commit is still rolled back on
            // Dispose.
            unit.Commit();
        }

        /// <summary>
        /// Performs a commit on all transaction units
        /// </summary>
        public void Commit()
        {
            var exceptions = new List<Exception>();

            foreach (var transactionUnit in _units)
            {
                try
                {
                    transactionUnit.Commit();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // If any unit fails, the rollback flag stays set and Dispose will revert all units,
            // including those that committed.
            if (exceptions.Count > 0)
                throw new AggregateException(exceptions);

            _performRollback = false;
        }

        /// <summary>
        /// Prevents changes from being rolled back on Dispose.  Makes the TransactionContext equivalent to
        /// not using a TransactionContext.
        /// </summary>
        public void Success()
        {
            _performRollback = false;
        }

        #endregion // Methods

        #region [ Fields ]

        private readonly List<ITransactionUnit> _units = new List<ITransactionUnit>();
        private bool _performRollback = true;

        #endregion // Fields
    }
}
