/*
 * Mutable holder for one defect report: test, cycle and step identifiers, texts, screenshot name
 * and path, and the id of the calling task. It has no logic, and every property is a plain public
 * get/set pair, some backed by explicit private fields and some auto-implemented. The nullable ids
 * start as null, which lets callers tell an unset id apart from zero.
 */
using System;
using WeltaRa.Data.Enums;

namespace WeltaRa.Data
{
    public class DefectData
    {
        /// <summary>
        /// Null until assigned, as are stepOrder and tmCycleId, while callingTaskId and
        /// TempDefectId default to 0.
        /// </summary>
        private int? tmTestId = null;
        private int? stepOrder = null;
        private string description;
        private string text;
        private string screenshotName;
        private string screenshotFullPath;
        private int callingTaskId;

        public int? tmCycleId
        {
            get;
            set;
        }
        
        public int TempDefectId
        {
            get;
            set;
        }

        /// <summary>
        /// Uid, TestName and Transaction stay null until set.
        /// </summary>
        public String Uid
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        public Boolean IsFromNTM
        {
            get;
            set;
        }

        public String TestName
        {
            get;
            set;
        }

        public String Transaction
        {
            get;
            set;
        }

        public String Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public String StepDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Stored independently of ScreenshotName; setting one neither derives nor updates the
        /// other.
        /// </summary>
        public string ScreenshotFullPath
        {
            get
            {
                return screenshotFullPath;
            }
            set
            {
                screenshotFullPath = value;
            }
        }

        public string ScreenshotName
        {
            get
            {
                return screenshotName;
            }
            set
            {
                screenshotName = value;
            }
        }

        public int CallingTaskId
        {
            get
            {
                return callingTaskId;
            }
            set
            {
                callingTaskId = value;
            }
        }

        public int? TmTestId
        { 
            get
            {
                return tmTestId;
            }
            set
            {
                tmTestId = value;
            }
        }

        public int? StepOrder
        {
            get
            {
                return stepOrder;
            }
            set
            {
                stepOrder = value;
            }
        }
    }
}
