/*
 * Gives the pure-tone maximum dB level at each frequency step for a signal output, through one
 * shared instance. CurrentMaxdBLevelPuretone maps each output to one of three eleven-entry tables
 * (air, bone or free field). Their length matches CursorClass's frequency table, so one index can
 * address both. The tables are set by the field initializers and handed out by reference.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.BusinessLogic
{
    public class InstrumentManager
    {
        static readonly InstrumentManager _instance = new InstrumentManager();

        /// <summary>
        /// Instance for InstrumentManager which is a Singleton
        /// </summary>
        public static InstrumentManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// max. Intensity:
        /// 125 - 8000 Hz
        /// Mask. Noise
        /// ORLIN 80 - 100dB
        /// Philips( 5) 80 -100
        /// WestBurg( 5) 80-100
        /// Otometrics 
        /// 
        /// AIR_Phone
        /// ORLIN 100 - (SFITEL / PressureMic)                R  L
        /// Philips 100                                       R  R
        /// WestBurg 100                                      L  L
        /// Otometrics 110                                     
        ///
        /// Bone 
        /// ORLIN 60 - 70dB
        /// WestBurg 50 - 70
        /// Philips 40 - 70(RION) / OVersikt 1966            (R  R)
        /// Otom 40 - 80
        /// </summary>
        public int[] CurrentMaxdBLevelPuretone(SignalOutput output)
        {
            // Every branch replaces this array, so its eleven zeros are never returned.
            int[] returnValues = new int[11];

            // The ear does not matter: left, right and binaural share a table, and insert phones
            // and any unlisted output use the air table. Example at index 4: BoneConductorLeft
            // gives 70 and AirConductorRight gives 110.
            switch (output)
            {
                case SignalOutput.AirConductorLeft: returnValues = _MaxdBLevelAir; break;
                case SignalOutput.AirConductorRight: returnValues = _MaxdBLevelAir; break;
                case SignalOutput.AirConductorBinaural: returnValues = _MaxdBLevelAir; break;
                case SignalOutput.BoneConductorLeft: returnValues = _MaxdBLevelBone; break;
                case SignalOutput.BoneConductorRight: returnValues = _MaxdBLevelBone; break;
                case SignalOutput.BoneConductorBinaural: returnValues = _MaxdBLevelBone; break;
                case SignalOutput.FreeFieldLeft: returnValues = _MaxdBLevelFF; break;
                case SignalOutput.FreeFieldRight: returnValues = _MaxdBLevelFF; break;
                case SignalOutput.FreeFieldBinaural: returnValues = _MaxdBLevelFF; break;
                case SignalOutput.InsertPhoneLeft: returnValues = _MaxdBLevelAir; break;
                case SignalOutput.InsertPhoneRight: returnValues = _MaxdBLevelAir; break;
                case SignalOutput.InsertPhoneBinaural: returnValues = _MaxdBLevelAir; break;
                default:
                    {
                        returnValues = _MaxdBLevelAir;
                        break;
                    }
            }
            // Returns the field itself, not a copy, so a caller that writes into it changes the
            // limit for every later call and for every output sharing that table.
            return returnValues;
        }

        /// <summary>
        /// By index: 70 at 0, 90 at 1, 110 from 2 through 8, then 100 and 90 at the top two steps.
        /// </summary>
        int[] _MaxdBLevelAir = new int[] { 70, 90, 110, 110, 110, 110, 110, 110, 110, 100, 90 };

        //Master tone
        int[] _MaxdBLevelMasking = new int[] { 60, 80, 100, 100, 100, 100, 100, 100, 100, 90, 80 };

        /// <summary>
        /// Peaks at 70 for indexes 4 to 7 and is below the air table at every index.
        /// </summary>
        int[] _MaxdBLevelBone = new int[] { 30, 40, 60, 60, 70, 70, 70, 70, 60, 50, 50 };
        int[] _MaxdBLevelFF = new int[] { 85, 90, 90, 90, 90, 90, 90, 90, 90, 90, 90 };
        /// <summary>
        /// A floor of -10 at all eleven steps.
        /// </summary>
        int[] _MindBLevelAir = new int[] { -10, -10, -10, -10, -10, -10, -10, -10, -10, -10, -10 };
    }
}
