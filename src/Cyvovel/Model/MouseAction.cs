using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable]
    [XmlInclude(typeof(DragAndDropAction))]
    [GeneratedCode("System.Xml", "2.0.50727.5476")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(TypeName = "mouseAction")]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "mouseAction")]
    public class MouseAction : AbstractAction
    {
        private MouseActionTypeEnum mouseActionTypeField;

        [XmlElement(ElementName = "mouseActionType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MouseActionTypeEnum MouseActionType
        {
            get { return this.mouseActionTypeField; }
            set { this.mouseActionTypeField = value; }
        }
    }
}
