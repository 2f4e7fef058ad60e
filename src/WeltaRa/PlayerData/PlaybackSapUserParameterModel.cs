/*
 * Mutable pair of a SAP user parameter id and its value, with a parameterless constructor so an
 * instance can be created before either is known.
 */
namespace WeltaRa.PlayerData {
    public class PlaybackSapUserParameterModel {

        private string pid;

        private string value;

        public PlaybackSapUserParameterModel() {
        }

        public PlaybackSapUserParameterModel(string pid, string value) {
            this.pid = pid;
            this.value = value;
        }

        public string Pid {
            get { return pid; }
            set { pid = value; }
        }

        /// <summary>
        /// In the getter, "value" names the field; in the setter it names the incoming value, which
        /// is why the field is written through this.value.
        /// </summary>
        public string Value {
            get { return value; }
            set { this.value = value; }
        }
    }
}
