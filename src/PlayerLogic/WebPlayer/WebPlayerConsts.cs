/*
 * Fixed folder and file names for the Selenium browser drivers for Chrome, Internet Explorer and
 * Edge, plus the separator used inside an instruction's frame list.
 */
using System;

namespace PlayerLogic.WebPlayer
{
    public static class WebPlayerConsts
    {
        public static readonly String SELENIUM_DRIVERS_FOLDER = @"SeleniumDrivers\";
        public static readonly String CHROME_DRIVER_FOLDER_NAME = @"ChromeDriver";
        public static readonly String CHROME_DRIVER_EXE_FILE_NAME = @"chromedriver";
        public static readonly String CHROME_DRIVER_ZIP_FILE_NAME = @"chromedriver_win32";
        public static readonly String IE_DRIVER_FOLDER_NAME = @"IEDriver";
        public static readonly String IE_DRIVER_EXE_FILE_NAME = @"IEDriverServer";
        public static readonly String IE_DRIVER_ZIP_FILE_NAME = @"IEDriverServer";
        public static readonly String EDGE_DRIVER_FOLDER_NAME = @"EdgeDriver";
        public static readonly String EDGE_DRIVER_EXE_FILE_NAME = @"MicrosoftWebDriver";
        public static readonly String EDGE_DRIVER_ZIP_FILE_NAME = @"edgedriver_win32";
		/// <summary>
		/// WebInstructionPlayer splits FrameList on this three-character sequence to get the frames
		/// to switch into.
		/// </summary>
		public static readonly String FrameListDelimiter = @";#;";
    }
}
