/*
 * Holds a URI list together with a recording status value.
 */
using System.Collections.Generic;
using WeltaRa.Data.Enums;

namespace TelraVan.WebRecorder
{
    public class WebRecorderBlackWhiteState
    {
        public List<System.Uri> UrlList { get; set; }
        public WebDocumenterStatus RecordStatus { get; set; }
    }
}
