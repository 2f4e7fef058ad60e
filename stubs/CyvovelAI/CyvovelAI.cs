// Stand-in for the CyvovelAI library (CyvovelAI.Interfaces), which is not in the repo:
// the AI access level that the user data carries and the service that holds it.
namespace CyvovelAI.Interfaces
{
    /// <summary>
    /// AI access level of the user; Disabled is the default.
    /// </summary>
    public enum AiAccessLevel
    {
        Disabled
    }

    /// <summary>
    /// Holds the AI access level set for the current user.
    /// </summary>
    public interface IUserAiAccessLevel
    {
        void SetAccessLevel(AiAccessLevel accessLevel);
    }
}
