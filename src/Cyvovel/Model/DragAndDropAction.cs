/*
 * A drag-and-drop gesture, modelled as a MouseAction that also holds one MouseAction for the drag
 * and one for the drop. Both sub-actions start null and are written as dragAction and dropAction
 * elements; because MouseAction registers DragAndDropAction through XmlInclude, either one may
 * itself hold a DragAndDropAction.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "dragAndDropAction"), XmlRoot(Namespace = "", IsNullable = false, ElementName = "dragAndDropAction")]
    public class DragAndDropAction : MouseAction
    {
        private MouseAction dragActionField;
        private MouseAction dropActionField;

        [XmlElement("dragAction", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MouseAction DragAction
        {
            get
            {
                return this.dragActionField;
            }
            set
            {
                this.dragActionField = value;
            }
        }

        [XmlElement("dropAction", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MouseAction DropAction
        {
            get
            {
                return this.dropActionField;
            }
            set
            {
                this.dropActionField = value;
            }
        }
    }
}
