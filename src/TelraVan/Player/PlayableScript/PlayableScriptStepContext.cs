namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    ///     This class should contains all the context relevant all over the steps (i.e. SAP system name, language, etc).
    ///     Property should be serializable (i.e. data object, list, int, string).
    /// </summary>
    [System.Serializable]
    public class PlayableScriptStepContext
    {

    }
}
