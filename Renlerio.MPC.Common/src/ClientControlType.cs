 namespace Renlerio.MPC.Common
{
    /// <summary> ClientControlTypes used for hotlinks. These should match those defined in and used by javascript. </summary>
    public static class ClientControlType
    {
        /// <summary>
        /// Codes must stay identical to those the JavaScript side uses, or hotlinks get the wrong
        /// control type.
        /// </summary>
        public const string Text = "T";
        public const string Number = "N";
        public const string Combo = "C";
        public const string Range = "R";
        public const string Label = "L";
        public const string Boolean = "B";
        public const string DateOnly = "DO";
        public const string TimeOnly = "TO";
        public const string DateTime = "DT";
    }
}
