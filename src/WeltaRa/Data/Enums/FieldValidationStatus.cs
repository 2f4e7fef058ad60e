/*
 * Outcome of validating a field: pass, failed or error.
 */
namespace WeltaRa.Data.Enums
{
    public enum FieldValidationStatus
    {
        PASS,
        FAILED,
        ERROR
    }
}
