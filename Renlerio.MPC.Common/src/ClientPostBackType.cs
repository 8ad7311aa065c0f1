/*
 * Kinds of postback the client sends to the server, numbered without gaps from 0 to 33. They run
 * from keep-alive and config change through save and cancel actions, line-item actions,
 * navigation, series and model selection and import, then snapshot, date and UI-feature actions.
 * The GRP012 markers enclose members 1 to 29.
 */
namespace Renlerio.MPC.Common
{
    /// <summary>
    /// The client post back state type.
    /// </summary>
    public enum ClientPostBackType
    {
        /// <summary>
        /// None is zero, so it is the value of an unset field of this type.
        /// </summary>
        None = 0,

        //  List GRP012
        KeepAlive = 1,
        ConfigChange = 2,

        ActionSave = 3,
        ActionCancel = 4,
        ActionCancelClose = 5,
        ActionReset = 6,
        ActionFix = 7,

        ActionAddLineItem = 8,
        ActionSelectLineItem = 9,
        ActionDeleteLineItem = 10,
        ActionEditDuplicateLineItem = 11,
        ActionSaveAndClose = 12,

        ActionBack = 13,
        ActionBackToModel = 14,
        ActionBackToLineItem = 15,

        SelectSeries = 16,
        SelectModel = 17,

        ActionValidateConfig = 18,
        UploadOptions = 19,

        GetServerValue = 20,

        ActionToggleDraftMode = 21,
        ActionUndo = 22,

        ActionSwitchConfig = 23,
        ActionDeleteConfig = 24,

        GoToCatPage = 25,

        SortCat = 26,

        ActionConfigImport = 27,

        ActionSaveAndHome = 28,
        ActionSaveAndDuplicate = 29,

        //  /List GRP012
        ActionLoadSnapshot = 30,
        ActionDiscardSnapshot = 31,

        ActionChangeDate = 32,
        ActionUIFeature = 33,
    }
}
