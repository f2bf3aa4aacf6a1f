/*
 * Signal outputs as integer codes, grouped by transducer with left, right and binaural entries.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum SignalOutput
    {
        Unknown = 0,
        NoSignalOutput = 1,
        AirConductorLeft = 2,
        AirConductorRight = 3,
        AirConductorBinaural = 4,
        BoneConductorLeft = 5,
        BoneConductorRight = 6,
        BoneConductorBinaural = 7,
        FreeFieldLeft = 8,
        FreeFieldRight = 9,
        FreeFieldBinaural = 10,
        InsertPhoneLeft = 11,
        InsertPhoneRight = 12,
        InsertPhoneBinaural = 13,
        /// <summary>
        /// TympPrope takes the first user slot, value 21.
        /// </summary>
        TympPrope = 21,
        User2 = 22,
        User3 = 23,

        /// <summary>
        /// BoneWeber continues past the user slots at 24.
        /// </summary>
        BoneWeber = 24,
    }
}
