/*
 * Reads the client's current screen and status-bar message through the connector service and turns
 * them into step results. Validation, list-processing fill and error handling all write into one
 * shared stepResult field, which must already hold a result before updateActualScreen,
 * validateMsg, fillData, handleRunException or setDefaultResultText run, because none of them
 * checks it for null. SapEventStartTime is shared with SapListener: the listener stamps it when a
 * server request starts and adds the elapsed time to the current step's SapDuration when the
 * request ends. updateCyvovelDuration then subtracts that server time from the step's own elapsed
 * time. Message-screen checks and grid-row helpers read expected data from the TestStep and
 * compare it with what the connector reports.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Data.Enums;
using WeltaRa.Interfaces;
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using Cyvovel.Player.Gui;
using NLog;
using TelraVan.Interfaces;
using TelraVan.Player.PlayableScript;
using Cyvovel.Player.SapGui;

namespace Cyvovel.Player.SapGui {
	/// <summary>
	/// Holds per-step state (stepResult) that the validation and error helpers write into.
	/// </summary>
	public class SapStepRunner {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly ISapGuiComConnectorService sapConnectorService;
		private ICyvovelExpressionsResolver _expressionsResolver;
        
        private bool isDuringActivateSap;
        /// <summary>
        /// Starts true and changes only through the ShouldActivateSap setter.
        /// </summary>
        private bool shouldActivateSap = true;
        /// <summary>
        /// The result for the step in progress. The helpers below write message status, the actual
        /// message, filled inputs and error text into it.
        /// </summary>
        private StepRunnerResult stepResult;
        private readonly SapGuiPlayerManager sapGuiPlayerManager;
        public DateTime SapEventStartTime { get; set; }

        public bool ShouldActivateSap {
            get {
                return shouldActivateSap;
            }

            set {
                shouldActivateSap = value;
            }
        }

        public bool IsDuringActivaingSap {
            get {
                return isDuringActivateSap;
            }
        }

        public SapStepRunner(ISapGuiComConnectorService sapConnectorService, ICyvovelExpressionsResolver expressionsResolver, SapGuiPlayerManager sapGuiPlayerManager) {
            this.sapConnectorService = sapConnectorService;
            // MinValue means no server request is being timed; see SapListener.updateSapDuration.
            this.SapEventStartTime = DateTime.MinValue;
            logger.Info("try to connect to sap-scripting engine");
	        this._expressionsResolver = expressionsResolver;
            this.sapGuiPlayerManager = sapGuiPlayerManager;
	    }


        /// <summary>
        /// Step time minus any server time added during the step. Example: 900 ms elapsed,
        /// SapDuration rose from 100 to 400, so 600 is added.
        /// </summary>
        private void updateCyvovelDuration(TestStep step, DateTime fillStepStartTime, long sapTimeDurationStart) {
            DateTime sapTimeDurationEnd = PlayerNavigator.GetInstance().GetCurrentTime();
            long difference = PlayerNavigator.GetInstance().GetDifference(fillStepStartTime, sapTimeDurationEnd);
            // sapTimeDurationStart is the step's SapDuration captured before the fill began. Any
            // growth since then is server time added by the listener, so it is taken out of the
            // elapsed time.
            long sapTimeDurationChangeAmount = step.Stats.SapDuration;
            // If SapDuration did not grow, the whole elapsed time counts as the step's own
            // duration.
            if (sapTimeDurationChangeAmount > sapTimeDurationStart){
                difference -= (sapTimeDurationChangeAmount - sapTimeDurationStart);
            }
            step.Stats.CyvovelDuration += difference;
        }
        public void updateActualScreen(TestStep step) {
            try {   
                // Each of the three reads can throw. If a later read fails, the fields already set
                // stay updated.
                step.RunResult.ActualScreen.ProgramName = sapConnectorService.GetProgramName();
                step.RunResult.ActualScreen.ScreenNumber = sapConnectorService.GetScreenNumber();
                step.RunResult.ActualScreen.Transaction = sapConnectorService.GetTransaction();
            }
            catch (Exception e) {
                // Failures are written into stepResult instead of being thrown.
                handleRunException(e);
            }
        }

        public void confirmMessage() {
		}

		/// <summary>
		/// A message screen is program SAPMSDYP screen 10, compared case-insensitively, from the
		/// activity or the expected screen data.
		/// </summary>
		public bool isMessageScreen(TestStep step, bool isInActivity) {
			bool isMessageScreen = false;
			
			try {
				TestStepScreenData screenData = isInActivity ? step.ActivityScreen : step.ExpectedScreen;
				// screenData is null when the chosen activity or expected screen is absent, and
				// then the result stays false.
				if (screenData != null && string.Equals("SAPMSDYP", screenData.ProgramName,
						StringComparison.CurrentCultureIgnoreCase) && SapConsts.MESSAGE_SCREEN_NUMBER == screenData.ScreenNumber) {
					isMessageScreen = true;
				}
			}
			catch (Exception e) {
				// Any exception is logged and the step is reported as not being a message screen.
				logger.ErrorException("error while checking if step is a message screen", e);
			}			
			
			return isMessageScreen;
		}

		/// <summary>
		/// Returns the value of the first output named MESSTXT1, ignoring case. Returns null when
		/// the step has no such output.
		/// </summary>
		private string getMessageScreenText(TestStep step) {
			string messageScreenText = null;
			foreach (TestStepField messageScreenOutput in step.Outputs) {
				if (string.Equals("MESSTXT1", messageScreenOutput.Name, StringComparison.CurrentCultureIgnoreCase)) {
					messageScreenText = messageScreenOutput.Value;
					break;
				}
			}

			return messageScreenText;
		}

		private MessageType getMessageScreenType(TestStep step) {
            return MessageType.INFO;
		}
		
		public bool isUnsyncMessageScreen(TestStep step, bool isInActivity){
			bool isUnsyncMessageScreen = false;
            try{
                // Unsynchronised means the step expects a message screen but the client shows no
                // message window.
                isUnsyncMessageScreen = isMessageScreen(step, isInActivity) && (!sapConnectorService.IsSapMessageWindowDisplayed());
			}
			catch (Exception e) {
				// Connector errors are logged and give false, so the screen is treated as
				// synchronised.
				logger.ErrorException("error while checking if isUnsyncMessageScreen", e);
			}
			return isUnsyncMessageScreen;
		}

		/// <summary>
		/// Connector failures are logged and treated as not being in a modal window.
		/// </summary>
		private bool isInModalWindow() {
			bool isInModalWindow = false;
			try {
				isInModalWindow = sapConnectorService.IsInModalWindow();
			} catch (Exception e) {
				logger.ErrorException("error while checking if in modal window", e);
			}
			return isInModalWindow;
		}

        private void validateSAPSession(){
			// Throws the player exception type so that handleRunException shows this message
			// instead of "Technical Error".
			if (!sapConnectorService.HasSession()){
				throw new SapInstructionPlayerException("No attached SAP session was found");
			}
		}

        private void validateMsg(MessageType msgType, String msgId, String msgNumber, String msgText){
			logger.Debug("validating msg: expected type=" + msgType + ", id=" + msgId + ", number=" + msgNumber + ", text=" + msgText);            
			// Every recorded value is trimmed before comparison, so padding from the status bar
			// does not cause a mismatch.
			MessageType recordedMsgType = DataUtils.getMessageType(sapConnectorService.GetMessageType().Trim());
			String recordedMsgId = sapConnectorService.GetMessageId().Trim();
			String recordedMsgNumber = sapConnectorService.GetMessageNumber().Trim();
			String recordedMsgText = sapConnectorService.GetMessageText().Trim();
            logger.Debug("validating msg: actual   type=" + recordedMsgType + ", id=" + recordedMsgId + ", number=" + recordedMsgNumber + ", text=" + recordedMsgText);

		    // Passes if type, id and number all match, or if the expected text ends with the
		    // actual status-bar text; empty texts never match by text.
		    var msgEquals = ( (msgType == recordedMsgType) && String.Equals(msgId, recordedMsgId) && String.Equals(msgNumber, recordedMsgNumber) );
			
			// Example: expected "Order 4711 saved" with actual "saved" matches, ignoring case.
			// Expected "saved" with actual "Order saved" does not match.
			bool isSapMsgEndsWithCyvovelMsg = (!String.IsNullOrEmpty(msgText) && !String.IsNullOrEmpty(recordedMsgText) ? msgText.EndsWith(recordedMsgText, StringComparison.CurrentCultureIgnoreCase) : false);
            if (!msgEquals && !isSapMsgEndsWithCyvovelMsg) {
				// A mismatch against an error or warning is reported as such, distinct from a
				// plain difference.
				if (recordedMsgType == MessageType.ERROR || recordedMsgType == MessageType.WARNING) {
					stepResult.MessageStatus = MessageValidationStatus.UNEXPECTED;
				}
				else {
                    stepResult.MessageStatus = MessageValidationStatus.MIS_MATCHED;
				}
            }
            else {
                stepResult.MessageStatus = MessageValidationStatus.MATCH;
            }

			// NONE means the status bar shows nothing. In that case no actual message is kept, and
			// any earlier ActualMessage is cleared.
			if (recordedMsgType != MessageType.NONE){
				stepResult.ActualMessage = new MessageResult(recordedMsgText, recordedMsgType, recordedMsgId, recordedMsgNumber);
				logger.Debug("validateMsg: current message in status bar is: type=" + recordedMsgType + ", id=" + recordedMsgId + ", number=" + recordedMsgNumber + ", text=" + recordedMsgText);
			}
			else {
				stepResult.ActualMessage = null;
				logger.Debug("validateMsg: no message was found in status bar");
			}
		}

		public SapMessage GetSapMessageFromEndRequest(){
			logger.Debug("getting sap msg.");
		    // Only success and information messages (INFO) are turned into SapMessage objects; every other type returns
		    // null.
		    MessageType messageType = DataUtils.getMessageType(sapConnectorService.GetMessageType().Trim());
            if (messageType != MessageType.INFO){
				return null;
			}
			// Id, number and text are trimmed like in validateMsg, while program, transaction and
			// screen are stored as returned.
			SapMessage msgRes = new SapMessage();			
			
            msgRes.Id = sapConnectorService.GetMessageId().Trim();
            msgRes.Number = sapConnectorService.GetMessageNumber().Trim();
            msgRes.Text = sapConnectorService.GetMessageText().Trim();
            msgRes.Program = sapConnectorService.GetProgramName();
            msgRes.Transaction = sapConnectorService.GetTransaction();
            msgRes.Screen = sapConnectorService.GetScreenNumber();
			// Reads parameter slots 0 to 7, keeping only non-empty ones under their slot index.
			for (int counter = 0; counter < 8; counter++) {
                string param = sapConnectorService.GetMessageParam(counter);
				if (!String.IsNullOrEmpty(param)) {
                    // Slots keep their own index, so filled slots 0 and 3 give keys 0 and 3 with
                    // no renumbering.
                    msgRes.Parameters.Add(counter, param);
				}
			}
			return msgRes;
		}

        private bool fillData(TestStep step){
            logger.Debug("fill all inputs");
            bool res = true;

                // Any unfilled row makes the result false but does not stop the remaining rows.
                if (step.ListProcessingRows.Count > 0) {
                    foreach (TestListProcessingRow listProcessingRow in step.ListProcessingRows) {
                        FieldFillStatus status = this.handleListProcessing(listProcessingRow);
                        if (status == FieldFillStatus.FILLED) {
                            // Filled rows are stored with a null status. Unfilled rows keep the
                            // status that says why they were not filled.
                            stepResult.FilledInputs.Add(listProcessingRow, null);
                            logger.Debug(status + " - " + listProcessingRow);
                        }
                        else {
                            stepResult.UnfilledInputs.Add(listProcessingRow, status);
                            logger.Warn(status + " - " + listProcessingRow);
                            res = false;
                        }
                    }
                }
            return res;
        }

		private FieldFillStatus handleListProcessing(TestListProcessingRow listProcessingRow){			
			return FieldFillStatus.FILLED;
		}		

        private void readFilledInputValues(StepRunnerResult result){
            // The keys are copied to a list first because FilledInputs is cleared before they are
            // added back, each mapped to null.
            List<TestComponent> inputs = new List<TestComponent>(result.FilledInputs.Keys);
            Dictionary<TestComponent, string> tmpFilledInputsMap = new Dictionary<TestComponent, string>(result.FilledInputs);
            result.FilledInputs.Clear();
            foreach (TestComponent input in inputs){
                logger.Debug("actual value for input is the same for input: " + input);
                result.FilledInputs.Add(input, null);
            }
        }

		private static void updateNewRowForPassedCells(bool passed, TestGridViewRow row, long newRowFound, TestStep step) {
			// Only a passed row is updated: every cell gets the index of the row where it was
			// found.
			if (passed) {
				foreach (TestGridViewCell newCell in row.getAllCells()) {
					newCell.RowIndex = newRowFound;
					// A correlation taken from an output is stored only once; an existing key is
					// never overwritten.
					if (newCell.IsCorrelationFromOutput && !step.Test.CorrelationsMap.ContainsKey(newCell.CorrelationKey)) {
						step.Test.CorrelationsMap[newCell.CorrelationKey] = newCell.Value;
					}
				}
			}
		}

		/// <summary>
		/// Collects the cells that share the given cell's grid view (compared with ==) and row
		/// index. Returns a row with no cells when that grid view is not among the step's output
		/// grids.
		/// </summary>
		private TestGridViewRow FindAllRowCells(TestStep step, TestGridViewCell cell) {
			TestGridViewRow ret = new TestGridViewRow()	{
				GridView = cell.GridView,
				RowIndex = cell.RowIndex
			};
			foreach (TestGridView gridView in step.OutputGridViews) {
				if (gridView == cell.GridView){
					foreach (TestGridViewCell newCell in gridView.Cells) {
						if (newCell.RowIndex  == cell.RowIndex) {
							ret.addCell(newCell);
						}
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Player exceptions show their own message and log at info level; anything else shows
		/// "Technical Error".
		/// </summary>
		private void handleRunException(Exception e) {
			if (e is SapInstructionPlayerException) {
				stepResult.IsError = true;
				stepResult.DisplayText = e.Message;
				logger.InfoException("Step runner exception occured", e);
			}
			else {
				// Both branches mark the step as an error. They differ only in the display text
				// and the log level.
				stepResult.IsError = true;
				stepResult.DisplayText = "Technical Error";
				logger.ErrorException("technical error in step runner", e);
			}		
			
		}
		/// <summary>
		/// Keeps any text already set, for example by handleRunException. Otherwise it labels the
		/// result "Executed" or "Error" according to IsError.
		/// </summary>
		private void setDefaultResultText() {
			if (string.IsNullOrEmpty(stepResult.DisplayText)) {
				stepResult.DisplayText = !stepResult.IsError ? "Executed" : "Error";
			}
		}
	}
}
