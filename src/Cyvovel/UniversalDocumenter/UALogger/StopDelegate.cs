/*
 * Void callback signature with no parameters.
 */
namespace Cyvovel.UniversalDocumenter.UALogger{
    public delegate void StopDelegate();
}
