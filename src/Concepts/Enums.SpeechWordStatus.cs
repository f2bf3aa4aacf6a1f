/*
 * Word test states; NotTested is 0, so it is the default.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum SpeechWordStatus
    {
        NotTested = 0,
        InTest = 1,
        HeardOk = 2,
        NotHeard = 3
    }
}
