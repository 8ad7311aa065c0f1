/*
 * Change state of an entity property; the default value, zero, means New.
 */
namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    public enum MSNavPropertyState
    {
        New = 0,
        Modified = 1,
        Unchanged = 2,
    }
}
