/*
 * Defines three possible results of a screenshot technique: success, invalid image, or crash.
 */
using WeltaRa.Utils.win;
namespace Cyvovel.Player.Screenshot
{
    public enum TechniqueResult
    {
        SUCCESS,
        INVALID_IMAGE,
        CRASH
    }

}
