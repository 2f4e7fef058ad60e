/*
 * Contract for bringing the player forward and reporting defects.
 */
using WeltaRa.Data;

namespace PlayerLogic.Interfaces
{
    public interface IPlayerExternalActions
    {
        void BringToFront();
        void ReportDefect(DefectData defect);

    }
}
