/*
 * Contract for setting a form's text, optionally with progress shown.
 */
namespace TelraVan
{
    public interface ISynchronizerFormTextSetterWrapper
    {
        void SetText(string text, bool showProgress);
    }
}
