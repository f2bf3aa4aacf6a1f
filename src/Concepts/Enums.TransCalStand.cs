/*
 * Calibration standards as integer codes; each one is followed by its _FFEQ variant at the next
 * value.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic.Concepts
{
    public enum TransCalStand
    { Unknown = 0,
        NoTransducerCalibrationStandard = 1,
        ISO389 = 2,
        ISO389_FFEQ = 3,
        ISO7566 = 4,
        ISO7566_FFEQ = 5,
        ISO8798 = 6,
        ISO8798_FFEQ = 7,
        ISO226 = 8,
        ISO226_FFEQ = 9,
        ANSIS36 = 10,
        ANSIS36_FFEQ = 11,
        User1 = 21,
        User2 = 22,
        User3 = 23
    }
}
