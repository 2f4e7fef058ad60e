/*
 * Groups small enums for script steps: before or after placement, table cell component kinds,
 * column selection, tree node match results and wait time modes.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum BeforeAfterIndication
    {
        BEFORE, AFTER
    }

    public enum CellComponentType
    {
        Checkbox = 1,
        ActionMenuButton = 2,
        Other = 1000
    }

    public enum ColumnSelectionMode
    {
        ByName,
        ByIndex
    }

    public enum TreeNodeMatchStatus
    {
        NotFound,
        Found,
        MultipleMatches
    }

    public enum WaitTimeMode
    {
        Normal,
        NetworkFail,
        NetworkContinue,
    }
}
