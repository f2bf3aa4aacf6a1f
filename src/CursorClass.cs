/*
 * Holds one cursor's state: a dB level, an index into an eleven-step frequency table, an ear index
 * and four on/off flags. Outside code can raise six named events through the Raise methods. Only
 * the index is stored for frequency, and Freq and FreqFreindlyString read two parallel tables at
 * that index, so they always describe the same step. The setters store values with no checks and
 * fire no events, so a caller that changes the state and wants listeners to react must also call
 * RaiseEventUpdateCursor or another Raise method.
 */
namespace VelveNix.BusinessLogic
{
    public class CursorClass
    {
        int _dBLevel;
        int _FreqIndex = 4; //4 = 1khz
        int _earIndex;
        bool _ShowCursor;
        bool _ToneIndicatorOn;
        bool _ResponseIndicatorOn;
        bool _MouseMoveEnabled;

        /// <summary>
        /// Element i is the frequency in Hz for step i, from 125 at index 0 to 8000 at index 10,
        /// and Freq reads it at _FreqIndex.
        /// </summary>
        int[] FreqToIndexArray = new int[]{125,
                                     250,
                                     500,
                                     750,
                                     1000,
                                     1500,
                                     2000,
                                     3000,
                                     4000,
                                     6000,
                                     8000};

        /// <summary>
        /// Labels in the same order as FreqToIndexArray, so index 5 gives 1500 Hz and "1.5K". The
        /// two arrays must keep the same length and order.
        /// </summary>
        string[] _FrindlyFreqStringArray = new string[]{"125",
                                                  "250",
                                                  "500",
                                                  "750",
                                                  "1K",
                                                  "1.5K",
                                                  "2K",
                                                  "3K",
                                                  "4K",
                                                  "6K",
                                                  "8K"};

        public event System.EventHandler OnUpdateCursor;
        public event System.EventHandler RefreshPTAcontrolpanel;
        public event System.EventHandler AudioGramGui_On_Left_MouseDown;
        public event System.EventHandler AudioGramGui_On_Right_Mousedown;
        public event System.EventHandler AudioGramGui_On_Left_MouseUp;
        public event System.EventHandler AudioGramGui_On_Right_MouseUp;

        /// <summary>
        /// This method and the five other Raise methods each invoke their event with this instance
        /// as sender and EventArgs.Empty, and do nothing when no handler is attached.
        /// </summary>
        public void RaiseEvent_AudioGramGui_On_Left_MouseDown()
        {
            if (AudioGramGui_On_Left_MouseDown != null)
            {
                AudioGramGui_On_Left_MouseDown(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises AudioGramGui_On_Right_Mousedown, whose spelling differs in case from the other
        /// mouse events, so subscribers must use that exact name.
        /// </summary>
        public void RaiseEvent_AudioGramGui_On_Right_MouseDown()
        {
            if (AudioGramGui_On_Right_Mousedown != null)
            {
                AudioGramGui_On_Right_Mousedown(this, System.EventArgs.Empty);
            }
        }

        public void RaiseEvent_AudioGramGui_On_Left_MouseUp()
        {
            if (AudioGramGui_On_Left_MouseUp != null)
            {
                AudioGramGui_On_Left_MouseUp(this, System.EventArgs.Empty);
            }
        }
        public void RaiseEvent_AudioGramGui_On_Right_MouseUp()
        {
            if (AudioGramGui_On_Right_MouseUp != null)
            {
                AudioGramGui_On_Right_MouseUp(this, System.EventArgs.Empty);
            }
        }


        public void RaiseEventUpdateCursor()
        {
            if (OnUpdateCursor != null)
            {
                OnUpdateCursor(this, System.EventArgs.Empty);
            }
        }

        public void RaiseEventRefreshPTAcontrolpanel()
        {
            if (RefreshPTAcontrolpanel != null)
            {
                RefreshPTAcontrolpanel(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets index 4, the same value the field initializer gives, so a new cursor starts at 1000
        /// Hz and 0 dB. The ear index keeps its default of 0, and the four flags keep theirs of
        /// false.
        /// </summary>
        public CursorClass()
        {
            _dBLevel = 0;
            _FreqIndex = 4;
        }

        public int EarIndex
        {
            get { return _earIndex; }
            set { _earIndex = value; }
        }

        /// <summary>
        /// With index 4 this returns "1K". An index outside 0 to 10 throws IndexOutOfRangeException
        /// here and in Freq.
        /// </summary>
        public string FreqFreindlyString
        {
            get
            {
                return _FrindlyFreqStringArray[_FreqIndex];
            }
        }

        /// <summary>
        /// Stored with no range check, so a bad index shows up only when Freq or FreqFreindlyString
        /// is read.
        /// </summary>
        public int FreqIndex
        {
            get { return _FreqIndex; }
            set { _FreqIndex = value; }
        }

        /// <summary>
        /// Derived, not stored: index 8 gives 4000.
        /// </summary>
        public int Freq
        {
            get { return FreqToIndexArray[_FreqIndex]; }
        }

        /// <summary>
        /// Stored as given; this setter does not check the level against any limit table.
        /// </summary>
        public int dBLevel
        {
            get { return _dBLevel; }
            set { _dBLevel = value; }
        }

        public bool ShowCursor
        {
            get { return _ShowCursor; }
            set { _ShowCursor = value; }
        }

        public bool ToneIndicatorOn
        {
            get { return _ToneIndicatorOn; }
            set { _ToneIndicatorOn = value; }
        }

        public bool ResponseIndicatorOn
        {
            get { return _ResponseIndicatorOn; }
            set { _ResponseIndicatorOn = value; }
        }

        public bool MouseMoveEnabled
        {
            get { return _MouseMoveEnabled; }
            set { _MouseMoveEnabled = value; }
        }
    }
}
