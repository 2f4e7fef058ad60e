/*
 * Loads SAP session names into a ListBox with logging, or returns them.
 */
using NLog;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelraVan.Interfaces
{
    public interface ISapSessionListLoader
    {
        void LoadSessionList(ListBox listSessions, Logger logger, string loggerString);

        List<string> LoadSessionList();
    }
}
