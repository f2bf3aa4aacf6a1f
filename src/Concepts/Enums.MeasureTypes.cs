/*
 * Session kinds; None is 4, so a default 0 matches no member.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum MeasureTypes
    {
        AudioSession=1,
        ImpedanceSession=2,
        SpeechSession=3,
        None=4
    }
}
