/*
 * Turns a list of requested recording system types into RecordingData entries for the player, one
 * per SAP or WEB_RECORDER item, in input order. Each entry gets its own WebRecorderBlackWhiteState
 * starting at OFFLINE; other types are skipped, duplicates produce repeated entries, and an empty
 * list yields an empty result.
 */
using System.Collections.Generic;
using WeltaRa.Data.Enums;
using TelraVan.Recorder;
using TelraVan.WebRecorder;

namespace Cyvovel.Player.Record
{
    public class RecordingDataBuilder
    {
        public List<RecordingData> BuildPlayerRecordingData(List<RecordingSystemType> recordingTypes)
        {
            var recordingDataList = new List<RecordingData>();
            foreach (var type in recordingTypes)
            {
                // Created inside the loop so no two entries share a state object; for [SAP,
                // WEB_RECORDER] the result holds two entries, each with a separate OFFLINE state.
                var webRecorderBlackWhiteState = new WebRecorderBlackWhiteState
                {
                    RecordStatus = WebDocumenterStatus.OFFLINE
                };
                if (type == RecordingSystemType.SAP)
                {
                    AddSapRecordingType(recordingDataList, webRecorderBlackWhiteState);
                }
                else if (type == RecordingSystemType.WEB_RECORDER)
                {
                    AddWebRecordingType(recordingDataList, webRecorderBlackWhiteState);
                }
            }
            return recordingDataList;
        }

        private void AddWebRecordingType(ICollection<RecordingData> recordingTypes,
            WebRecorderBlackWhiteState webRecorderBlackWhiteState)
        {
            recordingTypes.Add(new RecordingData
            {
                RecordingSystemType = RecordingSystemType.WEB_RECORDER,
                IsPaused = false,
                Data = webRecorderBlackWhiteState
            });
        }

        /// <summary>
        /// Only the web entry sets IsPaused explicitly; the SAP entry leaves it at its default
        /// value.
        /// </summary>
        private void AddSapRecordingType(ICollection<RecordingData> recordingTypes,
            WebRecorderBlackWhiteState webRecorderBlackWhiteState)
        {
            recordingTypes.Add(new RecordingData
            {
                RecordingSystemType = RecordingSystemType.SAP,
                Data = webRecorderBlackWhiteState
            });
        }
    }
}
