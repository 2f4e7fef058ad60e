/*
 * Three named kinds: change by rule, list, and radio.
 */
namespace PlayerLogic.WebPlayer.Selenium
{
    public enum TypeList { CHANGE_BY_RULE, LIST, RADIO };
}
