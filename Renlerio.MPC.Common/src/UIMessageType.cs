/*
 * Kinds of user interface messages, numbered consecutively from ParseError = 0, covering rule
 * actions, suggestions and errors.
 */
namespace Renlerio.MPC.Common
{
    public enum UIMessageType
    {
        ParseError = 0,
        Add,
        AddConflict,
        Delete,
        Exclude,
        Require,
        Error,
        Deadlock,
        General,
        SuggestAdd,
        SuggestRemove,
        DeferredRule,
        MissingItem,
        SetPropValue,
        SuggestDelete,
    }
}
