/*
 * Input for one play request: the location can be reassigned after construction, while the play
 * mode is fixed once the constructor sets it.
 */
using TelraVan.Player;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Arguments required to play instruction/step/section
    /// </summary>
    public class PlayArgs
    {
        public PlayLocation CurrentPlayLocation { get; set; }
        public PlayMode PlayMode { get; private set; }

        public PlayArgs(PlayLocation playLocation, PlayMode playMode)
        {
            CurrentPlayLocation = playLocation;
            PlayMode = playMode;
        }

    }
}
