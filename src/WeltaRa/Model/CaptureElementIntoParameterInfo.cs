using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WeltaRa.Model
{
    [GeneratedCode("System.Xml", "2.0.50727.5476")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot(Namespace="", IsNullable=false, ElementName="captureElementIntoParameterInfo")]
    [XmlType(TypeName="captureElementIntoParameterInfo")]
    public class CaptureElementIntoParameterInfo
    {
        #region properties:
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="parameterName")]
        public string ParameterName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="visibleParameterName")]
        public string VisibleParameterName { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="capturedValue")]
        public string CapturedValue { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="origCapturedValue")]
        public string OrigCapturedValue { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="isValidation")]
        public bool IsValidation { get; set; }
	
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="displayText")]
        public string DisplayText { get; set; }
	
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="parameterType")]
        public string ParameterType { get; set; }

        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="validationOperator")]
        public string ValidationOperator { get; set; }
	
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="operand")]
        public string Operand { get; set; }
        
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="operandForBetween")]
        public string OperandForBetween { get; set; }
	
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="operandForDate")]
        public string OperandForDate { get; set; }
	
        [XmlElement(Form=XmlSchemaForm.Unqualified, ElementName="recordingDateFormat")]
        public string RecordingDateFormat { get; set; }
        #endregion

    }
}
