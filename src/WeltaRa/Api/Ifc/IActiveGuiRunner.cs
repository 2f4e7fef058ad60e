/*
 * Contract for a live run: end it, open a defect under a launch mode, and get the next UID string.
 */
using System;
using WeltaRa.Data;
using WeltaRa.Data.Enums;

namespace WeltaRa.Api.Ifc
{
    public interface IActiveGuiRunner
    {
        void TerminateRun();
        int OnOpenDefect(DefectData defect, LaunchMode launchMode);
        String GetNextUid();
    }
}
