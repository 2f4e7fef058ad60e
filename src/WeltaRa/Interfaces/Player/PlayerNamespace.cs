// The namespace WeltaRa.Interfaces.Player is imported by the player (SapListener) but holds no
// type the player uses; it is declared here so that the import resolves.
namespace WeltaRa.Interfaces.Player
{
}
