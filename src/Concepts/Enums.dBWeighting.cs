/*
 * dB weighting kinds as integer codes, with user slots from 21.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum dBWeighting
    {
        Unknown = 0,
        NodBWeighting = 1,
        HL = 2,
        SPL = 3,
        ABS = 4,
        CSL = 5,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
