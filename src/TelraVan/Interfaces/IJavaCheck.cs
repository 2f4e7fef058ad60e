/*
 * Declares a class with no members, despite its interface-style name.
 */
namespace TelraVan.Interfaces
{
    public class IJavaCheck
    {
    }
}
