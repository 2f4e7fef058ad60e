using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TelraVan.Player.PlayableScript;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A playable script as the site sends it (Data/PlayableScript.json), read the way the
    /// player's ScriptBuilder reads it: both converters pick the instruction and step context
    /// classes from "type", "subType" and "contextType".
    /// </summary>
    public class PlayableScriptTests
    {
        [Fact]
        public void ScriptJsonLoadsIntoTypedInstructionsAndFlattensDepthFirstSortedByIndex()
        {
            PlayableScript script = Parse("PlayableScript.json");

            var steps = script.Sections.Single().Steps;
            Assert.IsType<PlayableScriptSapStepContext>(steps[0].StepContext);
            Assert.IsType<PlayableScriptStepContext>(steps[1].StepContext);
            Assert.Equal(new[] { typeof(PlayableScriptSapOperationInstruction), typeof(PlayableScriptSapTable), typeof(PlayableScriptRemarkInstruction) },
                steps[0].Activity.Select(instruction => instruction.GetType()));
            Assert.IsType<PlayableScriptSapSystemMessageInstruction>(steps[0].Expected.Single());
            Assert.Equal(new[] { typeof(PlayableScriptContextInstruction), typeof(PlayableScriptWebRow), typeof(PlayableScriptWebInstruction),
                    typeof(PlayableScriptCommandInstruction), typeof(PlayableScriptManualInstruction) },
                steps[1].Activity.Select(instruction => instruction.GetType()));
            Assert.IsType<PlayableScriptWebSystemMessageInstruction>(steps[1].Expected.Single());

            Assert.Equal("/nVA01", ((PlayableScriptSapOperationInstruction)steps[0].Activity[0]).SapOkCode);
            var webRow = (PlayableScriptWebRow)steps[1].Activity[1];
            Assert.Equal(3, webRow.LineNumber);
            Assert.Equal(PlayableScriptWebActionType.CLICK, webRow.ActionType);
            // Read through the base class, as the run result does.
            Assert.Equal(PlayableScriptInstructionSubType.TABLE_ROW, ((PlayableScriptBaseInstruction)webRow).SubType);
            Assert.Equal(PlayableScriptWebActionType.DOUBLE_CLICK, ((PlayableScriptWebInstruction)steps[1].Activity[2]).ActionType);

            var flat = new FlatSortedInstructionsListBuilder().Build(steps[0].Activity);

            Assert.Equal(new[] { "sap-op", "sap-table", "sap-row-1", "sap-row-2", "sap-cell-2a", "sap-cell-2b", "remark" }, flat.Select(instruction => instruction.Uid));
            var cell = (PlayableScriptSapCell)flat[4];
            Assert.Equal("KWMENG", cell.ColName);
            Assert.Equal(1, cell.ZeroBasedRowNum);
            Assert.Same(flat[3], cell.Parent);
            Assert.Same(flat[1], flat[2].Parent);
        }

        [Fact]
        public void TruncatedScriptJsonIsRejected()
        {
            Assert.ThrowsAny<JsonException>(() => Parse("MalformedScript.json"));
        }

        private static PlayableScript Parse(string fileName)
        {
            string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelraVan", "Data", fileName));
            return JsonConvert.DeserializeObject<PlayableScript>(json, new PlayableScriptInstructionConverter(), new PlayableScriptStepContextConverter());
        }
    }
}
