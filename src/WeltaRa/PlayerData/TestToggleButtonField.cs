namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A toggle button of a screen (e.g. one that opens a screen area) and whether it was open.
    /// </summary>
    public class TestToggleButtonField : TestComponent
    {
        public bool Open { get; set; }
    }
}
