/*
 * Holds one audiometric measurement point. Stimulus and masking levels are stored as shorts in
 * tenths of a dB, and scores in hundredths; the whole-unit getters divide these back down. Every
 * unset short field starts at NOAH_UNDEF_INT. CurveType and SignalOutput are read through the
 * parent audiogram's MeasCond, so Parent must be set before they are used. The class also gives
 * two sort orders, display text chosen by Status, and a SISI percentage worked out from hits and
 * increments.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class AudioPoint : IComparable<AudioPoint>
    {
        #region Properties

        /// <summary>
        /// Sentinel for "not set". Enabled and MaskingEnabled treat it as out of range because it
        /// is far below -101 tenths.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;
        // Determine if there is masking
        bool _maskingEnabled;

        // Save the audiopoint type
        public AudioPointType Type { get; set; }
        short _scorepoints = NOAH_UNDEF_INT;
        short _words = NOAH_UNDEF_INT;
        short _intensity1 = NOAH_UNDEF_INT;
        short _intensity2 = NOAH_UNDEF_INT; //masking in dB
        short _freq1 = NOAH_UNDEF_INT;    // Primary frequency
        short _freq2 = NOAH_UNDEF_INT;   // "Notch" frequency for Reverse Notch. 
        short _modSize = NOAH_UNDEF_INT; // modulation size in dB
        short _nofHits = NOAH_UNDEF_INT;
        short _nofIncrements = NOAH_UNDEF_INT;
        short _startTimeSec = NOAH_UNDEF_INT;
        short _endTimeSec = NOAH_UNDEF_INT;
        AudioPointStatus _status = AudioPointStatus.Init;
        bool _aided;
        
        #region Properties
        
        public AudioPoint()
        {
        }
        public AudioPoint(AbstractAudiogram parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// Levels are scaled to tenths and scorePoints to hundredths, so dBLevel 35 becomes 350 and
        /// scorePoints 80 becomes 8000. The masking level is stored only when maskingEnabled is
        /// true; otherwise _intensity2 keeps the sentinel. Convert.ToInt16 throws OverflowException
        /// if a product leaves the short range, for example scorePoints above 327.
        /// </summary>
        public AudioPoint(AbstractAudiogram parent, short dBLevel, bool maskingEnabled, short dBLevelMasking, short scorePoints, short words)
        {
            _parent = parent;
            _intensity1 = Convert.ToInt16(dBLevel * 10);
            _maskingEnabled = maskingEnabled;
            if (_maskingEnabled)
            {
                _intensity2 = Convert.ToInt16(dBLevelMasking * 10);
            }
            _scorepoints = Convert.ToInt16(scorePoints * 100);
            _words = words;
        }
        /// <summary>
        /// Comparison delegate for List.Sort. It orders by ScorePoints first and breaks ties by
        /// whole-dB level, so two points scoring 5000 at 30 and 40 dB sort 30 first.
        /// </summary>
        public static Comparison<AudioPoint> ScoreAndDbComparison = delegate (AudioPoint sp1, AudioPoint sp2)
                {
                    int returnValue = sp1.ScorePoints.CompareTo(sp2.ScorePoints); 
                    if (returnValue == 0)
                        returnValue = sp1.dBLevel.CompareTo(sp2.dBLevel);
                   
                    return returnValue;
                };
        /// <summary>
        /// Default ordering used by Sort() without a comparer, by whole-dB level.
        /// </summary>
        public int CompareTo(AudioPoint other)
        {
            int returnvalue = dBLevel.CompareTo(other.dBLevel);
            if (returnvalue == 0)
                returnvalue = dBLevel.CompareTo(other.dBLevel);
            return returnvalue;
        }
        public override string ToString()
        {
            return "freq1:" + Freq1.ToString() + ",dB Level:" + dBLevel.ToString() + ", Status:" + Status.ToString() + ",Masking:" + MaskingEnabled.ToString() + ",(" + MaskingLevel.ToString() + ")";
        }

        /// <summary>
        /// Maps Freq1 in Hz to a column index from 0 to 10. Any other value, including the unset
        /// sentinel, also returns 0, the same as 125 Hz.
        /// </summary>
        public int GetFrequencyIndex()
        {
            switch (Freq1)
            {
                case 125: return 0;
                case 250: return 1;
                case 500: return 2;
                case 750: return 3;
                case 1000: return 4;
                case 1500: return 5;
                case 2000: return 6;
                case 3000: return 7;
                case 4000: return 8;
                case 6000: return 9;
                case 8000: return 10;
                default: return 0;
            }
        }

        public short ScorePoints
        {
            get { return this._scorepoints; }
            set { this._scorepoints = value; }
        }

        /// <summary>
        /// Used in test Ranking Number which is not (with through 0 test manual) a compsite score, but always end 
        /// in the exact number of words
        /// 
        /// </summary>
        public short Words
        {
            get { return _words; }
            set { _words = value; }
        }
        public short Intensity1
        {
            get { return this._intensity1; }
            set { this._intensity1 = value; }
        }
        public short Intensity2
        {
            get { return this._intensity2; }
            set { this._intensity2 = value; }
        }
        public short dBLevel
        {
            // Integer division truncates toward zero: 355 tenths gives 35, and -55 gives -5.
            get { return Convert.ToInt16(this._intensity1 / 10); }

        }
        /// <summary>
        /// Heard shows the level, NoResponse shows it in parentheses, and DidNotTest or Init shows
        /// "--". Any other status returns the empty string.
        /// </summary>
        public String Friendly_dB_Level()
        {
            String returnvalue = "";
            if (Status == AudioPointStatus.NoResponse) returnvalue = "(" + dBLevel.ToString() + ")";
            if ((Status == AudioPointStatus.DidNotTest) || (Status == AudioPointStatus.Init)) returnvalue = "--";
            if (Status == AudioPointStatus.Heard) returnvalue = dBLevel.ToString();

            return returnvalue;
        }
        /// <summary>
        /// Write-only. It takes whole dB and stores tenths using a plain cast, not Convert.ToInt16.
        /// </summary>
        public int SetdBLevel
        {
            set { this._intensity1 = (short)(value * 10); }
        }
        /// <summary>
        /// Throws if Parent is null, because the value comes from the parent's MeasCond.
        /// </summary>
        public CurveType CurveType
        {
            get { return _parent.MeasCond.CurveType; }
        }

        public SignalOutput SignalOutput
        {
            get { return _parent.MeasCond.SignalOutput1; }
        }

        /// <summary>
        /// The getter returns whole dB, but the setter stores the value unscaled as tenths.
        /// SetMaskingDBLevel is the one that takes whole dB.
        /// </summary>
        public short MaskingLevel
        {
            get { return (Convert.ToInt16(this._intensity2 / 10)); }
            set { this._intensity2 = value; }
        }
        public int SetMaskingDBLevel
        {
            set { this._intensity2 = (short)(value * 10); }
        }
        /// <summary>
        /// Like MaskingLevel, the getter divides by 100 while the setter stores the raw value.
        /// </summary>
        public short Score
        {
            get { return Convert.ToInt16(this._scorepoints / 100); }
            set { this._scorepoints = value; }
        }
        public bool Enabled
        {
            // Enabled means the level is at least -100 tenths. Setting false resets the level to
            // the sentinel; setting true changes nothing.
            get { return this._intensity1 > -101; }
            set
            {
                if (value == false)
                    this._intensity1 = NOAH_UNDEF_INT;
            }
        }



        #region used for LOE
        public bool MaskingEnabled
        {
            get { return this._maskingEnabled; }
            set
            {
                // The flag changes only while _intensity2 is between -100 and 1200 tenths;
                // otherwise the assignment is ignored. The masking level must therefore be set
                // before masking can be switched on.
                if (_intensity2 > -101 && _intensity2 < 1201)
                    this._maskingEnabled = value;
            }
        }
        #endregion
        #region used for SISI
        public short ModSize
        {
            get { return this._modSize; }
            set { this._modSize = value; }
        }
        public short NofHits
        {
            get { return _nofHits; }
            set { this._nofHits = value; }
        }
        public short NofIncrements
        {
            get { return _nofIncrements; }
            set { this._nofIncrements = value; }
        }
        public short StartTimeSec
        {
            get { return this._startTimeSec; }
            set { this._startTimeSec = value; }
        }
        public short EndTimeSec
        {
            get { return this._endTimeSec; }
            set { this._endTimeSec = value; }

        }
        #endregion


        public short Freq1
        {
            get { return this._freq1; }
            set { this._freq1 = value; }
        }

        public short Freq2
        {
            get { return this._freq2; }
            set { this._freq2 = value; }
        }

        public AudioPointStatus Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }

        }

        /// <summary>
        /// Normative score for NormCurve
        /// NormCurve can have negative scores
        /// </summary>
        public short NormCurveScore
        {
            // Scales by 100 both ways, so negative norm scores round-trip: -5 is stored as -500
            // and read back as -5.
            get { return Convert.ToInt16(this._scorepoints / 100); }
            set { this._scorepoints = Convert.ToInt16(value * 100); }
        }
        public bool Aided
        {
            get { return this._aided; }
            set { this._aided = value; }
        }

        public int SISIPercent
        {
            get
            {
                // For example, 7 hits out of 15 increments gives 46.67, which Convert.ToInt16
                // rounds to 47. A result of 0/0 is NaN and yields 0. Hits with zero increments
                // give infinity, which makes Convert.ToInt16 throw. Both fields still at the
                // sentinel give 100.
                double percent = ((double)_nofHits / (double)_nofIncrements) * 100.0;
                short value = 0;
                if (!double.IsNaN(percent)) value = Convert.ToInt16(percent);

                return value;
            }
        }

        AbstractAudiogram _parent;

        #endregion
        #endregion
        public AbstractAudiogram Parent { get { return this._parent; } set { this._parent = value; } }


    }
}
