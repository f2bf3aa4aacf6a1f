/*
 * Ways of presenting a signal, as integer codes.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum PresentType
    {
        Unknown = 0,
        NoPresentationType = 1,
        Continuous = 2,
        PulsedPresentation = 3,
        Alternating = 4,
        AmplitudeModulated = 5,
        StepwiseFrequencyModulated = 6,
        Impulse = 7,
        SiSiSignal = 8,
        /// <summary>
        /// User slots begin at 21, so values 9 to 20 are unused.
        /// </summary>
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
