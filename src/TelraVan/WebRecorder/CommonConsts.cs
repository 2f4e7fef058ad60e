namespace TelraVan.WebRecorder
{
   public class CommonConsts
    {
        public static readonly string CYVOVEL_EVENT_INDICATION = "cyvovel-event";
        /// <summary>
        /// Matches any element that carries the cyvovel-event attribute, whatever its value.
        /// </summary>
        public static readonly string XPATH_FOR_CYVOVEL_EVENT_NODE = "//*[boolean(@" + CYVOVEL_EVENT_INDICATION + ")]";
    }
}
