/*
 * Links a TestMessage to a correlation: the index of the correlated parameter, a correlation key,
 * a field description, the original value and whether the value came from an output. Every member
 * is a plain get and set pair over a private field, so numbers default to 0, strings to null and
 * the flag to false.
 */
namespace WeltaRa.PlayerData
{
    public class TestMessageParam 
    {

        private TestMessage msg;
        public TestMessage Message {
            get { return msg; }
            set { msg = value; }
        }

        /// <summary>
        /// Exposed as CorrelatedParam; it is 0 until set, which cannot be told apart from an
        /// explicit 0.
        /// </summary>
        private int correlatedParamIndex;
        public int CorrelatedParam {
            get { return correlatedParamIndex; }
            set { correlatedParamIndex = value; }
        }

        private string correlationKey;
        public string CorrelationKey {
            get { return correlationKey; }
            set { correlationKey = value; }
        }

        private string correlationFieldDesc;
        public string CorrelationFieldDesc {
            get { return correlationFieldDesc; }
            set { correlationFieldDesc = value; }
        }

        private string correlationOriginalValue;
        public string CorrelationOriginalValue {
            get { return correlationOriginalValue; }
            set { correlationOriginalValue = value; }
        }


        private bool isCorrelationFromOutput;
        public bool IsCorrelationFromOutput {
            get { return isCorrelationFromOutput; }
            set { isCorrelationFromOutput = value; }
        }

    }
}
