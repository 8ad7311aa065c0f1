/*
 * Describes a user's access as an AccessLevel with an optional reason, and derives the edit, save
 * and view permissions and minimum-level checks from it. Static members supply common instances.
 */
namespace Renlerio.Common.Security
{
    public class UserAccess
    {
        /// <summary>
        /// Access without a stated level reads only.
        /// </summary>
        public UserAccess() : this(AccessLevel.ReadOnly, null)
        {
        }

        public UserAccess(AccessLevel accessLevel, string reason = null)
        {
            Level = accessLevel;
            Reason = reason;
        }

        /// <summary>
        /// ReadOnly and Denied build a new instance on each call and use a default reason when none
        /// is given. FullControl and Trial below are single shared instances.
        /// </summary>
        public static UserAccess ReadOnly(string reason = null) => new UserAccess(AccessLevel.ReadOnly, reason ?? ":READONLY_CAP");

        public static UserAccess Denied(string reason = null) => new UserAccess(AccessLevel.None, reason ?? ":ACCESSDENIED_CAP");

        public static UserAccess FullControl { get; } = new UserAccess(AccessLevel.FullControl, null);

        public static UserAccess Trial { get; } = new UserAccess(AccessLevel.Trial, ":TRIAL_CAP");

        public AccessLevel Level { get; }

        public string Reason { get; }

        /// <summary>
        /// Trial may edit, but only FullControl may save; any level other than None may view.
        /// </summary>
        public bool CanEdit() => AccessLevel.FullControl == Level || AccessLevel.Trial == Level;

        public bool CanSave() => AccessLevel.FullControl == Level;

        public bool CanView() => AccessLevel.None != Level;

        /// <summary>
        /// None on either side always fails, even when both are None. Otherwise the check compares
        /// AccessLevel's numeric values, so the result depends on how that enum numbers its
        /// members.
        /// </summary>
        public static bool CheckMinimumAccessLevel(AccessLevel minimumRequiredAccessLevel, AccessLevel accessLevel)
        {
            if (AccessLevel.None == accessLevel || AccessLevel.None == minimumRequiredAccessLevel)
            {
                return false;
            }

            return accessLevel >= minimumRequiredAccessLevel;
        }

        public bool CheckMinimumAccessLevel(AccessLevel minimumRequiredAccessLevel)
        {
            return CheckMinimumAccessLevel(minimumRequiredAccessLevel, Level);
        }
    }
}
