/*
 * Mutable settings for one GUI run: UIDs, launch mode and source, side-log id and path, a MyTest
 * context, start time, a seamless flag and three recording-selection flags. Every property has a
 * getter and a setter, so any holder of the context can change it.
 */
using System;
using WeltaRa.Data.Enums;

namespace WeltaRa.Api.Ifc
{
    public interface IGuiInitializerContext
    {
        String Uid
        {
            get;
            set;
        }

        String NextUid
        {
            get;
            set;
        }

        LaunchMode LaunchMode
        {
            get;
            set;
        }

        LaunchBy LaunchBy
        {
            get;
            set;
        }

        String SideLogId
        {
            get;
            set;
        }

        String SideLogPath
        {
            get;
            set;
        }

        IMyTestInitContext MyTestContext
        {
            get;
            set;
        }

        DateTime StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// IMyTestInitContext also has an IsSeamless property; nothing here keeps the two values
        /// equal.
        /// </summary>
        bool IsSeamless
        {
            get;
            set;
        }

        bool IsUdRecordingSelected { get; set; }

        bool IsErpRecordingSelected { get; set; }

        bool IsWebRecordingSelected { get; set; }
    }
}
