namespace WeltaRa.PlayerData
{
    /// <summary>
    /// A plain input or output field of a screen, possibly inside a table (OwnerTable).
    /// </summary>
    public class TestStepField : TestComponent
    {
        /// <summary>
        /// True for a value SAP fills from another input rather than the user.
        /// </summary>
        public bool IsIndirectInput { get; set; }

        public TestStepTable OwnerTable { get; set; }
    }
}
