/*
 * Result of a proxy-bypass check: not checked, no or yes.
 */
namespace WeltaRa.Data.Enums
{
    public enum ProxyBypassed {
        NOT_CHECKED,
        NO,
        YES
    }
}
