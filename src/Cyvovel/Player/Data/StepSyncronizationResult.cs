/*
 * Holds the result of a step synchronization check: a synchronized flag, a message, modal-window
 * and empty-screen flags, and an OutOfSynchRecovery value. Each property is a plain get/set with
 * no validation.
 */
using Cyvovel.Player.WebSite;

namespace Cyvovel.Player.Data
{
    public class StepSyncronizationResult
    {
        #region Data

        private bool isSynch;
        private string msg;
        private bool isInModalWindow;
        private bool isEmptyScreenData;

        #endregion Data

        #region Properties
        public bool IsSynchronized
        {
            get
            {
                return isSynch;
            }
            set
            {
                isSynch = value;
            }
        }

        public string Message
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
            }
        }

        public bool IsInModalWindow
        {
            get
            {
                return isInModalWindow;
            }
            set
            {
                isInModalWindow = value;
            }
        }

        public bool IsEmptyScreenData
        {
            get
            {
                return isEmptyScreenData;
            }
            set
            {
                isEmptyScreenData = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, this is an auto-property with no named backing field.
        /// </summary>
        public OutOfSynchRecovery OutOfSynchResult
        {
            get;set;
        }
        #endregion Properties

        /// <summary>
        /// Builds a one-line debug text from the three flags and the message, leaving out
        /// OutOfSynchResult; a null message adds nothing after "msg = ".
        /// </summary>
        public override string ToString()
        {
            return "isSynch = " + this.isSynch + ", msg = " + msg
                                  + ", isModalWindow = " + this.isInModalWindow + ", isEmptyScreenData = "
                                  + this.isEmptyScreenData;
        }
    }
}
