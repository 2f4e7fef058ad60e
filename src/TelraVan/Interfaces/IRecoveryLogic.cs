/*
 * Contract for an upload-failure dialog and for packing a request into a recovery zip.
 */
using System.Windows.Forms;

namespace TelraVan.Interfaces
{
    public interface IRecoveryLogic
    {
        DialogResult ShowErrorOnUploadRecording(int ticketId, bool networkIssue);
        void CreateRecoveryZipFile<T>(T request) where T : new();
    }
}
