/*
 * Records one Weber test result at a frequency: a short side code and an intensity in tenths of a
 * dB. Assigning a real side through the Side property marks the point Heard. Enabled needs both a
 * side and a non-Init status, and turning it off resets both. Display text for the side is
 * produced only for Heard points.
 */
using System;


namespace VelveNix.BusinessLogic.Concepts
{
    public class WeberPoint
    {
        #region private fields
        public const short NOAH_UNDEF_INT = -32767;
        AbstractAudiogram _parent;
        short _side = NOAH_UNDEF_INT;
        short _freq = NOAH_UNDEF_INT;
        short _intensity = NOAH_UNDEF_INT;
        AudioPointStatus _status = AudioPointStatus.Init;
        /// <summary>
        /// Defaults to WeberPoint but can be overwritten.
        /// </summary>
        AudioPointType _type = AudioPointType.WeberPoint;
        #endregion
        #region public Properties

        public WeberPoint()
        {
            this._parent = null;
        }
        public WeberPoint(AbstractAudiogram parent)
        {
            this._parent = parent;
        }
        /// <summary>
        /// Stores intensity as tenths without scaling, and leaves status at Init because the field
        /// is set directly. A point built this way is not Enabled until Side or Status is assigned.
        /// </summary>
        public WeberPoint(short freq, short intensity, short side, AbstractAudiogram parent)
        {
            this._freq = freq;
            this._intensity = intensity;
            this._side = side;
            this._parent = parent;
        }
        public short Side
        {
            get { return this._side; }
            set { 
                    this._side = value;
                    // Assigning the sentinel leaves status unchanged; use Enabled = false to clear
                    // a result.
                    if (_side != NOAH_UNDEF_INT)
                    {
                        _status = AudioPointStatus.Heard;
                    }
                }
        }
        public String SideFriendlyString
        {
            get
            {
                if (this.Status == AudioPointStatus.Heard)
                {

                    // Codes 0, 1 and 2 map to fixed labels; any other code returns the empty
                    // string.
                    switch (this._side)
                    {
                        case (short)0: return "˄";
                        case (short)1: return "AS";
                        case (short)2: return "AD";
                        default: return string.Empty;
                    }
                }
                return string.Empty;
            }
        }

        public short Intensity
        {
            get { return this._intensity; }
            set { this._intensity = value; }
        }

        public short dBLevel
        {
            // Truncates toward zero, for example 455 tenths gives 45.
            get { return Convert.ToInt16(this._intensity / 10); }

        }
        public short Frequency
        {
            get { return this._freq; }
            set { this._freq = value; }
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

        public AudioPointType Type
        {
            get { return this._type; }
            set { this._type = value; }

        }

        public AbstractAudiogram Parent
        {
            get { return this._parent; }
            set { this._parent = value; }
        }
        public bool Enabled
        {
            get { return this._side != NOAH_UNDEF_INT && (this._status != AudioPointStatus.Init); }
            set
            {
                // Setting true does nothing; enabling happens through Side or Status.
                if (value == false)
                {
                    this._side = NOAH_UNDEF_INT;
                    this._status = AudioPointStatus.Init;
                }
            }
        }

        #endregion
        #region public functions
        public void SetdBLevel(int dBLevel)
        {
            // Converts whole dB to tenths, so 45 is stored as 450.
            this._intensity = (short)(dBLevel * 10);
        }
        #endregion
    }
}
