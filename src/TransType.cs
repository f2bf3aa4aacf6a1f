/*
 * Declares transducer type codes and the ordered set of view states.
 */
#region NameSpaces...


#endregion

namespace VelveNix.BusinessLogic
{
   public enum TransType
    {
        Unknown = 0,
        NoTransducerType = 1,
        TDH39 = 2,
        HDA200 = 3,
        EARTONE3A = 4,
        DT48 = 5,
        TDH49 = 6,
        B71 = 7,
        B72 = 8,
        Beoton = 9,
        Holmberg = 10,
        /// <summary>
        /// Codes 21 to 25 reuse the range that other enums here keep for user entries.
        /// </summary>
        DD45 = 21,
        Useer = 22,
        GNO_Insert = 23,
        TDH_39_Peltor = 24,
        Type_DD45_Peltor = 25,

        /// <summary>
        /// Values 40 to 44 form a separate block that follows a gap after 25.
        /// </summary>
        BerringerMS16 = 40,
        EdifierMP210 = 41,
        Edifier_R980T = 42,
        Teufel_B20Mk2 = 43,

        UnknownSpeaker = 44,

        /// <summary>
        /// A further block starts at 50, after a gap following 44.
        /// </summary>
        N71 = 50,
        NB71 = 51,

        HDA280 = 52
    }

    /// <summary>
    /// Only internet has an explicit value; each later member takes the next integer, up to dev at
    /// 9.
    /// </summary>
    public enum ViewState
    {
        internet = 0,
        browserCheck,
        usbConnected,
        login,
        intro,
        inputform,
        preTest,
        autotest,
        result,
        dev
    }
}
