using System;

namespace Renlerio.Common.Messaging
{
	/// <summary>
	/// Standard message types.
	/// </summary>
	public enum MessageType
	{
		/// <summary>
		/// Informational message.
		/// </summary>
		Info,
		/// <summary>
		/// Action message.
		/// </summary>
		Action,
		/// <summary>
		/// Error message.
		/// </summary>
		Error,
		/// <summary>
		/// Warning message.
		/// </summary>
		Warning,
		/// <summary>
		/// Timing message.
		/// </summary>
		Timing,
        /// <summary>
        /// Phase message.
        /// </summary>
        Phase,
        /// <summary>
        /// Step message.
        /// </summary>
        Step,
        /// <summary>
        /// Error step message.
        /// </summary>
        StepError,
        /// <summary>
        /// Diagnostic message.
        /// </summary>
        Diagnostic,
        Debug,
        ActionPlan,
        RowStatus,
        ConfigurationSetState,
        Information = Info
    }
}
