/*
 * Classifies a table publisher as none, main or auth.
 */
namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers {
    public enum TablePublisherType {
        None,
        Main,
        Auth
    }
}
