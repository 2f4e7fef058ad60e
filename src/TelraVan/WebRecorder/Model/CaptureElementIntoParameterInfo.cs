/*
 * Property bag with no logic: a parameter name and its visible form, the captured value and its
 * original value, a validation flag with operator and operand fields, and a recording date format;
 * SpyRawEvent and WebAction hold it.
 */
using TelraVan.Player.Commands;

namespace TelraVan.WebRecorder.Model
{

    public class CaptureElementIntoParameterInfo
    {
        public string ParameterName { get; set; }

        public string VisibleParameterName { get; set; }
        public string CapturedValue { get; set; }
        public string OrigCapturedValue { get; set; }
        public bool IsValidation { get; set; }

        public string DisplayText { get; set; }
        public string ParameterType { get; set; }
        public string ValidationOperator { get; set; }
        public string Operand { get; set; }
        public string OperandForBetween { get; set; }
        public string OperandForDate { get; set; }
        public string RecordingDateFormat { get; set; }
    }

}
