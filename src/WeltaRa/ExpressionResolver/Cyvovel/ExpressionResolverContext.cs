using WeltaRa.PlayerData;

namespace WeltaRa.ExpressionResolver.Cyvovel
{
    /// <summary>
    /// What the expression resolver needs to know of the current SAP user: the user's formats,
    /// set once they are read from the system.
    /// </summary>
    public class ExpressionResolverContext
    {
        private static readonly ExpressionResolverContext Instance = new ExpressionResolverContext();

        private ExpressionResolverContext()
        {
        }

        public static ExpressionResolverContext GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Null until set; dates written in the user's SAP date format are read with it.
        /// </summary>
        public UserFormatsData CurrentUserFormats { get; set; }
    }
}
