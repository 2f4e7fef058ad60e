namespace Cyvovel.UniversalDocumenter.Common
{
    /// <summary>
    /// Settings of the universal documenter's images.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Extension (without the dot) of the raw screenshots and of the report's images.
        /// </summary>
        public const string IMAGE_FILE_EXTENSION = "png";

        /// <summary>
        /// Opacity the expected-result images are saved with.
        /// </summary>
        public const float IMAGE_TRANSPERANCY = 0.5f;
    }
}
