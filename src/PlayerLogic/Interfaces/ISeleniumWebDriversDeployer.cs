/*
 * Sets up Selenium drivers for Chrome, IE and Edge, one method each.
 */
namespace PlayerLogic.Interfaces
{
    public interface ISeleniumWebDriversDeployer
    {
        void InitSeleniumChromeDriver();

        void InitSeleniumIEDriver();

        void InitSeleniumEdgeDriver();
    }
}
