/*
 * One key press captured as an action, holding the key code as a string and a flag for special
 * keys, and written as keyPressedAction with keyCode and specialKey children. TypeTextAction keeps
 * a list of these in its Keys property.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "keyPressedAction"), XmlRoot(Namespace = "", IsNullable = false, ElementName = "keyPressedAction")]
    public class KeyPressedAction : AbstractAction
    {
        private string keyCodeField;
        /// <summary>
        /// Backing field for SpecialKey; false until set.
        /// </summary>
        private bool specialKey;

        [XmlElement(ElementName = "keyCode", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string KeyCode
        {
            get
            {
                return this.keyCodeField;
            }
            set
            {
                this.keyCodeField = value;
            }
        }

        [XmlElement(ElementName = "specialKey", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool SpecialKey
        {
            get
            {
                return this.specialKey;
            }
            set
            {
                this.specialKey = value;
            }
        }
    }
}
