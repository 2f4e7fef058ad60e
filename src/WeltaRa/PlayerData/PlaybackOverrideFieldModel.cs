/*
 * Identifies a screen field by transaction, screen number, program and field name. Equals and
 * GetHashCode both use these four values, so instances work as keys in hash-based collections and
 * can be matched in lists.
 */
namespace WeltaRa.PlayerData {
    public class PlaybackOverrideFieldModel {
        public string transaction;
        public int screenNumber;
        public string program;
        public string fieldName;

        public PlaybackOverrideFieldModel() {
        }

        public PlaybackOverrideFieldModel(string transaction, int screenNumber, string program, string fieldName) {
            this.transaction = transaction;
            this.screenNumber = screenNumber;
            this.program = program;
            this.fieldName = fieldName;
        }

        /// <summary>
        /// Accepts any object whose runtime type is this class or a subclass. Strings compare by
        /// value, so two null fields count as equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            PlaybackOverrideFieldModel that = obj as PlaybackOverrideFieldModel;
            if (that == null) {
                return false;
            }

            return
                transaction == that.transaction &&
                screenNumber == that.screenNumber &&
                program == that.program &&
                fieldName == that.fieldName;
        }

        /// <summary>
        /// Typed overload, chosen when the argument is statically a PlaybackOverrideFieldModel; it
        /// makes the same four-field comparison as the object overload.
        /// </summary>
        public bool Equals(PlaybackOverrideFieldModel field) {
            if (field == null) {
                return false;
            }

            return
               transaction == field.transaction &&
               screenNumber == field.screenNumber &&
               program == field.program &&
               fieldName == field.fieldName;
        }

        /// <summary>
        /// Null strings are hashed as empty strings, so this never throws on unset fields. Equal
        /// instances always give equal results because the same four values feed the same product.
        /// </summary>
        public override int GetHashCode() {
            return (transaction ?? "").GetHashCode()*
                    screenNumber.GetHashCode()*
                    (program ?? "").GetHashCode()*
                    (fieldName ?? "").GetHashCode();
        }
    }
}
