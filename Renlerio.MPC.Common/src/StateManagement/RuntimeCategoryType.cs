/*
 * Numbers the runtime category kinds, from None = 0 through six three-letter codes valued 1 to 6.
 */
namespace Renlerio.MPC.Common.StateManagement
{
    public enum RuntimeCategoryType
    {
        None = 0,

        USR = 1,

        URM = 2,

        REQ = 3,

        LNK = 4,

        SUG = 5,

        SLK = 6
    }
}
