/*
 * Holds, in one shared instance, the transducers assigned to six output slots and the tympanometer
 * probe; each is a plain reference that stays null until set. The nested Angle class models a
 * free-field angle whose enum, index and label either setter keeps in step, and it owns a list of
 * probe entries looked up by index. Transducer and TympProbe_Class are simple index-and-name
 * records. Transducer also carries a RETSPL_1000 value stored in tenths.
 */
namespace VelveNix.BusinessLogic
{
    public class TransducerManager
    {
        Angle.Transducer _Headphone1;
        Angle.Transducer _Headphone2;
        Angle.Transducer _Bone;
        Angle.Transducer _FF_speaker1;
        Angle.Transducer _ProbeSpeaker;
        Angle.Transducer _Contralateral;

        Angle.TympProbe_Class _TympProbe;

        /// <summary>
        /// No constructor is declared, so every slot starts null; a transducer must be assigned
        /// before its Name or Index is read.
        /// </summary>
        static readonly TransducerManager _instance = new TransducerManager();


        /// <summary>
        /// Instance for the TransducerManager which is a Singleton
        /// </summary>
        public static TransducerManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        public Angle.Transducer Headphone1
        {
            get { return _Headphone1; }
            set { _Headphone1 = value; }
        }

        public Angle.Transducer Headphone2
        {
            get { return _Headphone2; }
            set { _Headphone2 = value; }
        }

        public Angle.Transducer Bone
        {
            get { return _Bone; }
            set { _Bone = value; }
        }

        public Angle.Transducer FF_speaker1
        {
            get { return _FF_speaker1; }
            set { _FF_speaker1 = value; }
        }

        public Angle.Transducer ProbeSpeaker
        {
            get { return _ProbeSpeaker; }
            set { _ProbeSpeaker = value; }
        }

        public Angle.Transducer Contralateral
        {
            get { return _Contralateral; }
            set { _Contralateral = value; }
        }

        public Angle.TympProbe_Class TympProbe
        {
            get { return _TympProbe; }
            set { _TympProbe = value; }
        }


        public enum enumFreeFieldAngle
        {
            Angle_0_Degrees,
            Angle_45_Degrees,
            Angle_90_Degrees
        }

        /// <summary>
        /// Each Angle instance has its own angle state and its own probe list, so probes set up on
        /// one instance are not visible from another.
        /// </summary>
        public class Angle
        {
            public class Transducer
            {
                private int _index;
                private string _name;

                private int _RETSPL_1000;

                public int RETSPL_1000
                {
                    get
                    {
                        return _RETSPL_1000;
                    }
                    set
                    {
                        _RETSPL_1000 = value;
                    }
                }

                /// <summary>
                /// Divides the stored tenths by ten: 75 gives "7.5dB" and 70 gives "7dB". The
                /// current culture formats the number, so some cultures show a comma instead of a
                /// point.
                /// </summary>
                public string RETSPL_1000_FriendlyString
                {
                    get
                    {
                        return
                            (_RETSPL_1000 / 10f).ToString() + "dB";
                    }
                }

                //influenced by when the tone delivery was adjusted in the past
                public int Index
                {
                    get { return _index; }
                    set { _index = value; }
                }

                public string Name
                {
                    get { return _name; }
                    set { _name = value; }
                }

                /// <summary>
                /// Index 0 and name "Unknown", the same pair as the first probe entry
                /// Init_Tympprobes adds.
                /// </summary>
                public Transducer()
                {
                    _index = 0;
                    _name = "Unknown";
                }

                public Transducer(int index, string name)
                {
                    _index = index;
                    _name = name;
                }
            }

            private enumFreeFieldAngle _enum;

            /// <summary>
            /// Each of the three enum values sets its matching index and label. A value outside the
            /// enum, possible through a cast, leaves index and label as they were.
            /// </summary>
            public enumFreeFieldAngle Enum
            {
                get
                {
                    return _enum;
                }
                set
                {
                    _enum = value;
                    if (_enum == enumFreeFieldAngle.Angle_0_Degrees)
                    {
                        _index = 0;
                        _friendly_name = "0°";
                    }
                    if (_enum == enumFreeFieldAngle.Angle_45_Degrees)
                    {
                        _index = 1;
                        _friendly_name = "45°";
                    }
                    if (_enum == enumFreeFieldAngle.Angle_90_Degrees)
                    {
                        _index = 2;
                        _friendly_name = "90°";
                    }
                }
            }
            /// <summary>
            /// Until a setter runs, _index is 0 and _enum defaults to Angle_0_Degrees, but
            /// _friendly_name is null.
            /// </summary>
            private int _index;
            private string _friendly_name;
            private int _RETSPL_1000;

            //influenced by when the tone delivery was adjusted in the past
            public int Index
            {
                get { return _index; }
                // Example: Index = 1 sets label "45°" and Angle_45_Degrees. Any other number than
                // 0, 1 or 2 is still stored, while label and enum keep their old values, so Index
                // and Enum then disagree.
                set {
                    _index = value;
                    switch (value)
                    {
                        case 0:
                            _friendly_name = "0°";
                            this._enum = enumFreeFieldAngle.Angle_0_Degrees;
                            break;
                        case 1:
                            _friendly_name = "45°";
                            this._enum = enumFreeFieldAngle.Angle_45_Degrees;
                            break;
                        case 2:
                            _friendly_name = "90°";
                            this._enum = enumFreeFieldAngle.Angle_90_Degrees;
                            break;
                        default:
                            break;
                    }
                }
            }

            //Tympanometer
            System.Collections.Generic.List<TympProbe_Class> tympProbelist = new System.Collections.Generic.List<TympProbe_Class>();

            public class TympProbe_Class
            {
                private int _index;
                private string _name;

                public int Index
                {
                    get { return _index; }
                    set { _index = value; }
                }

                public string Name
                {
                    get { return _name; }
                    set { _name = value; }
                }

                public TympProbe_Class()
                {
                    _index = 0;
                    _name = "Unknown";
                }

                public TympProbe_Class(int index, string name)
                {
                    _index = index;
                    _name = name;
                }
            }

            /// <summary>
            /// The four ProbeType properties look up fixed indexes 0 to 3 and return null until
            /// Init_Tympprobes has filled the list.
            /// </summary>
            public TympProbe_Class ProbeType_Unknown
            {
                get { return GetTympProbe(0); }
            }

            public TympProbe_Class ProbeType_OP1
            {
                get { return GetTympProbe(1); }
            }

            public TympProbe_Class ProbeType_OP2
            {
                get { return GetTympProbe(2); }
            }

            public TympProbe_Class ProbeType_OP3
            {
                get { return GetTympProbe(3); }
            }

            /// <summary>
            /// Adds four entries on every call, so a second call makes duplicates; lookups still
            /// return the first entry with each index.
            /// </summary>
            public void Init_Tympprobes()
            {
                TympProbe_Class _foo;
                _foo = new TympProbe_Class(0, "Unknown");
                tympProbelist.Add(_foo);

                _foo = new TympProbe_Class(1, "OP1");
                tympProbelist.Add(_foo);

                _foo = new TympProbe_Class(2, "OP2");
                tympProbelist.Add(_foo);

                _foo = new TympProbe_Class(3, "OP3");
                tympProbelist.Add(_foo);
            }

            /// <summary>
            /// Linear search for the first probe whose Index matches, or null if none does. After
            /// initialization, GetTympProbe(2) returns the "OP2" entry.
            /// </summary>
            public TympProbe_Class GetTympProbe(int _index)
            {
                foreach (TympProbe_Class item in tympProbelist)
                {
                    if (_index == item.Index) return item;
                }
                return null;
            }
        }
    }
}
