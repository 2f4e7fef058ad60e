namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A multi-line text edit control and its text.
    /// </summary>
    public class TestTextEdit : TestComponent
    {
    }
}
