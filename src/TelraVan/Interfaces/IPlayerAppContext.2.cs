/*
 * Contract exposing a single accessor that returns a PlayerAppContext.
 */
namespace TelraVan.Interfaces
{
    public interface IPlayerAppContext
    {
        PlayerAppContext GetInstance();
    }
}
