/*
 * Describes one hearing protector: an id, a display name, a key, a type, and a fixed-size array of
 * 11 insulation values. Both constructors fill every array slot with the sentinel -32767, so unset
 * values can be told apart from real ones, including a real 0.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class EarProtection
    {
        /// <summary>
        /// Marks an integer or double value as undefined. It is used for the key and for every
        /// insulation slot until real data replaces it.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        private int _id;
        private string _name;

        private double[] _insulationValues;
        private int _keyValue;

        private EarProtectionType _type;

        /// <summary>
        /// Gives an unsaved-looking object: id -1, empty name, undefined key, and type EAR_PLUG.
        /// </summary>
        public EarProtection()
        {
            _id = -1;
            _name = string.Empty;
            _keyValue = NOAH_UNDEF_INT;
            _type = EarProtectionType.EAR_PLUG;
            // Both constructors call this, so the array is never null after construction. Only the
            // setter can replace it with an array of another length, or with null.
            InitInsulationValues();
        }

        public EarProtection(int id, string name)
        {
            _id = id;
            _name = name;
            _keyValue = NOAH_UNDEF_INT;
            _type = EarProtectionType.EAR_PLUG;
            InitInsulationValues();
        }

        /// <summary>
        /// Instance Properties
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public double[] InsulationValues
        {
            get { return _insulationValues; }
            set { _insulationValues = value; }
        }
        public int KeyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; }
        }
        public EarProtectionType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        private void InitInsulationValues()
        {
            // The size 11 is fixed here. A caller reading by index must stay within 0 to 10.
            _insulationValues = new Double[11];
            for (int i = 0; i < 11; i++)
            {
                _insulationValues[i] = NOAH_UNDEF_INT;
            }
        }
        /// <summary>
        /// Returns only the name, so list or combo-box bindings show the name. If Name is set to
        /// null, this returns null.
        /// </summary>
        public override string ToString()
        {
            return _name;
        }

    }
}
