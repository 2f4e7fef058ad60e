/*
 * Holds shared static string constants for a corporate name, its upper-case form, contact mail
 * addresses and user-name suffixes, all readable without an instance.
 */
namespace WeltaRa.Config
{
    public class CorporateFinals
    {
        public static readonly string CORPORATE_NAME = "Cyvovel";
        public static readonly string CORPORATE_NAME_UPPER_CASE = CORPORATE_NAME.ToUpperInvariant();
        
        public static readonly string CORPORATE_SUPPORT_MAIL = "support@vendor.example";
        public static readonly string CORPORATE_MYTEST_FEEDBACK_MAIL = "myTest-Feedback@vendor.example";
        public static readonly string CORPORATE_MYTEST_CYVOVEL_USER_SUFFIX = "@execute.ia";
        public static readonly string CORPORATE_MYTEST__CYVOVEL_USER_QC_SUFFIX = "@execute.qc";
    }
}
