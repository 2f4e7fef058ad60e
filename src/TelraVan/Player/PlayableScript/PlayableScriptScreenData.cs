/*
 * Describes a SAP screen by program, screen number, transaction and descriptions, a
 * continued-transaction flag and its toggle buttons.
 */
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptScreenData
    {
        public bool ContinuedTransaction { get; set; }
        public string ProgramName { get; set; }
        public string ScreenDescription { get; set; }
        public int ScreenNumber { get; set; }
        public string Transaction { get; set; }
        public string TransactionDescription { get; set; }
        public List<PlayableScriptSapToggleButtonInstruction> ToggleButtons { get; set; }
    }
}
