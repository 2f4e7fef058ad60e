/*
 * SAP release levels, with UNKNOWN as the zero default.
 */
namespace WeltaRa.Data.Enums
{
    public enum SAPVersion
    {
        UNKNOWN,
        SAP_46C,
        SAP_47,
        SAP_ECC5,
        SAP_ECC6
    }
}
