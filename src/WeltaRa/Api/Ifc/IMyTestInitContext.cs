/*
 * Describes the MyTest a run starts from: UID, task and project ids, resume and seamless flags,
 * and three selection flags. It converts itself to MyTestInitParams for a given launch mode,
 * checks its own validity, and compares itself with another context. That comparison uses an
 * Equals overload that takes the interface type, not an override of object.Equals.
 */
using System;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.Data.Enums;

namespace WeltaRa.Api.Ifc
{
    public interface IMyTestInitContext
    {
        String MyTestUid
        {
            get;
            set;
        }
        int TaskId
        {
            get;
            set;
        }
        Int32 ProjectId
        {
            get;
            set;
        }
        Boolean IsResumeRun
        {
            get;
            set;
        }
        Boolean IsSeamless
        {
            get;
            set;
        }
        MyTestInitParams ConvertToMyTestInitParams(LaunchMode launchMode);
        Boolean IsValidContext();
        Boolean Equals(IMyTestInitContext otherInstance);

        Boolean IsValidNotification(int inUserId);

        bool IsUDSelected { get; set; }

        bool IsERPSelected { get; set; }

        bool IsWebRecorderSelected { get; set; }
    }
}
