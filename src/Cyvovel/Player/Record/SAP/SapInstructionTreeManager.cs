/*
 * Converts recorded SAP tree-node instructions into connector TreeNodeParams. Key, index, text,
 * path, parent keys and parent texts are copied, and every node is marked uncorrelated.
 */
using System;
using System.Collections.Generic;
using WeltaRa.IoC;
using NLog;
using TelraVan;
using TelraVan.Interfaces.Recorder;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP {
    public class SapInstructionTreeManager {
        public TreeNodeParams CreateTreeNodeParams(PlayableScriptSapTreeNode treeNode) {
            if (treeNode == null) {
                return null;
            }
            return new TreeNodeParams() { key = treeNode.Key, index = treeNode.Index, text = treeNode.Text , isCorrelated = false , path = treeNode.Path, parentKeys = treeNode.ParentKeys, parentTexts = treeNode.ParentTexts };
        }

        public List<TreeNodeParams> CreateTreeNodeParamsList(List<PlayableScriptBaseInstruction> instructionsSet) {
            List<TreeNodeParams> treeNodeParams = new List<TreeNodeParams>();
            // The typed foreach casts each element, so a non-tree-node throws
            // InvalidCastException, while a null element becomes a null entry.
            foreach (PlayableScriptSapTreeNode instruction in instructionsSet) {
                treeNodeParams.Add(CreateTreeNodeParams(instruction));
            }
            return treeNodeParams;
        }
    }
}
