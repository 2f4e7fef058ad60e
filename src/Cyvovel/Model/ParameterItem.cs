/*
 * An ID and value pair of strings, written as a parameterItem element with paramId and paramValue
 * children. Both fields start null and are stored exactly as assigned, with no checks on format,
 * emptiness or duplicate IDs; a null field is left out of the XML.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Cyvovel.Model
{
    [Serializable, GeneratedCode("System.Xml", "2.0.50727.5476"), DebuggerStepThrough, DesignerCategory("code"), XmlType(TypeName = "parameterItem"), XmlRoot(Namespace = "", IsNullable = false, ElementName = "parameterItem")]
    public class ParameterItem
    {
        // The parameters ID
        private string paramId;

        // The desired parameter value
        private string paramValue;

        // The parameter ID
        [XmlElement(ElementName = "paramId", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParamId
        {
            get
            {
                return paramId;
            }
            set
            {
                this.paramId = value;
            }
        }

        // The parameter value
        [XmlElement(ElementName = "paramValue", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ParamValue
        {
            get
            {
                return paramValue;
            }
            set
            {
                this.paramValue = value;
            }
        }
    }
}
