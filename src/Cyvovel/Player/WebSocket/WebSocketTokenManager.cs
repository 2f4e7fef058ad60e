using System;
using System.Security.Cryptography;
using System.Text;
using NLog;
using WeltaRa.Log;

namespace Cyvovel.Player.WebSocket
{
    /// <summary>
    /// Manages WebSocket authentication token validation
    /// </summary>
    public static class WebSocketTokenManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static string _token;
        private static bool _requireValidation;

        /// <summary>
        /// Initializes the WebSocketTokenManager with the provided token
        /// </summary>
        /// <param name="token">The token to validate against, or null to disable validation</param>
        public static void Initialize(string token)
        {
            _token = token;
            // A null token switches validation off for the process, while an empty string keeps it
            // on; validation then never succeeds, because the empty-token check below rejects
            // every request.
            _requireValidation = token != null;
            Logger.Info(LogCyvovelContext.NA, token != null
                ? "WebSocket token initialized (validation ENABLED)"
                : "WebSocket token skipped (validation DISABLED for DEV mode)");
        }

        /// <summary>
        /// Validates the provided token against the expected token
        /// </summary>
        /// <param name="providedToken">Token provided by the client</param>
        /// <returns>True if validation is disabled or token matches, false otherwise</returns>
        public static bool ValidateToken(string providedToken)
        {
            // With validation off, every caller passes, including one that sends no token at all.
            if (!_requireValidation)
            {
                Logger.Debug(LogCyvovelContext.P, "Token validation skipped (DEV mode)");
                return true;
            }

            if (string.IsNullOrEmpty(providedToken))
            {
                Logger.Warn(LogCyvovelContext.P, "Token validation failed - provided token is null or empty");
                return false;
            }

            if (string.IsNullOrEmpty(_token))
            {
                Logger.Warn(LogCyvovelContext.P, "Token validation failed - internal token not initialized");
                return false;
            }

            // FixedTimeEquals compares the UTF-8 bytes without returning early at the first
            // differing byte. Tokens whose byte lengths differ simply compare as unequal.
            bool isValid = FixedTimeEquals(
                Encoding.UTF8.GetBytes(providedToken),
                Encoding.UTF8.GetBytes(_token));

            if (!isValid)
            {
                Logger.Warn(LogCyvovelContext.P, "Token validation failed - token mismatch");
            }
            else
            {
                Logger.Debug(LogCyvovelContext.P, "Token validation successful");
            }

            return isValid;
        }

        /// <summary>
        /// What CryptographicOperations.FixedTimeEquals does on newer frameworks (net48 lacks it):
        /// every byte is compared, so the time does not tell where the first difference is.
        /// </summary>
        private static bool FixedTimeEquals(byte[] left, byte[] right)
        {
            if (left.Length != right.Length)
            {
                return false;
            }
            int difference = 0;
            for (int i = 0; i < left.Length; i++)
            {
                difference |= left[i] ^ right[i];
            }
            return difference == 0;
        }

        /// <summary>
        /// Extracts the token from the request query string
        /// </summary>
        /// <param name="requestUri">The request URI containing the query string</param>
        /// <returns>The token if found, null otherwise</returns>
        public static string ExtractTokenFromQueryString(Uri requestUri)
        {
            if (requestUri == null || string.IsNullOrEmpty(requestUri.Query))
            {
                return null;
            }

            // Remove leading '?' if present
            string query = requestUri.Query.TrimStart('?');

            // Split query string into key-value pairs
            string[] pairs = query.Split('&');

            foreach (string pair in pairs)
            {
                // A value that itself contains '=' splits into more than two parts and is skipped,
                // so "token=a=b" yields no token. A bare "token" with no '=' is skipped too.
                string[] keyValue = pair.Split('=');

                if (keyValue.Length == 2 && keyValue[0].Equals("token", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first "token" pair counts, and the key match ignores case. A '+' in
                    // the value stays a '+' and is not read as a space.
                    return Uri.UnescapeDataString(keyValue[1]);
                }
            }

            return null;
        }
    }
}
