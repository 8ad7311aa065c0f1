namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// One language of the design database (a row of CT_Lang): its id, display name, Windows
    /// locale id and whether it is in use.
    /// </summary>
    public sealed class LanguageInfo
    {
        public LanguageInfo(string langId, string displayName, int lcid, bool isEnabled)
        {
            LangId = langId;
            DisplayName = displayName;
            Lcid = lcid;
            IsEnabled = isEnabled;
        }

        public string LangId { get; private set; }
        public string DisplayName { get; set; }
        public int Lcid { get; set; }
        public bool IsEnabled { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", DisplayName, LangId);
        }
    }
}
