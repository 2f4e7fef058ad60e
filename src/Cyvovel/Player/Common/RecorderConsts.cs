namespace Cyvovel.Player.Common
{
    /// <summary>
    /// Help article links shown to the user for known recording and connection problems.
    /// </summary>
    public static class RecorderConsts
    {
        /// <summary>
        /// Link from success center for Invalid recording.
        /// </summary>
        public const string INVALID_RECORDING_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/1045341931";

        /// <summary>
        /// Default success center link
        /// </summary>
        public const string DEFAULT_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/56280178";

        /// <summary>
        /// Authorization for running Cyvovel Tool success center link
        /// </summary>
        public const string AUTHORIZATIONS_REQUIRED_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/64322870";

        /// <summary>
        /// Link for success center for out of memory error.
        /// </summary>
        public const string OUT_OFF_MEMORY_ERROR_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/2014138661?Type=SAP";

        /// <summary>
        /// Link for success center for Add Cyvovel to trusted sites.
        /// </summary>
        public const string ADD_CYVOVEL_TO_TRUSTED_SITES_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/78653596";

        /// <summary>
        /// Success Center link for contact Vendor.
        /// </summary>
        public const string CONTACT_VENDOR_APPLICATION_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/1638734751";

        /// <summary>
        /// Success center link for session terminated.
        /// </summary>
        public const string SESSION_TERMINATED_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/1045053821?Type=SAP";

        /// <summary>
        /// Success center link for Low connection speed.
        /// </summary>
        public const string SAP_LOW_SPEED_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/70591162";

        /// <summary>
        /// Success center link for cannot connect to SAP Client.
        /// </summary>
        public const string CANNOT_CONNECT_TO_SAP_CLIENT_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/71671552";

        /// <summary>
        /// Success center link for trouble shoot server side setup.
        /// </summary>
        public const string TROUBLESHOOT_SERVER_SIDE_SETUP_SUCCESS_CENTER_LINK = " https://support.vendor.example/articles/70591785";

        /// <summary>
        /// Success center link for enable GUI Scripting.
        /// </summary>
        public const string ENABLE_GUI_SCRIPTING_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/70549450";

        /// <summary>
        /// Success center link for ZP RECORD
        /// </summary>
        public const string ZP_RECOR_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/2034109021";

        /// <summary>
        /// Success center link to contact vendor application for SAP.
        /// </summary>
        public const string CONTACT_VENDOR_APPLICATION_SAP_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/1638734751";


        /// <summary>
        /// Success center link to how to install ZP RECORD.
        /// </summary>
        public const string HOW_TO_INSTALL_ZP_RECORD_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/70311367";


        /// <summary>
        /// Add system identity (SID)
        /// </summary>
        public const string ADD_SYSTEM_ID_SID_SUCCESS_CENTER_LINK = "https://support.vendor.example/articles/57094595";
    }
}
