namespace Renlerio.MPC.Common.Features
{
    // For now these are embedded in matching xml configs too.
    public static class ForwardStates
    {
        /// <summary>
        /// These strings are stored in configuration XML, so changing a value breaks XML that has
        /// already been saved.
        /// </summary>
        public const string Forward = "forward";
        public const string Hold = "hold";
        public const string Undefined = "";
    }
}
