using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Player.Record.Manual
{
    [GeneratedCodeAttribute("xsd", "2.0.50727.1432")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName = "manualStepData")]
    [XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "manualStepData")]
    public class ManualStepData : AbstractManualAction
    {
        private string activityField;

        private string expectedField;

        private string screenshotNameField;

        private string appNameField;

        private string txnDescriptionField;
        public ManualStepData()
        {
        }
        public ManualStepData(string activity, string expected, string screenshotName, string appName, string txnDescription, long timestamp, string debugTimestamp ) : base(timestamp, debugTimestamp)
        {

            this.activity = activity;
            this.expected = expected;
            this.screenshotName = screenshotName;
            this.appName = appName;
            this.txnDescription = txnDescription;
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string activity
        {
            get
            {
                return this.activityField;
            }
            set
            {
                this.activityField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string expected
        {
            get
            {
                return this.expectedField;
            }
            set
            {
                this.expectedField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string screenshotName
        {
            get
            {
                return this.screenshotNameField;
            }
            set
            {
                this.screenshotNameField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string appName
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

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string txnDescription
        {
            get
            {
                return this.txnDescriptionField;
            }
            set
            {
                this.txnDescriptionField = value;
            }
        }
    }
}
