/*
 * Groups the steps recorded against one application with its name, description and a locale date
 * format string, and is the element type of RecordingSession's list. The constructor creates an
 * empty step list, so callers can append steps at once without a null check.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "applicationRecording"), XmlRoot("applicationRecording", Namespace = "", IsNullable = false)]
    public class ApplicationRecording
    {
        private string appNameField;

        private string appDescriptionField;

        private List<Step> stepsField;

        public ApplicationRecording()
        {
            Steps = new List<Step>();
        }

        [XmlElement(ElementName = "appName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AppName
        {
            get
            {
                return this.appNameField;
            }
            set
            {
                this.appNameField = value;
            }
        }

        [XmlElement(ElementName = "appDescription", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AppDescription
        {
            get
            {
                return this.appDescriptionField;
            }
            set
            {
                this.appDescriptionField = value;
            }
        }

        /// <summary>
        /// XmlElement on a list writes each step as a repeated steps element directly under
        /// applicationRecording, with no wrapper element around them.
        /// </summary>
        [XmlElement("steps", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<Step> Steps
        {
            get
            {
                return this.stepsField;
            }
            // Assigning null replaces the list the constructor made, and Steps then stays null
            // until a new list is set.
            set
            {
                this.stepsField = value;
            }
        }

        /// <summary>
        /// Kept as a plain string; nothing in this class parses or checks it against the recorded
        /// timestamps.
        /// </summary>
        [XmlElement(ElementName = "localeDateFormat", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LocaleDateFormat { get; set; }
    }
}
