namespace TelraVan.Player
{
    /**
     * Represents type of the pre-playback task
     */
    public enum LoadingTaskType
    {
        /**
         * This task checks if it's possible to communicate with the server
         */

        CONNECTING_TO_CYVOVEL,

        /**
         * This task gets proxy settings to work
         */

        CHECKING_PROXY_SETTINGS,

        /**
         * This task checks for agent update
         */

        CHECKING_FOR_UPDATES,

        /**
         * This task checks if any recovery needed
         */

        CHECK_RECOVERY,

        /**
         * This task downloads the script
         */

        DOWNLOADING_SCRIPT,

        /**
         * This task sets the run
         */

        PREPARING_THE_RUN

    }
}
