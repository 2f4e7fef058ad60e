/*
 * Pairs a value to find with the value that replaces it.
 */
namespace TelraVan.WebRecorder.Context
{
    public class FinalValueReplaceManipulation
    {
        public string ValueToReplace { get; set; }
        public string ValueToReplaceWith { get; set; }
    }


}
