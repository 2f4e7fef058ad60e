/*
 * Marks where a transaction starts within a test through its starting step, with a description and
 * a continuation flag. Both clear methods walk the test's step list from the starting step's Index
 * to the end of the list. They therefore touch the starting step and every later step in the test.
 */
using System;
using WeltaRa.PlayerData;

namespace WeltaRa.PlayerData {
    public class TestTransaction {

        private string transaction;
        public string Transaction {
            get { return transaction; }
            set { transaction = value; }
        }

        private string transactionDesc;
        public string TransactionDescription {
            get { return transactionDesc; }
            set { transactionDesc = value; }
        }

        private TestStep startingStep;
        public TestStep StartingStep {
            get { return startingStep; }
            set { startingStep = value; }
        }

        private bool continuedTransaction;
        public bool ContinuedTransaction {
            get { return continuedTransaction; }
            set { continuedTransaction = value; }
        }

        /// <summary>
        /// Requires StartingStep to be set; with a null starting step, reading its Test throws
        /// NullReferenceException. Each step then clears its own playback data.
        /// </summary>
        public void clearPlaybackData() {
            Test test = startingStep.Test;
            for (int i = startingStep.Index; i < test.Steps.Count; i++) {
                test.Steps[i].clearPlaybackData();
            }
        }

        /// <summary>
        /// Resets only the auto-ignore statistics on each step: the auto-ignored flag, the
        /// ignored-field count and the wrong-correlation flag.
        /// </summary>
        public void clearAutoIgnoreData() {

            Test test = startingStep.Test;
            for (int i = startingStep.Index; i < test.Steps.Count; i++) {
                TestStep testStep = test.Steps[i];
                testStep.Stats.AutoIgnoredFields = false;
                testStep.Stats.NumOfIgnoredFields = 0;
                testStep.Stats.WrongCorrelationValueExist = false;
            }
        }
    }
}
