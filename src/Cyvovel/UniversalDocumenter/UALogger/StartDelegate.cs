/*
 * Void callback signature that receives recorder settings.
 */
namespace Cyvovel.UniversalDocumenter.UALogger{
    public delegate void StartDelegate(UniversalRecorderSettings settings);
}
