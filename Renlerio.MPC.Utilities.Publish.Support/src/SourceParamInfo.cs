/*
 * Collects source switches from a command line into four slots, unless /noSource is set, and turns
 * whichever is given into a connection string. Source and SourcePath are file paths converted to
 * Access connection strings, SourceCnStr is used as is, and SourceName is looked up among saved
 * connections, in that order of precedence. InjectRuntimeFilePath replaces all four with a single
 * file path.
 */
using System.Linq;

using Renlerio.Common.Utility;

using Renlerio.Common.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    public sealed class SourceParamInfo
    {
        private const int ParamCount = 4;

        public const string ParamList = "/sourceName | (/dbCnStr|/sourceCnStr) | /sourcePath | /source";

        /// <summary>
        /// Slots 0 to 3 hold SourceName, SourceCnStr, SourcePath and Source; Count and Clear walk
        /// this array.
        /// </summary>
        private readonly string[] _params = new string[ParamCount];

        public SourceParamInfo(CommandLine cmd)
        {
            // With /noSource every slot stays null, so ConnectionString returns null.
            NoSource = cmd.IsSwitchSet("noSource");

            if (!NoSource)
            {
                SourceName = cmd.IsSwitchSet("sourceName") ? cmd.GetSwitchValue("sourceName", null) : null;
                // /dbCnStr wins when both it and /sourceCnStr are given.
                SourceCnStr = cmd.IsSwitchSet("dbCnStr") ? cmd.GetSwitchValue("dbCnStr", null) : (cmd.IsSwitchSet("sourceCnStr") ? cmd.GetSwitchValue("sourceCnStr", null) : null);
                SourcePath = cmd.IsSwitchSet("sourcePath") ? cmd.GetSwitchValue("sourcePath", null) : null;
                Source = cmd.IsSwitchSet("source") ? cmd.GetSwitchValue("source", null) : null;
            }
        }

        public bool NoSource { get; set; }

        public string SourceName
        {
            get { return _params[0]; }
            set { _params[0] = value; }
        }

        public string SourceCnStr
        {
            get { return _params[1]; }
            set { _params[1] = value; }
        }

        public string SourcePath
        {
            get { return _params[2]; }
            set { _params[2] = value; }
        }

        public string Source
        {
            get { return _params[3]; }
            set { _params[3] = value; }
        }

        public int Count
        {
            // Counts slots that are not null or whitespace, e.g. 2 when both /source and
            // /sourceName are given.
            get { return _params.Count(p => !string.IsNullOrWhiteSpace(p)); }
        }

        public void InjectRuntimeFilePath(string newFilePath)
        {
            // Clearing first leaves the new path as the only slot, so Count becomes 1 when the
            // path is not blank.
            Clear();
            Source = newFilePath;
        }

        /// <summary>
        /// NoSource is left as it is.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < ParamCount; i++)
                _params[i] = null;
        }

        public string ConnectionString
        {
            get
            {
                string cs = null;

                // The first non-blank slot in this order decides. With both /source and
                // /sourceCnStr given, the /source file is used.
                if (!string.IsNullOrWhiteSpace(Source))
                {
                    cs = DataUtil.GetAccessDbConnectionString(Source);
                }
                else if (!string.IsNullOrWhiteSpace(SourcePath))
                {
                    cs = DataUtil.GetAccessDbConnectionString(SourcePath);
                }
                else if (!string.IsNullOrWhiteSpace(SourceCnStr))
                {
                    cs = SourceCnStr;
                }
                else if (!string.IsNullOrWhiteSpace(SourceName))
                {
                    // Loads the saved connection file on every read of this property.
                    cs = SavedConnectionSet.LoadFromFile(SavedConnectionSet.DefaultDCSavedConnectionLocation)[SourceName].ConnectionString;
                }
                return cs;
            }
        }
    }
}
