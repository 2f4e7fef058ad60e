/*
 * User parameter with id, value and changed flag, compared by id alone.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptUserParameter
    {
        public string Pid { get; set; }
        public string Value { get; set; }
        public bool IsChanged { get; set; }

        /// <summary>
        /// Only Pid is compared: Pid "a" with Value "1" equals Pid "a" with Value "2"; two null
        /// Pids are also equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;
            PlayableScriptUserParameter para = obj as PlayableScriptUserParameter;
            if (para != null && Pid == para.Pid)
            {
                result = true;
            } 
            return result;
        }

        public override int GetHashCode()
        {
            // Hashes Pid alone, null as 0, so equal parameters share a hash.
            return this.Pid != null ? this.Pid.GetHashCode() : 0;
        }
    }
}
