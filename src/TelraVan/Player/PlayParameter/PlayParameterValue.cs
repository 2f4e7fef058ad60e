/*
 * Wraps one parameter's text value and format, working out IsDate and IsNumeric from that text on
 * every read; IsWebDate is whatever the caller sets.
 */
namespace TelraVan.Player.PlayParameter
{
    public class PlayParameterValue
    {
        public string Value { get; set; }
        public string Format { get; set; }
        public bool IsDate { get 
            { 
                // Only checks that both strings are non-empty; the Value text is never parsed as a
                // date.
                return (!string.IsNullOrEmpty(Value) && !string.IsNullOrEmpty(Format));
            } 
        }


        public bool IsWebDate { get; set; }


        public bool IsNumeric { get {
                double number;
                return double.TryParse(Value, out number);
            } 
        }

        public PlayParameterValue()
        {
            
        }
    }
}
