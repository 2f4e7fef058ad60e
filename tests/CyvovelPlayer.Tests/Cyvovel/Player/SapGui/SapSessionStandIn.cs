using System;
using System.Collections.Generic;
using System.Reflection;
using Cyvovel.Player.IoC;
using Cyvovel.Player.SapGui;
using SAPFEWSELib;
using SapGuiConnector;
using TelraVan;
using TelraVan.Interfaces;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A "Create Sales Order" session of SAP GUI built in memory with the SAPFEWSELib stand-in, and the
    /// Player's services (the program's LightCore registry, a new run) attached to it as
    /// SapGuiConnectionManager.ConnectToSystem does: connect, listeners, choose the single session.
    /// The connect itself looks SAP GUI up in the Windows ROT, so the connector over the in-memory
    /// application is handed to SapGuiComConnectorService by reflection.
    /// </summary>
    internal class SapSessionStandIn
    {
        public readonly GuiApplication App = new GuiApplication { Id = "/app", MajorVersion = 7700, Patchlevel = 5 };
        public readonly GuiSession Session;
        public readonly GuiCTextField OrderType;
        public readonly GuiTableControl Items;
        public readonly GuiStatusbar StatusBar;

        public SapSessionStandIn(LaunchMode launchMode)
        {
            GuiConnection con = App.Add(new GuiConnection { Id = "/app/con[0]" });
            Session = con.Add(new GuiSession { Id = "/app/con[0]/ses[0]" });
            Session.Info = new GuiSessionInfo { SystemName = "PRD", Client = "100", User = "BOB", SessionNumber = 1, Transaction = "VA01", Program = "SAPMV45A", ScreenNumber = 101 };
            GuiMainWindow wnd = Session.Add(new GuiMainWindow { Id = Session.Id + "/wnd[0]", Text = "Create Sales Order" });
            Session.ActiveWindow = wnd;
            GuiUserArea usr = wnd.Add(new GuiUserArea { Id = wnd.Id + "/usr", Name = "usr", TypeAsNumber = 74 });
            OrderType = usr.Add(new GuiCTextField { Id = usr.Id + "/ctxtVBAK-AUART", Name = "VBAK-AUART", TypeAsNumber = 32, Text = "" });
            Items = usr.Add(new GuiTableControl { Id = usr.Id + "/tblITEMS", Name = "ITEMS", TypeAsNumber = 80, VisibleRowCount = 10 });
            Items.AddRow(new GuiTextField { Id = Items.Id + "/txtMATNR[0,0]", Name = "MATNR", TypeAsNumber = 31, Text = "" });
            StatusBar = wnd.Add(new GuiStatusbar { Id = wnd.Id + "/sbar", Name = "sbar", MessageType = "S", MessageId = "V1", MessageNumber = "311", Text = "Order 4711 saved" });

            // A new run guid gives new instances of everything the registry keeps per run.
            PlayerAppContext.GetInstance().LaunchMode = launchMode;
            PlayerAppContext.GetInstance().PlayerInstanceGuid = Guid.NewGuid();
            PlayerAppContext.GetInstance().ModelSpecificRecording = new WeltaRa.PlayerData.CyvovelLegacyRecording(false);
            // The SAP recording settings the site hands over with the launch (BaseGuiInitializer).
            PlayerAppContext.GetInstance().SystemSpecificRecording = new WeltaRa.PlayerData.SapRecording
            {
                GuiRecorderEnabled = true,
                SapRecorderOptions = new List<WeltaRa.PlayerData.SapRecorderOption>()
            };
            LightCoreIocRegistry.Register();

            var sapConnector = (SapGuiComConnectorService)Resolve<ISapGuiComConnectorService>();
            typeof(SapGuiComConnectorService).GetField("comConnector", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(sapConnector, new SapGuiCOMConnector(sapConnector.EnableGuiRecorder, false, null, new List<WeltaRa.PlayerData.SapRecorderOption>(), App));
            sapConnector.GetCurrentSessions();
            Assert.True(sapConnector.ChooseSession(0));
            Resolve<ISapListener>().InitListeners();
        }

        public static T Resolve<T>()
        {
            return IocContainer.Container.Resolve<T>();
        }
    }
}
