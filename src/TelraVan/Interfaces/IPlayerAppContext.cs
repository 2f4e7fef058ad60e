/*
 * Declares access to a PlayerAppContext instance through one GetInstance method.
 */
namespace TelraVan.Interfaces
{
    public interface IPlayerAppContext
    {
        PlayerAppContext GetInstance();
    }
}
