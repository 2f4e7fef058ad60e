/*
 * Outcome of filling one field: filled, not found, read-only or error.
 */
namespace WeltaRa.Data.Enums
{
    public enum FieldFillStatus
    {
        FILLED,
        NOT_FOUND,
        READ_ONLY,
        ERROR
    }
}
