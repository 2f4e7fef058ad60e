/*
 * Enumerates the command kinds a script can run. They cover waits, sounds, opening URLs or email,
 * popups, capturing and validating values, running scripts, file checks and file choosers, and API
 * calls. They also cover AI capture, Windows app controls, Excel cells and SAP GUI script blocks.
 */
namespace TelraVan.Player.Commands
{
    public enum CommandTypes
    {
        SLEEP,
        SOUND,
        OPEN_URL,
        OPEN_EMAIL,
        POPUP,
        GET_VALUE,
        RUN_SCRIPT,
        SCRIPT_BLOCK,
        SKIP_NEXT_INSTRUCTION,
        VALIDATE,
        EVALUATE,
        ENVIRONMENT_VARIABLE,
        CHECK_FILE_EXISTS,
        CREATE_AI,
        VALIDATE_AI,
        CHOOSE_FILE_TO_OPEN,
        API_CALL,
        MFA_CODE_QR,
        CHOOSE_FILE_TO_SAVE,
        CLOSE_SAP_GUI,
        CAPTURE_FROM_FILE_AI,
        VALIDATE_FROM_FILE_AI,
        WINDOWS_APP_ENTER_TEXT,
        WINDOWS_APP_CLICK_ELEMENT,
        WINDOWS_APP_SEND_KEYS,
        WINDOWS_APP_SET_CHECKBOX,
        WINDOWS_APP_SELECT_DROPDOWN,
        READ_EXCEL_CELL,
        WRITE_EXCEL_CELL,
        VALIDATE_EXCEL_CELL,
        OPEN_LATEST_DOWNLOADED_FILE,
        TEXT_TO_AUTOMATE,
        SAP_SCRIPT_BLOCK
    }
}
