/*
 * Signal kinds as integer codes, with user slots starting at 21.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum SignalType
    {
        Unknown = 0,
        NoSignalApplied = 1,
        PureTone = 2,
        Warble = 3,
        NarrowBandNoise = 4,
        SpeechNoise = 5,
        WhiteNoise = 6,
        PinkNoise = 7,
        AuxiliarySignal = 8,
        Microphone = 9,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
