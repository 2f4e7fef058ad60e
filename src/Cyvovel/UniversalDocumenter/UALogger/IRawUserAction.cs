/*
 * Contract exposing two settable strings, one for the raw before image and one for the raw after
 * image.
 */
namespace Cyvovel.UniversalDocumenter.UALogger{
    public interface IRawUserAction {
        string ImageBeforeRaw { get; set; }
        string ImageAfterRaw { get; set; }
    }
}
