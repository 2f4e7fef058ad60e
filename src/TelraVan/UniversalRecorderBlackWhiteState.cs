/*
 * Pairs a list of URLs with a universal recorder status; the list starts null until a caller
 * assigns it.
 */
using WeltaRa.Data.Enums;
using System.Collections.Generic;

namespace TelraVan
{
    public class UniversalRecorderBlackWhiteState
    {
        public List<System.Uri> UrlList { get; set; }
        public UniversalRecorderStatus RecordStatus { get; set; }
    }
}
