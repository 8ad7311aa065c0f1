// Stands for eCon.Base.Utility.WebDebugLevel of the e-con data-source SDK: the diagnostics levels at
// which the web modules log (the same 1 to 3 scale as the site's diagnostics level).
namespace eCon.Base.Utility
{
    public static class WebDebugLevel
    {
        /// <summary> Written from the first diagnostics level on. </summary>
        public const int Minimal = 1;

        /// <summary> Written only at the most detailed level. </summary>
        public const int Extreme = 3;
    }
}
