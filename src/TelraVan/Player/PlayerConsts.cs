/*
 * Shared player strings: a relative folder path with a trailing backslash, combined under
 * application data elsewhere, and fixed labels.
 */
namespace TelraVan.Player
{
    public static class PlayerConsts
    {
        public static readonly string PLAYER_FOLDER = @"Cyvovel\Player\";
        public static readonly string ACTIVITY = "Activity";
        public static readonly string EXPECTED = "Expected";
        public static readonly string NON_SAP_TRANSACTION = "Non SAP Transaction";
    }
}
