/*
 * Collects the outcome of running one test step. It holds display text, error flags, filled and
 * unfilled inputs, expected outputs grouped as passed, failed or errored, the actual and activity
 * messages, a message validation status and a warning history. IsPassed and HasErrors derive
 * verdicts from these. clearText and clearExpectedRunResult reset separate subsets, so the
 * validation outcome can be reset without losing the recorded inputs or screen. MessageResult is
 * the message value type, compared by text, type and correlations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.Utils;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    public class StepRunnerResult
    {
        private string displayText;
        public string DisplayText {
            get { return displayText; }
            set { displayText = value; }
        }

        private bool isError = false;
        public bool IsError {
            get { return isError; }
            set { isError = value; }
        }

        /// <summary>
        /// Separate from isError; neither IsPassed nor HasErrors reads it.
        /// </summary>
        private bool isOperationWasFailed = false;
        public bool IsOperationWasFailed {
            get { return isOperationWasFailed; }
            set { isOperationWasFailed = value; }
        }

        /// <summary>
        /// Maps each filled input component to a string; the setter replaces the whole dictionary.
        /// </summary>
        private Dictionary<TestComponent, string> filledInputs = new Dictionary<TestComponent, string>();
        public Dictionary<TestComponent, string> FilledInputs {
            get { return filledInputs; }
            set { filledInputs = value; }
        }

        /// <summary>
        /// Not reset by clearExpectedRunResult, unlike the output collections.
        /// </summary>
        private Dictionary<TestComponent, FieldFillStatus> unfilledInputs = new Dictionary<TestComponent, FieldFillStatus>();
        public Dictionary<TestComponent, FieldFillStatus> UnfilledInputs {
            get { return unfilledInputs; }
            set { unfilledInputs = value; }
        }

        private List<TestComponent> passedOutputs = new List<TestComponent>();
        public List<TestComponent> ExpectedPassedOutputs {
            get { return passedOutputs; }
            set { passedOutputs = value; }
        }

        private Dictionary<TestComponent, string> failedOutputs = new Dictionary<TestComponent, string>();
        public Dictionary<TestComponent, string> ExpectedFailedOutputs {
            get { return failedOutputs; }
            set { failedOutputs = value; }
        }

        private List<TestComponent> errorOutputs = new List<TestComponent>();
        public List<TestComponent> ExpectedErrorOutputs {
            get { return errorOutputs; }
            set { errorOutputs = value; }
        }

        /// <summary>
        /// Exposed as WarningMessagesHistory.
        /// </summary>
        private List<MessageResult> unexpectedMsgsHistory = new List<MessageResult>();

        private TestStepScreenData actualScreen = new TestStepScreenData();    
        public TestStepScreenData ActualScreen {
            get { return actualScreen; }
            set { actualScreen = value; }
        }

        /// <summary>
        /// True only when IsError is false, no outputs failed or errored, and the message status is
        /// MATCH or EMPTY. Because msgStatus starts as NONE, a new result does not pass until a
        /// status is assigned, even with empty output collections.
        /// </summary>
        public bool IsPassed {
            get { return !IsError && ExpectedFailedOutputs.Count == 0 && ExpectedErrorOutputs.Count == 0
                && (msgStatus == MessageValidationStatus.MATCH
                    || msgStatus == MessageValidationStatus.EMPTY); }
        }

        /// <summary>
        /// Looks only at failed and errored outputs. A result with IsError set and empty output
        /// collections reports no errors here, yet IsPassed is still false.
        /// </summary>
        public bool HasErrors {
            get { return ExpectedFailedOutputs.Any() || ExpectedErrorOutputs.Any(); }
        }

        /// <summary>
        /// NONE is the starting value and the value clearExpectedRunResult restores, and IsPassed
        /// treats it as not passed.
        /// </summary>
        private MessageValidationStatus msgStatus = MessageValidationStatus.NONE;
        public MessageValidationStatus MessageStatus {
            get { return msgStatus; }
            set { msgStatus = value; }
        }

        private MessageResult actualMsg;
        public MessageResult ActualMessage {
            get { return actualMsg; }
            set { actualMsg = value; }
        }

        private MessageResult activityMessage;
        public MessageResult ActivityMessage
        {
            get { return activityMessage; }
            set { activityMessage = value; }
        }

        public List<MessageResult> WarningMessagesHistory {
            get { return unexpectedMsgsHistory; }
            set { unexpectedMsgsHistory = value; }
        }

        /// <summary>
        /// Only set and read from outside; nothing in this class uses it.
        /// </summary>
        public string pervStepPropogatedMessage { get; set; }

        /// <summary>
        /// Resets only the display text and error flag; output collections and message status stay
        /// as they are.
        /// </summary>
        public void clearText()
        {
            isError = false;
            displayText = "";
        }

        /// <summary>
        /// Swaps in new collections instead of clearing the old ones, so references taken earlier
        /// from ExpectedPassedOutputs and the other getters keep their old contents. Filled and
        /// unfilled inputs, the activity message, warnings, the screen, isError and the display
        /// text are left untouched.
        /// </summary>
        public void clearExpectedRunResult() {
            msgStatus = MessageValidationStatus.NONE;
            actualMsg = null;
            passedOutputs = new List<TestComponent>();
            failedOutputs = new Dictionary<TestComponent, string>();
            errorOutputs = new List<TestComponent>();
        }
    }

    public class MessageResult
    {

        public MessageResult() {
        }

        public MessageResult(string msgText, MessageType type, string msgGroupId, string msgNum) {
            this.msgText = msgText;
            this.type = type;
            this.TechNumber = msgNum;
            this.MessageGroupId = msgGroupId;
        }

        public string TechNumber { get; set; }
        public string MessageGroupId { get; set; }

        private string msgText;
        public string Text {
            get { return msgText; }
            set { msgText = value; }
        }

        private MessageType type;
        public MessageType Type {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Has only a getter, so callers fill or change the dictionary in place.
        /// </summary>
        private Dictionary<string, string> corrleationsDic = new Dictionary<string, string>();
        public Dictionary<string, string> Correlations {
            get { return corrleationsDic; }
        }

        /// <summary>
        /// Requires the exact type MessageResult, so a subclass instance never equals one, and
        /// TechNumber and MessageGroupId are not compared. Correlations match when the counts are
        /// equal and no pair of this one is missing from the other. For example, {a:1,b:2} against
        /// {a:1,b:3} has equal counts, but Except leaves (b,2), so the result is false.
        /// </summary>
        public override bool Equals(Object obj) {

            if (this == obj) {
                return true;
            }
            if (obj == null || obj.GetType() != typeof(MessageResult)) {
                return false;
            }
            MessageResult param = (MessageResult)obj;

            if(String.Equals(msgText, param.msgText)
                    && type.Equals(param.type)
                    && corrleationsDic.Count == param.corrleationsDic.Count
                    && !corrleationsDic.Except(param.corrleationsDic).Any()){
                return true;
            }

            return false;
        }
    }
}
