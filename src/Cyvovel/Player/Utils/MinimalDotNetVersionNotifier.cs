using Cyvovel.Player.Infrastructure;
using System;
#if WPF_UI
using WpfControlLibrary;
#endif

namespace Cyvovel.Player.Utils
{
    /// <summary>
    /// Warns the user about an old .NET Framework, but not more often than once every three days.
    /// </summary>
    public class MinimalDotNetVersionNotifier
    {
        /// <summary>
        /// popupLastDisplayDate belongs to the caller and is passed by ref so the new date can be
        /// saved there. The time span is checked first, so the version check runs only when a popup
        /// could actually be shown.
        /// </summary>
        public void Notify(ref DateTime popupLastDisplayDate)
        {
            string dotNetFwVersion;
            if (IsMoreThanThreeDaysPassedSinceLastPopupWasDisplayed(ref popupLastDisplayDate) &&
                !StartupUtil.IsDotNetFwVersionSupported(out dotNetFwVersion, 4.5))
            {
                ShowPopupAndSetLastDate(dotNetFwVersion, ref popupLastDisplayDate);
            }
        }

        private bool IsMoreThanThreeDaysPassedSinceLastPopupWasDisplayed(ref DateTime popupLastDisplayDate)
        {
            // Uses local time. A date in the future gives a negative span, so no popup is shown.
            return (DateTime.Now - popupLastDisplayDate).TotalDays > 3;
        }

        private void ShowPopupAndSetLastDate(string dotNetFwVersion, ref DateTime popupLastDisplayDate)
        {
#if WPF_UI
            var dotNetVersionWarningMessageBox = new WpfControlLibrary.DotNetVersionWarningMessageBox(dotNetFwVersion);
            var dialogResult = dotNetVersionWarningMessageBox.ShowDialog();
            bool okPressed = true;
            // The date is updated only when OK is pressed with "remind me later" ticked. Otherwise
            // the popup can appear again at the next check.
            if (dialogResult == okPressed && dotNetVersionWarningMessageBox.ShouldRemindMeLater)
            {
                popupLastDisplayDate = DateTime.Now;
            }
#endif
        }
    }
}
