/*
 * Builds the summary line and the multi-section body text of a defect report from one failed test
 * step's run result. The constructor takes the step's run result, transaction and test from the
 * step. generateDefect then rebuilds two buffers: a one-line description (transaction, message
 * problem, failed-field count) and an activity text with Environment, Symptom, Steps to Reproduce,
 * Expected and Actual sections. It copies both into a new DefectData. Each generate method clears
 * its buffer first and logs any exception instead of throwing, so a failure leaves partial text
 * rather than aborting the defect.
 */
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeltaRa.Utils;
using TelraVan;
using TelraVan.Player;

namespace Cyvovel.Player.Defect
{
    public class DefectBuilderUtil
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Stored by the constructor, but the steps-to-reproduce check reads the launch mode from
        /// PlayerAppContext instead.
        /// </summary>
        private LaunchMode launchMode;
        private TestStep step;
        private TestTransaction txn;
        private Test test;
        private StepRunnerResult result;
        /// <summary>
        /// Activity (body) text, rebuilt by generateActivity.
        /// </summary>
        private StringBuilder sbText = new StringBuilder();
        /// <summary>
        /// One-line summary, rebuilt by generateDescription.
        /// </summary>
        private StringBuilder sbDesc = new StringBuilder();

        /// <summary>
        /// Returns an empty string until generateDefect (or generateActivity) has run.
        /// </summary>
        public string getDefectActivity()
        {
            return sbText.ToString();
        }

        public string getDefectDescription()
        {
            return sbDesc.ToString();
        }

        /// <summary>
        /// The run result, transaction and test are read from the step here, so later reassignment
        /// of those step properties is not seen by this builder.
        /// </summary>
        public DefectBuilderUtil(TestStep step, LaunchMode launchMode)
        {
            this.step = step;
            this.result = step.RunResult;
            this.txn = step.Transaction;
            this.test = step.Test;
            this.launchMode = launchMode;
        }

        /// <summary>
        /// Description is built before the activity text, and Transaction is left unset when the
        /// step has no transaction.
        /// </summary>
        public DefectData generateDefect()
        {
            generateDescription();
            generateActivity();
            DefectData defect = new DefectData();
            defect.Description = sbDesc.ToString();
            defect.Text = sbText.ToString();                      
            if (txn != null)
            {
                defect.Transaction = txn.Transaction;
            }
            return defect;
        }

        private void generateDescription()
        {
            try
            {
                // Clearing the buffer lets generateDefect be called again without the old text
                // being appended twice.
                sbDesc.Length = 0;
                if (step != null && test != null)
                                {
                                    appendDescription();
                                }
            }
            catch(Exception ex)
            {
                // The exception is swallowed, so the defect is still produced with whatever text
                // was appended before the failure.
                logger.ErrorException("error while generating defect desctription", ex);
            }
        }
        
        private void generateActivity()
        {
            try
            {
                sbText.Length = 0;
                if (step != null && test != null)
                {
                    // Section order here is the order the sections appear in the defect body.
                    appendEnv();                    
                    appendSymptom();
                    appendStepsToReproduce();
                    appendExpected();
                    appendActual();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while generating defect text", ex);
            }
        }

        private void appendEnv()
        {
            sbText.AppendLine("Environment:");
            sbText.AppendLine(test.Environment);
        }

        /// <summary>
        /// Example: transaction "ABC", an ERROR message "X" and two failed composite fields give
        /// "ABC - Error - X; Incorrect value for 2 fields". When there is no run result, nothing is
        /// written.
        /// </summary>
        private void appendDescription()
        {
            if (result != null)
            {
                if (txn != null && !string.IsNullOrEmpty(txn.Transaction))
                {
                    sbDesc.Append(txn.Transaction).Append(" - ");
                }

                // True here means no message part has been written yet.
                bool noMessagePartWritten = true;
                if (result.MessageStatus == MessageValidationStatus.MIS_MATCHED)
                {
                    sbDesc.Append("Incorrect message");
                    noMessagePartWritten = false;
                }
                else
                {
                    // Any message type other than ERROR is labelled "Warning" here. A null
                    // relevant message adds nothing and leaves the separator flag true.
                    MessageResult expectedMsg = GetRelevantMessage();
                    if (expectedMsg != null)
                    {
                        if (expectedMsg.Type == MessageType.ERROR)
                        {
                            sbDesc.Append("Error").Append(" - ").Append(expectedMsg.Text);
                        }
                        else
                        {
                            sbDesc.Append("Warning").Append(" - ").Append(expectedMsg.Text);
                        }
                        noMessagePartWritten = false;
                    }
                }

                // Counts composite fields, not raw components, so several failed components of one
                // composite count as one.
                int countFields = getCompositeFieldsCount(result.ExpectedFailedOutputs.Keys);
                if (countFields == 1)
                {
                    // "; " is written only when a message part precedes the field part.
                    if (!noMessagePartWritten)
                    {
                        sbDesc.Append("; ");
                    }
                    sbDesc.Append("Incorrect value for field ");
                    // Writes the label of the first failed TestComponent key and returns at once,
                    // skipping any further keys.
                    foreach (TestComponent field in result.ExpectedFailedOutputs.Keys)
                    {
                        sbDesc.Append(field.Label);
                        return;
                    }
                }
                else if (countFields > 1)
                {
                    if (!noMessagePartWritten)
                    {
                        sbDesc.Append("; ");
                    }
                    sbDesc.Append("Incorrect value for ").Append(countFields).Append(" fields");
                }
            }
        }

        /// <summary>
        /// Unlike the description, a non-ERROR message is labelled "Unexpected" here, and the group
        /// id and tech number are included.
        /// </summary>
        private void appendSymptom()
        {
            sbText.AppendLine();
            sbText.AppendLine("Symptom:");

            if (result != null)
            {
                if (result.MessageStatus == MessageValidationStatus.MIS_MATCHED)
                {
                    sbText.Append("Incorrect message").AppendLine();
                }
                else
                {
                    MessageResult relevantMessage = GetRelevantMessage();
                    if (relevantMessage != null)
                    {
                        // Example: group "G1", number 42, text "Bad" gives ": G1 42 - Bad", so the
                        // line reads "Error : G1 42 - Bad".
                        string msgSymptom = ": " + relevantMessage.MessageGroupId + " " + relevantMessage.TechNumber + " - " + relevantMessage.Text;
                        if (relevantMessage.Type == MessageType.ERROR)
                        {
                            sbText.Append("Error").Append(" ").Append(msgSymptom).AppendLine();
                        }
                        else
                        {
                            sbText.Append("Unexpected").Append(" ").Append(msgSymptom).AppendLine();
                        }
                    }
                }

                // One line per composite field, so several failed components of one composite
                // produce a single line.
                foreach (TestStepCompositeField field in DataUtils.getCompositeFields(result.ExpectedFailedOutputs.Keys))
                {
                    sbText.Append("Incorrect value for field ").Append(field.Label).AppendLine();
                }
            }
        }

        /// <summary>
        /// The heading is always written, but the reproduction line appears only when the app-wide
        /// launch mode is a SAP player mode.
        /// </summary>
        private void appendStepsToReproduce()
        {
            sbText.AppendLine();
            sbText.AppendLine("Steps to Reproduce:");

            if (WeltaRa.Data.Enums.LaunchModeHelper.IsSapPlayer(PlayerAppContext.GetInstance().LaunchMode))
            {
                sbText.Append("Run scenario \"").Append(test.Name).Append("\"");
                // Index is zero-based, so a step with Index 4 reads "steps 1 to 5".
                sbText.Append(" (ID ").Append(test.Id).Append(") steps 1 to ").Append(step.Index + 1).AppendLine();
            }
        }

        /// <summary>
        /// The heading is written only when at least one composite field failed. Each field's
        /// components are joined by " - " inside quotes, for example Date "01 - 02" from components
        /// with values 01 and 02.
        /// </summary>
        private void appendExpected()
        {
            if (result != null)
            {
                ICollection<TestStepCompositeField> expFields = DataUtils.getCompositeFields(result.ExpectedFailedOutputs.Keys);
                if (expFields.Count > 0)
                {
                    sbText.AppendLine();
                    sbText.AppendLine("Expected:");
                }
                foreach (TestStepCompositeField field in expFields)
                {
                    sbText.Append(field.Label).Append(" \"");
                    bool isFirst = true;
                    foreach (TestComponent cmp in field.Fields)
                    {
                        if (!isFirst)
                        {
                            sbText.Append(" - ");
                        }
                        sbText.Append(cmp.Value);
                        isFirst = false;
                    }
                    sbText.Append("\"");
                    sbText.AppendLine();
                }
            }
        }

        /// <summary>
        /// Same layout as Expected, but for each component the recorded actual value is used when
        /// that component failed.
        /// </summary>
        private void appendActual()
        {
            if (result != null)
            {
                ICollection<TestStepCompositeField> acFields = DataUtils.getCompositeFields(result.ExpectedFailedOutputs.Keys);
                if (acFields.Count > 0)
                {
                    sbText.AppendLine();
                    sbText.AppendLine("Actual:");
                }
                foreach (TestStepCompositeField field in acFields)
                {
                    sbText.Append(field.Label).Append(" \"");
                    bool isFirst = true;
                    foreach (TestComponent cmp in field.Fields)
                    {
                        if (!isFirst)
                        {
                            sbText.Append(" - ");
                        }
                        string cmpValue = null;
                        // Components of the composite that did not fail fall back to their Value.
                        // Example: components 01 and 02 where only the second failed with actual
                        // 03 give Date "01 - 03".
                        if (result.ExpectedFailedOutputs.ContainsKey(cmp))
                        {
                            cmpValue = result.ExpectedFailedOutputs[cmp];
                        }
                        else
                        {
                            cmpValue = cmp.Value;
                        }
                        sbText.Append(cmpValue);
                        isFirst = false;
                    }
                    sbText.Append("\"");
                    sbText.AppendLine();
                }
            }
        }

        /// <summary>
        /// Grouping of components into composites is done by DataUtils.getCompositeFields; this
        /// returns only the size of its result.
        /// </summary>
        private int getCompositeFieldsCount(ICollection<TestComponent> fields)
        {
            return DataUtils.getCompositeFields(fields).Count;
        }

        /// <summary>
        /// Uses the activity message unless the status is UNEXPECTED, in which case the actual
        /// message is used instead. Either may be null, and callers then write no message part.
        /// </summary>
        private MessageResult GetRelevantMessage()
        {
            MessageResult result = this.result.ActivityMessage;

            if (this.result.MessageStatus == MessageValidationStatus.UNEXPECTED)
            {
                result = this.result.ActualMessage;
            }

            return result;
        }
    }
}
