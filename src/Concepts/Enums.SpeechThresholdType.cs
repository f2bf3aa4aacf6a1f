/*
 * Speech threshold kinds as integer codes, with user slots from 21.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum SpeechThresholdType
    {
        Unknown = 0,
        NotUsed = 1,
        SRT = 2,
        SDT = 3,
        SAT = 4,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
