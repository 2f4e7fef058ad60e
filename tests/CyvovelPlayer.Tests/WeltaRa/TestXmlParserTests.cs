using System.Collections.Generic;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using Xunit;

namespace CyvovelPlayer.Tests
{
    public class TestXmlParserTests
    {
        private const string PlaybackXml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<scenario>
  <step>
    <activity>Create order</activity>
    <expected_result>Order saved</expected_result>
    <activity_screen><transaction>VA01</transaction><program_name>SAPMV45A</program_name><screen_number>101</screen_number></activity_screen>
    <expected_screen><transaction>VA01</transaction><program_name>SAPMV45A</program_name><screen_number>4001</screen_number></expected_screen>
    <input><name>VBAK-AUART</name><label>Order</label><value>OR</value></input>
    <input><name>VBAK-VKORG</name><label>Order</label><is_continue>true</is_continue><value>1000</value></input>
    <output><name>VBAK-VBELN</name><label>Number</label><value>4711</value></output>
    <operation><ok_code>/00</ok_code><is_new_transaction>true</is_new_transaction></operation>
    <message><msg_id>V1</msg_id><msg_number>311</msg_number><msg_type>S</msg_type><msg_text>Order 4711 saved</msg_text>
      <correlation_param><correlation_key>ORDER</correlation_key><correlated_param_index>1</correlated_param_index></correlation_param>
    </message>
    <sap_date_format>1</sap_date_format>
  </step>
  <step>
    <activity>Select row</activity>
    <gui_operation><operation_type>GRID_VIEW</operation_type><component_id>wnd[0]/grid</component_id>
      <command><method>setCurrentCell</method><param>2</param><param>MATNR</param></command>
      <grid_view_col_name>MATNR</grid_view_col_name><grid_view_row_index>2</grid_view_row_index>
    </gui_operation>
    <recording_type>NO_SUCH_TYPE</recording_type>
  </step>
  <icon>order.png</icon>
</scenario>";

        [Fact]
        public void ParsesStepsTransactionsCorrelationsAndWhitelist()
        {
            DownloadPlaybackDataResponse response = new DownloadPlaybackDataResponse
            {
                playbackXml = PlaybackXml,
                scenarioId = 7,
                correlationValues = "ORDER=4711|bad",
                overrideFields = new List<PlaybackOverrideField>(),
                overrideDescriptionFields = new List<PlaybackOverrideField>(),
                whiteListFields = new List<PlaybackOverrideField> { new PlaybackOverrideField(1, "va01", 0, null, "VBAK-VBELN", 0) },
                sapUserParameters = new List<PlaybackSapUserParameters>()
            };

            Test test = TestXmlParser.parseTestXml(response);

            Assert.Equal(7, test.Id);
            Assert.Equal(new[] { "order.png" }, test.IconNames);
            Assert.Equal("4711", test.CorrelationsMap["ORDER"]);
            Assert.Single(test.CorrelationsMap);
            Assert.Equal(2, test.Steps.Count);

            TestStep first = test.Steps[0];
            Assert.Equal(0, first.Index);
            Assert.Equal("SAPMV45A", first.ExpectedScreen.ProgramName);
            Assert.Equal(4001, first.ExpectedScreen.ScreenNumber);
            Assert.Equal("1000", first.Inputs[1].Value);
            Assert.Same(first, first.Inputs[0].TestStep);
            // Two inputs of one label, the second continuing the first: one composite field.
            Assert.Single(first.CompositeInputs);
            Assert.Equal(2, first.CompositeInputs[0].Fields.Count);
            Assert.True(first.Outputs[0].IsWhitelisted);
            Assert.Equal("/00", ((TestStepOperation)first.Operation).OkCode);
            Assert.Equal(MessageType.INFO, first.Message.Type);
            Assert.Equal(1, test.getCorrelationMsgParam("ORDER").CorrelatedParam);
            Assert.Equal("DD.MM.YYYY", first.OriginalScenarioFormats.DateFormat.Name);
            Assert.Equal("VA01", test.Transactions[0].Transaction);
            Assert.Same(test.Transactions[0], first.Transaction);

            TestStep second = test.Steps[1];
            TestStepGuiGridOperation gridOperation = Assert.IsType<TestStepGuiGridOperation>(second.Operation);
            Assert.Equal(2, gridOperation.RowIndex);
            Assert.Equal(new[] { "2", "MATNR" }, gridOperation.Commands[0].Parameters);
            // An unknown recording type after the screens flags the step, it does not stop the parse.
            Assert.True(second.IsBadFormat);

            // A test XML without its scenario cannot be played: the parse fails instead of giving a test with no steps.
            response.playbackXml = "<test><step><activity>Create order</activity></step></test>";
            Assert.ThrowsAny<System.Exception>(() => TestXmlParser.parseTestXml(response));
        }
    }
}
