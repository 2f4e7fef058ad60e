/*
 * Abstracts a browser automation session. Callers start and stop it, navigate, and switch between
 * windows and frames. They act on wrapped elements by clicking, typing, pressing Enter or
 * selecting, and highlight elements to show success or failure. Window-handle members expose and
 * set focus on the browser window.
 */
using TelraVan.Player.PlayableScript;
using System;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IWebAutomationIntegrator
    {
        void Start();
        Boolean IsStarted { get; set; }
        IntPtr CurrentBrowserHwnd { get; }
        void Stop();
        void Navigate(string actionUrl);
        void SwitchToWindow(string playbackDomBrowserHwnd);
        void SwitchToDefaultContent();
        /// <summary>
        /// Takes an integrator and an IElementFinder along with the frame list, so an
        /// implementation can find frames with the same finder it uses for instruction elements.
        /// </summary>
        void SwitchToFrame(string[] iframes, PlayableScriptWebInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator, IElementFinder elementFinder);
        void ClickElement(IElementWrapper elementWrapper, bool doubleclick, string sendKeys, bool runByJs);
        IntPtr FocusOnWebDriverWindowAndSetZoomTo100();
        void SetFocusToHwnd(IntPtr hwnd);
        void PressEnter(IElementWrapper elementWrapper);
        /// <summary>
        /// shouldClearValue defaults to true when a caller leaves it out.
        /// </summary>
        void PressKey(IElementWrapper elementWrapper, string textValue, bool shouldClearValue=true);
        void HighlightElement(IElementWrapper elementWrapper, bool success);
        double GetScreenRatio();
        void SelectElement(IElementWrapper elementWrapper, string selectedValue);
        bool didLastInstructionHadSendKeys();
    }
}
