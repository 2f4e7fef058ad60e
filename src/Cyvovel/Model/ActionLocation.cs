/*
 * Plain X/Y pair used for action, start and end positions, written as an actionLocation element
 * with unqualified x and y children; being a class, it can be null, and a null location is omitted
 * where it appears.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "actionLocation"), XmlRoot(Namespace = "", IsNullable = true, ElementName = "actionLocation")]
    public class ActionLocation
    {
        [XmlElement(ElementName = "x", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int X { get; set; }

        [XmlElement(ElementName = "y", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int Y { get; set; }
    }
}
