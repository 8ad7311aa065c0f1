/*
 * Carries the preferred state. A result built with FromConfig also carries the ID of a
 * configuration whose stored state is to be copied, and a missing ID means the state is applied as
 * is.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Result for <see cref="PreferredConfigState" /> that indicates the preferred configuration
    /// state, and optionally a configuration ID to use as the basis for state.
    /// </summary>
    public class PreferredConfigStateResult
    {
        #region [ Constructors ]

        /// <summary>
        /// The constructor is private so that results come only from FromState, FromConfig or
        /// Default.
        /// </summary>
        private PreferredConfigStateResult()
        { }

        #endregion // Constructors

        #region [ Methods ]

        public static PreferredConfigStateResult FromState(PreferredConfigState state)
        {
            return new PreferredConfigStateResult
            {
                State = state
            };
        }

        public static PreferredConfigStateResult FromConfig(int configId, PreferredConfigState state)
        {
            return new PreferredConfigStateResult
            {
                CopyStateFromConfigId = configId,
                State = state
            };
        }

        #endregion // Methods

        #region [ Properties ]

        /// <summary>
        /// A shared result built with FromState(Default), with no source config ID.
        /// </summary>
        public static readonly PreferredConfigStateResult Default = FromState(PreferredConfigState.Default);

        /// <summary>
        /// Null when the result is built through FromState or Default.
        /// </summary>
        internal int? CopyStateFromConfigId { get; private set; }

        internal PreferredConfigState State { get; private set; }

        #endregion // Properties
    }
}
