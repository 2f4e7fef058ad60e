/*
 * Top-level container for a recording: a list of per-application recordings, written as
 * recordingSession with one applicationsRecordings element per entry and no wrapper. The
 * constructor starts the list empty, so new sessions can add recordings directly.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "recordingSession"), XmlRoot(ElementName = "recordingSession", Namespace = "", IsNullable = false)]
    public class RecordingSession
    {
        private List<ApplicationRecording> applicationsRecordingsField;

        public RecordingSession()
        {
            ApplicationsRecordings = new List<ApplicationRecording>();
        }

        [XmlElement("applicationsRecordings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<ApplicationRecording> ApplicationsRecordings
        {
            get
            {
                return this.applicationsRecordingsField;
            }
            // Assigning null drops the list, and serializing then writes no applicationsRecordings
            // elements.
            set
            {
                this.applicationsRecordingsField = value;
            }
        }
    }
}
