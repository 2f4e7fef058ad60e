/*
 * Result of checking a message: none, empty, match, unexpected or mismatched.
 */
namespace WeltaRa.Data.Enums
{
    public enum MessageValidationStatus
    {
        NONE, 
        EMPTY, 
        MATCH, 
        UNEXPECTED, 
        MIS_MATCHED
    }
}
