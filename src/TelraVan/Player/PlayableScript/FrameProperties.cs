/*
 * Holds a frame's id, name, title, class name and index, all stored as plain strings.
 */
using System.Linq.Expressions;

namespace TelraVan.Player.PlayableScript {
    public class FrameProperties {
        public string id { get; set; }

        public string name { get; set; }

        public string title { get; set; }

        public string className { get; set; }

        public string index { get; set; }
    }
}
