/*
 * Each member's value equals the number in its name, and Unknown is -1, so the default 0 reads as
 * SN0.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum SignalNoiseRatio
    {
        SN25 = 25,
        SN20 = 20,
        SN15 = 15,
        SN10 = 10,
        SN5 = 5,
        SN0 = 0,
        Unknown = -1
    }
}
