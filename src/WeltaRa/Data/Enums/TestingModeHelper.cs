/*
 * Extension checks on TestingMode where COLLABORATIVE also counts as exploratory, so it enables
 * both checks while EXPLORATORY enables only the second.
 */
namespace WeltaRa.Data.Enums
{
    public static class TestingModeHelper
    {
        public static bool isCollaborativeTestingEnabled(this TestingMode testingMode)
        {
            return testingMode == TestingMode.COLLABORATIVE;
        }
        
        public static bool isExploratoryTestingEnabled(this TestingMode testingMode)
        {
            return testingMode == TestingMode.EXPLORATORY || testingMode == TestingMode.COLLABORATIVE;
        }
    }
}
