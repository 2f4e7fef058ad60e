/*
 * Name and value pair with a label path, all set by the constructor; WebAction keeps these in its
 * MessageParameters dictionary.
 */
using TelraVan.WebRecorder.Context;

namespace TelraVan.WebRecorder
{
    public class WebActionMessageParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public LabelPath LabelPath { get; set; }

        public WebActionMessageParameter(string name, string value, LabelPath labelPath)
        {
            Name = name;
            Value = value;
            LabelPath = labelPath;
        }
    }
}
