namespace Renlerio.MPC.WinApps.Common.Forms {
    /// <summary>
    /// Provides application title, description, and descriptions of individual
    /// command line switches that will be used to dynamically populate 
    /// <see cref="Renlerio.MPC.WinApps.Common.Forms.CommandLineSwitchesForm"/>.
    /// </summary>
    public sealed class CommandLineSwitchDesc {
        /// <summary>
        /// Only a non-null default value marks the switch as optional when the control paints it,
        /// so null means the switch is required.
        /// </summary>
        private string _switch;
        private string _description;
        private object _defaultValue;

        /// <summary>
        /// Initializes a <see cref="Renlerio.MPC.WinApps.Common.Forms.CommandLineSwitchDesc"/> object.
        /// </summary>
        /// <param name="switch">The command line switch name</param>
        /// <param name="description">A description of the switch.</param>
        public CommandLineSwitchDesc(string @switch, string description)
            : this(@switch, description, null) { }

        /// <summary>
        /// Initializes a <see cref="Renlerio.MPC.WinApps.Common.Forms.CommandLineSwitchDesc"/> object.
        /// </summary>
        /// <param name="switch">The command line switch name.</param>
        /// <param name="description">A description of the switch.</param>
        public CommandLineSwitchDesc(string @switch, string description, object defaultValue) {
            _switch = @switch;
            _description = description;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Gets or sets the command line switch name.
        /// </summary>
        public string Switch {
            get { return _switch; }
            set { _switch = value; }
        }

        /// <summary>
        /// Gets or sets the description of the switch.
        /// </summary>
        public string Description {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Gets or sets the default value, if any, of the switch.
        /// </summary>
        public object DefaultValue {
            // Only whether this is null matters for display; the value itself is never drawn.
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }
    }
}
