/*
 * Reads the current SAP GUI session names from the injected connector service. It either adds them
 * to a ListBox and logs each one, or returns the list to the caller unchanged. A null session list
 * leaves the ListBox untouched and logs nothing.
 */
using NLog;
using TelraVan.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cyvovel.Player.Gui.ChooseSapSessionFormHelpers
{
    public class SapSessionListLoader : ISapSessionListLoader
    {
        private readonly ISapGuiComConnectorService sapConnectorService;

        public SapSessionListLoader(ISapGuiComConnectorService sapGuiComConnectorService)
        {
            this.sapConnectorService = sapGuiComConnectorService;
        }

        public void LoadSessionList(ListBox listSessions, Logger logger, string availableSAPGuiSesssion)
        {
            var sessions = sapConnectorService.GetCurrentSessions();
            if (sessions != null)
            {
                foreach (string str in sessions)
                {
                    listSessions.Items.Add(str);
                    // Each log line is the caller-supplied label, a colon and the session name.
                    logger.Info(availableSAPGuiSesssion + ": " + str);
                }
            }
        }

		public List<string> LoadSessionList()
		{
			return sapConnectorService.GetCurrentSessions();
		}
    }
}
