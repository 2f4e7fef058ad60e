/*
 * Base type for every recorded user action, carrying the timestamp, order index, screen location
 * and window title that all subclasses share. The XmlInclude attributes register the five action
 * subclasses, so XmlSerializer can read and write a list typed as AbstractAction and tag each
 * element with its concrete type.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [XmlInclude(typeof(MouseAction))]
    [XmlInclude(typeof(DragAndDropAction))]
    [XmlInclude(typeof(ChainedActions))]
    [XmlInclude(typeof(KeyPressedAction))]
    [XmlInclude(typeof(TypeTextAction))]
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "abstractAction"), XmlRoot(Namespace = "", IsNullable = true, ElementName = "abstractAction")]
    public abstract class AbstractAction
    {
        [XmlElement(ElementName = "timestamp", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DateTime Timestamp { get; set; }

        [XmlElement(ElementName = "actionIndex", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int ActionIndex { get; set; }

        /// <summary>
        /// A null location is left out of the XML, since this element is not marked nullable.
        /// </summary>
        [XmlElement(ElementName = "location", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ActionLocation Location { get; set; }

        [XmlElement(ElementName = "windowTitle", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WindowTitle { get; set; }
    }
}
