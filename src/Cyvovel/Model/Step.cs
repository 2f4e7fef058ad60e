/*
 * One recorded step: its index, the image names captured for it, why it started, and the actions
 * performed in it, plus flags and data for dummy steps and rows of a table. The constructor
 * creates an empty Actions list. Unlike the other list-bearing classes, Actions uses XmlArray, so
 * all its actions sit inside a single actions wrapper element.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "step"), XmlRoot(Namespace = "", IsNullable = false, ElementName = "step")]
    public class Step
    {
        // Contructor with creation for the Actions list
        public Step()
        {
            Actions = new List<AbstractAction>();
        }

        [XmlElement(ElementName = "stepIndex", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int StepIndex { get; set; }

        [XmlElement(ElementName = "activityImageName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ActivityImageName { get; set; }

        [XmlElement(ElementName = "expectedImageName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpectedImageName { get; set; }

        [XmlElement(ElementName = "activityBaseImageName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ActivityBaseImageName { get; set; }

        [XmlElement(ElementName = "expectedBaseImageName", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpectedBaseImageName { get; set; }

        /// <summary>
        /// Written as the enum member name, so renaming a member changes the XML it produces and
        /// reads.
        /// </summary>
        [XmlElement(ElementName = "startStepReason", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StartStepReasonEnum StartStepReason { get; set; }

        /// <summary>
        /// Each item is also named actions, giving nested actions/actions elements; the concrete
        /// subtype of each item is resolved through AbstractAction's XmlInclude list.
        /// </summary>
        [XmlArray(ElementName = "actions", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("actions", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<AbstractAction> Actions { get; set; }

        /// <summary>
        /// Stored under the element name dummy, which differs from the property name.
        /// </summary>
        [XmlElement("dummy", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsDummy { get; set; }

        [XmlElement("browser", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Browser { get; set; }

        /// <summary>
        /// The table fields below are independent values; nothing here checks that they agree with
        /// IsStepInTable.
        /// </summary>
        [XmlElement(ElementName = "stepInTable", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsStepInTable { get; set; }

        [XmlElement(ElementName = "tableEvidence", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TableEvidence { get; set; }

        [XmlElement(ElementName = "tableId", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TableId { get; set; }

        // The row number of the Table Step
        [XmlElement(ElementName = "tableCurrentRowNum", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int TableCurrentRowNum { get; set; }
    }
}
