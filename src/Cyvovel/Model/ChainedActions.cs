/*
 * An action made of a sequence of other actions; being an AbstractAction itself, a chain can
 * contain further chains. Actions has no default list and stays null until assigned, and its items
 * are written as repeated actions elements whose concrete types come from AbstractAction's
 * XmlInclude list.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "chainedActions"), XmlRoot(Namespace = "", IsNullable = false, ElementName = "chainedActions")]
    public class ChainedActions : AbstractAction
    {
        private List<AbstractAction> actionsField;

        [XmlElement("actions", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<AbstractAction> Actions
        {
            get
            {
                return this.actionsField;
            }
            set
            {
                this.actionsField = value;
            }
        }
    }
}
