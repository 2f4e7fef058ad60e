/*
 * Replays the steps of one test in order through the recorder's player engine, filling each step's
 * data before running its operation.
 */
using WeltaRa.PlayerData;
using WeltaRa.Utils;
using Cyvovel.Player.Gui;
using Cyvovel.Player.Record;
using NLog;
using TelraVan.Player;
using System;

namespace Cyvovel.Player.SapGui {
    public class UnitTestRunner {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private Test test;

        public UnitTestRunner(Test test) {
            this.test = test;
        }

        public void runUnitTest() {
            try {
                // An exception from any step is logged and stops the remaining steps.
                foreach (TestStep step in this.test.Steps) {
                    RecorderMgr.getInstance().PlayerEngine.FillStepData(step, true);
                    RecorderMgr.getInstance().PlayerEngine.RunStepOperation(step);
                }
            }
            catch (Exception e) {
                logger.ErrorException("error while executing unit test", e);
            }
        }
    }
}
