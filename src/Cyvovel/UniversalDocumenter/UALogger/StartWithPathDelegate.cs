/*
 * Void callback signature that receives recorder settings plus folder paths for images, XML output
 * and working files.
 */
namespace Cyvovel.UniversalDocumenter.UALogger{
    public delegate void StartWithPathDelegate(UniversalRecorderSettings settings, string imagesFolder, string outputXMLFolder, string workingFolder);
}
