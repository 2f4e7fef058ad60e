/*
 * Explicit, sparse codes for heuristics applied to recorded messages. No member uses 4 or 6 to 10,
 * and NonRelevant is 999.
 */
namespace WeltaRa.Data.Enums
{
    public enum RecordingMessagesHeuristicType
    {
        FullMessage = 0,
        GetBiggestNumber = 1,
        GetTwoBiggestNumberAndUseThemInOrderOfAppearance = 2,
        GetFirstStringAndBiggestNumber = 3,
        TakeFirstParameter = 5,
        GetParametersByOrderOfApperanceAndInsertThemInTheirCorrespondingPlace = 11,
        GetCorrespondingParameters = 12,

        NonRelevant = 999
    }
}
