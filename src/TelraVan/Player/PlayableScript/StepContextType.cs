/*
 * Lists the step contexts. The default value 0 is SAP.
 */
namespace TelraVan.Player.PlayableScript
{
    public enum StepContextType
    {
        SAP,
        NONE
    }
}
