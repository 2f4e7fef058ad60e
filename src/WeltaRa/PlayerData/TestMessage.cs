using System.Collections.Generic;
using WeltaRa.Data.Enums;

namespace WeltaRa.PlayerData
{
    /// <summary>
    /// The message a step expects in the status bar, with the parameters that carry correlated
    /// values.
    /// </summary>
    public class TestMessage
    {
        private List<TestMessageParam> correlationParams = new List<TestMessageParam>();

        public string Id { get; set; }

        public string Number { get; set; }

        public MessageType Type { get; set; }

        public string Text { get; set; }

        public List<TestMessageParam> CorrelationParams
        {
            get { return correlationParams; }
        }

        /// <summary>
        /// True when any of the message's parameters is correlated.
        /// </summary>
        public bool IsCorrelationMsg
        {
            get { return correlationParams.Count > 0; }
        }

        public bool containsCorrelationKey(string correlationKey)
        {
            return correlationParams.Exists(param => string.Equals(param.CorrelationKey, correlationKey));
        }
    }
}
