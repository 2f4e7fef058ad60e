using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SAPFEWSELib;
using SapGuiConnector;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The SAP GUI connector against a session tree built in memory with the SAPFEWSELib stand-in:
    /// one connection with a sales-order screen (a field, a table control, a grid, a tree and the
    /// status bar), and a second connection with a session nobody is logged on to.
    /// </summary>
    public class SapGuiConnectorTests
    {
        private readonly GuiApplication app = new GuiApplication { Id = "/app", MajorVersion = 7700, Patchlevel = 5 };
        private readonly GuiSession ses;
        private readonly GuiCTextField field;
        private readonly GuiTableControl table;
        private readonly GuiGridView grid;
        private readonly GuiTree tree;

        public SapGuiConnectorTests()
        {
            GuiConnection con = app.Add(new GuiConnection { Id = "/app/con[0]" });
            ses = con.Add(new GuiSession { Id = "/app/con[0]/ses[0]" });
            ses.Info = new GuiSessionInfo { SystemName = "PRD", Client = "100", User = "BOB", SessionNumber = 1, Transaction = "VA01", Program = "SAPMV45A", ScreenNumber = 101 };
            GuiMainWindow wnd = ses.Add(new GuiMainWindow { Id = ses.Id + "/wnd[0]", Text = "Create Sales Order" });
            ses.ActiveWindow = wnd;
            GuiUserArea usr = wnd.Add(new GuiUserArea { Id = wnd.Id + "/usr", Name = "usr", TypeAsNumber = 74 });
            field = usr.Add(new GuiCTextField { Id = usr.Id + "/ctxtVBAK-AUART", Name = "VBAK-AUART", TypeAsNumber = 32, Text = "" });
            table = usr.Add(new GuiTableControl { Id = usr.Id + "/tblITEMS", Name = "ITEMS", TypeAsNumber = 80, VisibleRowCount = 10 });
            table.AddRow(new GuiTextField { Id = table.Id + "/txtMATNR[0,0]", Name = "MATNR", TypeAsNumber = 31, Text = "M-01" });
            table.AddRow(new GuiTextField { Id = table.Id + "/txtMATNR[0,1]", Name = "MATNR", TypeAsNumber = 31, Text = "" });
            grid = usr.Add(new GuiGridView { Id = usr.Id + "/cntlGRID/shellcont/shell", Name = "shell", TypeAsNumber = 122, RowCount = 2, CurrentCellRow = 0 });
            grid.Columns.Add(new GuiGridColumn { Name = "QTY", Title = "Quantity" });
            tree = usr.Add(new GuiTree { Id = usr.Id + "/cntlTREE/shellcont/shell", Name = "shell", TypeAsNumber = 122 });
            GuiTreeNode orders = tree.AddNode("F1", "1", "Orders");
            orders.IsFolder = true;
            orders.Width = 80;
            tree.AddNode("N1", "1\\1", "Order 4711");
            tree.AddNode("N2", "1\\2", "Order 4712");
            GuiStatusbar sbar = wnd.Add(new GuiStatusbar { Id = wnd.Id + "/sbar", Name = "sbar", MessageType = "S", MessageId = "V1", MessageNumber = "311", Text = "Order 4711 saved" });
            sbar.MessageParameters.Add("4711");

            GuiConnection con2 = app.Add(new GuiConnection { Id = "/app/con[1]" });
            con2.Add(new GuiSession { Id = "/app/con[1]/ses[0]", Info = new GuiSessionInfo { SystemName = "QAS", Client = "200", SessionNumber = 1 } });
        }

        private SapGuiCOMConnector Attach(bool enableRecorder)
        {
            SapGuiCOMConnector connector = new SapGuiCOMConnector(enableRecorder, false, null, new List<SapRecorderOption>(), app);
            SessionChooser chooser = connector.CreateSessionChooser();
            chooser.GetCurrentSesssions();
            chooser.ChooseSession(0);
            return connector;
        }

        [Fact]
        public void SessionChooserListsEverySessionAndTheConnectorFollowsTheChosenOne()
        {
            SapGuiCOMConnector connector = new SapGuiCOMConnector(false, false, null, new List<SapRecorderOption>(), app);
            SessionChooser chooser = connector.CreateSessionChooser();

            List<string> sessions = chooser.GetCurrentSesssions();
            Assert.Equal(2, sessions.Count);
            Assert.Equal("PRD (1) 100 BOB VA01", sessions[0]);
            Assert.True(chooser.IsLoggedInConnection(0));
            Assert.False(chooser.IsLoggedInConnection(1));

            chooser.ChooseSession(0);
            Assert.Equal("VA01", connector.GetTransaction());
            Assert.Equal("PRD (1) 100 BOB VA01", connector.GetSessionDescription());

            // SAP GUI closing the chosen session clears it through the application listener.
            app.RaiseDestroySession(ses);
            Assert.False(connector.HasSession());
        }

        [Fact]
        public void PlaysFieldTableGridAndTreeOperationsAndReadsTheStatusBar()
        {
            SapGuiCOMConnector connector = Attach(false);

            Assert.True(connector.FillField(new FieldParams("VBAK-AUART", new List<int> { 32 }, null, null, 0, field.Id), "OR", false));
            Assert.Equal("OR", field.Text);

            TableParams items = new TableParams("ITEMS", new List<int> { 80 }, null, false, table.Id);
            Assert.True(connector.FillField(new FieldParams("MATNR", new List<int> { 31 }, null, items, 1, null), "M-02", false));
            Assert.Equal("M-02", ((GuiTextField)table.GetAbsoluteRow(1).Item(0)).Text);

            Assert.True(connector.FillGridViewCell(new TableCellParams(grid.Id, 1, "QTY"), "5", false));
            Assert.Equal("5", grid.GetCellValue(1, "QTY"));
            List<CommandParams> doubleClick = new List<CommandParams> { new CommandParams("DoubleClickCurrentCell", new List<string>()) };
            Assert.True(connector.RunGridViewOperation(doubleClick, grid.Id, 1, "QTY", false));
            Assert.Equal(1, grid.CurrentCellRow);
            Assert.Contains("DoubleClickCurrentCell", grid.Calls);

            // The recorded node moved from 1\1 to 1\2: it is found again by its text among its siblings.
            TreeNodeParams moved = new TreeNodeParams { key = "OLD", text = "Order 4712" };
            moved.path.AddRange(new[] { 1, 1 });
            List<CommandParams> open = new List<CommandParams> { new CommandParams("DoubleClickNode", new List<string>()) };
            Assert.True(connector.RunTreeOperation(open, tree.Id, moved, null));
            Assert.Contains("DoubleClickNode(N2)", tree.Calls);
            // A node whose key, path and text are all gone is not found: no command runs on an empty key.
            TreeNodeParams gone = new TreeNodeParams { key = "GONE", text = "Order 9999" };
            gone.path.AddRange(new[] { 9, 9 });
            Assert.Throws<TreeNodeNotFoundException>(() => connector.RunTreeOperation(open, tree.Id, gone, null));

            Assert.Equal("S", connector.GetMessageType());
            Assert.Equal("Order 4711 saved", connector.GetMessageText());
            Assert.Equal("4711", connector.GetMessageParam(0));
        }

        [Fact]
        public void RecordsSessionEventsIntoRecordingXml()
        {
            SapGuiCOMConnector connector = Attach(true);
            connector.InitSessionRecordingFlags();
            Assert.True(ses.Record);
            string path = Path.Combine(Path.GetTempPath(), "sap-recording-" + Guid.NewGuid() + ".xml");
            try
            {
                connector.GetRecorder().InitRecorderFile(path, "1", "group-1", "player-1", null);
                ses.RaiseFocusChanged(field);
                ses.RaiseStartRequest();
                field.Text = "OR";
                ses.RaiseChange(field, new object[] { new object[] { "SP", "text", "OR" } });
                ses.RaiseEndRequest();
                connector.GetRecorder().CloseRecorderFile();

                XElement root = XDocument.Load(path).Root;
                Assert.Equal("recording", root.Name.LocalName);
                Assert.Equal("PRD", (string)root.Attribute("systemName"));
                Assert.Equal(field.Id, (string)root.Element("focusedComponent").Attribute("id"));

                XElement change = root.Elements("event").Single(e => (string)e.Attribute("name") == "Change");
                Assert.Equal(field.Id, (string)change.Attribute("componentId"));
                Assert.Equal("OR", (string)change.Element("command").Element("param"));
                Assert.Equal("OR", (string)change.Element("component").Attribute("text"));

                XElement endRequest = root.Elements("event").Single(e => (string)e.Attribute("name") == "EndRequest");
                Assert.Equal((string)change.Attribute("requestsCounter"), (string)endRequest.Attribute("requestsCounter"));
                Assert.Equal("VA01", (string)endRequest.Attribute("transaction"));
                Assert.Equal("Order 4711 saved", (string)endRequest.Element("message").Attribute("message_text"));
                List<XElement> components = endRequest.Descendants("component").ToList();
                Assert.Equal("OR", (string)components.Single(c => (string)c.Attribute("id") == field.Id).Attribute("text"));
                Assert.Equal("F1", (string)endRequest.Descendants("rootNode").Single().Attribute("key"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FieldThatIsNotOnTheScreenThrowsInputNotFound()
        {
            SapGuiCOMConnector connector = Attach(false);
            FieldParams missing = new FieldParams("NOPE", new List<int> { 31 }, null, null, 0, ses.ActiveWindow.Id + "/usr/txtNOPE");
            Assert.Throws<InputNotFoundException>(() => connector.FillField(missing, "x", false));
        }
    }
}
