namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Links a rule that opens a control (a lookup, a popup) with the rules of actions inside it.
    /// </summary>
    public class TypeControl
    {
        public string OpenControlOfType { get; set; }
        public string InControlOfType { get; set; }
        public string LocateElementWithIdXpath { get; set; }
    }
}
