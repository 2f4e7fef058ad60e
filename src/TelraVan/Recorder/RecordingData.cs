/*
 * Pairs a recorded payload of any type with the system type it came from and a paused flag.
 */
using System;
using System.Xml.Serialization;
using WeltaRa.Data.Enums;

namespace TelraVan.Recorder
{
    public class RecordingData
    {
        public RecordingSystemType RecordingSystemType { get; set; }
        
        public object Data { get; set; }

        public Boolean IsPaused { get; set; }
    }
}
