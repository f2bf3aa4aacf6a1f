/*
 * Holds one audiometric session: fixed-size arrays of tone, MCL, UCL, speech, SISI, decay and
 * other audiogram slots, QuickSIN tests and a Weber audiogram, plus cursor and signal-output state
 * used while testing. Callers claim slots through CreatePureToneAudiogram or
 * CreateSpeechAudiogram, find them again with the Get... lookups, and raise the change events so
 * listeners redraw. EncodeData packs every slot in a fixed order into the _data blob, and the text
 * fields, QuickSIN, Weber and speech-material data into _privateData. ParseData reads both back in
 * that same order, so the two methods must change together. Speech helpers derive 50% thresholds
 * and percentage strings from speech curves.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// Derives from Measure, whose constructor receives MeasureTypes.AudioSession. ID, DateAndTime,
    /// InstrumentType, TestMethod, Notes and the other instrument and note strings used below are
    /// not declared in this class.
    /// </summary>
    public class AudioSession: Measure
    {

        #region Variables

        /// <summary>
        /// Cached flags. The Has...Data methods and ParseData set the speech, dual-speech, QuickSIN
        /// and Weber flags as side effects. ParseData also stores the OnlySpeech result in
        /// _onlySpeech, and _parseOldSpeechObj, when set, makes ParseData skip the tone section of
        /// _data.
        /// </summary>
        bool _onlySpeech;
        bool _hasSpeechData;
        bool _hasDualSpeechData;
        bool _hasQuickSINData;
        bool _hasWeberData;
        bool _hasSaskiaData;
        bool _parseOldSpeechObj;
        int _earIndex;

        // Fields
        private int _cursor_dB;
        private int _cursor_dB_Speech;
        private bool _showCursor_dB;
        private bool _showCursor_Score;
        private bool _showTableCursor;
        private bool _masking;
        private int _noOfCorrectWords;
        private int _cursorScore;
        private int _cursor_masking_dB;
        private int _cursor_masking_dB_index;
        private int _speechtestindex;
        private string _CurrentSpeechtestShortName; //The Name of the Speech Material to collect with @ as separator
        private bool _hasSisiTest;

        /// <summary>
        /// Marks an undefined short value. A QuickSIN test whose EarIndex equals it counts as empty
        /// and is dropped when encoding and parsing. GetUCL and GetMCL put it into Intensity1 of
        /// the placeholder point they return when nothing is found.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        /// <summary>
        /// OnAudioSessionChanged carries a left/right index, which is -1 when raised by the
        /// parameterless RaiseOnChangedEvent. The other three events are raised by
        /// RaiseOnAudioSessionLayoutChangedEvent, by the PatientResponse setter through
        /// RaiseOnSpeechSessionUSBevent, and by RaiseOnQuickSINTestChangedEvent.
        /// </summary>
        public event EventHandler<AudioSessionChangedEventArgs> OnAudioSessionChanged;
        public event EventHandler OnAudioSessionLayoutChange;
        public event EventHandler OnAudioSessionResponseChange;
        public event EventHandler OnQuickSINTestChanged;

        // Member variables.
        private SignalOutput _signalOutputPureTone = SignalOutput.NoSignalOutput;
        private SignalOutput _signalOutputSpeech = SignalOutput.NoSignalOutput;
        private SignalType _signalInputSpeech = SignalType.NoSignalApplied;
        private CurveType _curveTypePureTone = CurveType.HL_UnAided;
        private CurveType _curveTypeSpeech = CurveType.WR1_UnAided;

        /// <summary>
        /// These values and the two present types below are only stored and returned through their
        /// properties. The measurement conditions set by the Create methods use their own fixed
        /// values instead.
        /// </summary>
        private short _signalType1 = 2;
        private short _signalType2 = 1;

        /// <summary>
        /// InitObjects fills three of the four entries with the air left, right and binaural
        /// audiograms claimed from _pureToneAudiogramTests. Index 3 stays null unless a caller sets
        /// it, and ClearCurrentAudiogram only touches entries 0 to 2.
        /// </summary>
        private PureToneAudiogram[] _currentAudiogram = new PureToneAudiogram[4];
        private SpeechAudiogram[] _currentSpeechAudiogram = new SpeechAudiogram[3];
        private bool _hasToneAudiogram;

        private short _presentType1 = 2; // Old Present
        private short _presentType2 = 2; // Old Duration
        /// <summary>
        /// ParseData reads the tone section of this blob only when it is at least 36128 bytes long.
        /// EncodeData replaces the whole array with a newly sized one on every call.
        /// </summary>
        private byte[] _data = new byte[36128];// 32768b for the audiograms,
                                               // 404b for the remaining audiograms
                                               // 404b for the remaining speech audiograms
                                               // 8b for the time differential
        private byte[] _privateData = new byte[47120];
        // 100b for the testmethod(wchar) //100b for department(wchar) //100b for firm/school(wchar) //1000b for the note(wchar)
        //11872b for the quicksintests (11872 = (short + short + (10 * wchar) + (320 * wchar) + (20 * (10 * wchar) + (20 * (short + (6 * short)* (20 * wchar)))
        //186b for the weber test (2*88 (wchar) + 2 * 5 (short))
        //392 = 20 * 12 * 2 * 4 (= 20 speechtestpresentations * 12 speechtestlists * the friendlyname of the speechtest * 2 bytes per char * (4 = bytesize of the friendlname needed to prevent wronging parsing another item))

        private System.Collections.ArrayList _dataObjects = new ArrayList(); // contains AudiometricTestArray objects
        /// <summary>
        /// The slot count of every array below fixes the blob layout. EncodeData writes each slot
        /// of each array in turn, and ParseData reads the same number of slots back, so changing a
        /// length shifts every later field in _data.
        /// </summary>
        private PureToneAudiogram[] _pureToneAudiogramTests = new PureToneAudiogram[18]; // Up To 18 PureToneAudiogram objects 
        private PureToneAudiogram[] _MCLAudiogramTests = new PureToneAudiogram[6]; // Up To 6 PureToneAudiogram objects 
        private PureToneAudiogram[] _UCLAudiogramTests = new PureToneAudiogram[6]; // Up To 6 PureToneAudiogram objects 
        private PureToneAudiogram[] _ABLBAudiogramTests = new PureToneAudiogram[1]; //Up To 1 PureToneAudiogram object 
        private PureToneAudiogram[] _StengerAudiogramTests = new PureToneAudiogram[1]; //Up To 1 PureToneAudiogram object 
        private DLAudiogram[] _DLIAudiogramTests = new DLAudiogram[2]; // U to 2 DLAudiogram objects
        private DLAudiogram[] _DLFAudiogramTests = new DLAudiogram[2]; // U to 2 DLAudiogram objects      
        private DecayAudiogram[] _DecayAudiogramTests = new DecayAudiogram[2]; //Up to 2 Decay Audiograms
        /// <summary>
        /// The four speech arrays must keep exactly 12 slots. EncodeSpeechMaterial and
        /// ParseSpeechMaterial index slots 0 to 11 and reserve 24 characters per array.
        /// </summary>
        private SpeechAudiogram[] _WR1 = new SpeechAudiogram[12]; //Up to 12 SpeechAudiograms objects
        private SpeechAudiogram[] _WR2 = new SpeechAudiogram[12]; // Up to 12 SpeechAudiograms objects
        private SpeechAudiogram[] _MCL = new SpeechAudiogram[12]; //Up to 12 SpeechAudiograms objects
        private SpeechAudiogram[] _UCL = new SpeechAudiogram[12]; // Up to 12 SpeechAudiograms objects
        private SISIAudiogram[] _SISIAudiogramTests = new SISIAudiogram[2]; // Up To 2 SISIAudiogram objects
        /// <summary>
        /// Created once and not replaced anywhere in this class. Its curve is written at the end of
        /// _privateData after the QuickSIN data, and is read back only from blobs long enough to
        /// hold it.
        /// </summary>
        private WeberAudiogram _weberAudiogram = new WeberAudiogram();

        /// <summary>
        /// EncodeToneMeasurementNotes writes both notes objects into _data. ParseData skips that
        /// region, so these objects are not refilled from a parsed blob.
        /// </summary>
        private NoahMeasurementNotes _toneMeasurementNotes = new NoahMeasurementNotes();
        private NoahMeasurementNotes _speechNotes = new NoahMeasurementNotes();

        private ToneAvgCalcValues _toneAvgCalcValues = new ToneAvgCalcValues();

        /// <summary>
        /// Starts at -1 and is only stored and returned through ToneAudiogramID.
        /// </summary>
        private int toneAudiogramID = -1;
        private bool _aided;
        private object[] _categories = new object[10];

        /// <summary>
        /// Holds only defined tests after encoding or parsing, because both remove entries whose
        /// EarIndex is NOAH_UNDEF_INT. At most 20 tests fit into the blob.
        /// </summary>
        private List<QuickSINTest> _quickSINTests = new List<QuickSINTest>();

        #endregion Variables

        #region Properties

        /// <summary>
        /// Ability to be able to parse the user's Audiogram (audiometric test session)
        /// If this property has not been set in the user's session, as in a Speech audiometric
        /// test session, ignore Tone Audiogram.
        /// </summary>
        public bool HasToneAudiogram
        {
            get
            {
                return _hasToneAudiogram;
            }
            set
            {
                _hasToneAudiogram = value;
            }
        }

        public SpeechAudiogram[] WR1
        {
            get { return _WR1; }
            set { _WR1 = value; }
        }

        public SpeechAudiogram[] WR2
        {
            get { return _WR2; }
            set { _WR2 = value; }
        }

        public SpeechAudiogram[] MCL
        {
            get { return _MCL; }
            set { _MCL = value; }
        }

        public SpeechAudiogram[] UCL
        {
            get { return _UCL; }
            set { _UCL = value; }
        }

        public SignalType SignalInputSpeech
        {
            get
            {
                return _signalInputSpeech;
            }
            set
            {
                _signalInputSpeech = value;
            }
        }

        public int SpeechTestIndex
        {
            get
            {
                return _speechtestindex;
            }
            set
            {
                _speechtestindex = value;
            }
        }

        public string CurrentSpeechtestShortName
        {
            get
            {
                return _CurrentSpeechtestShortName;
            }
            set
            {
                _CurrentSpeechtestShortName = value;
            }
        }

        public int CursorScore
        {
            get
            {
                return _cursorScore;
            }
            set
            {
                _cursorScore = value;
            }
        }

        public int Cursor_DB
        {
            get { return _cursor_dB; }
            set 
            {
                // The stored value is clamped to -10..100, so setting 120 stores 100 and setting
                // -15 stores -10. The field is written nowhere else, so the getter stays within
                // that range.
                _cursor_dB = value; 
                if(_cursor_dB > 100)
                {
                    _cursor_dB = 100;
                }
                if(_cursor_dB < -10)
                {
                    _cursor_dB = -10;
                }
            }
        }

        public int NoOfCorrectWords
        {
            get
            {
                return _noOfCorrectWords;
            }
            set
            {
                _noOfCorrectWords = value;
            }
        }

        public int Cursor_masking_dB
        {
            get
            {
                return _cursor_masking_dB;
            }
            set
            {
                // Negative levels become 0. The upper limit then depends on _signalOutputSpeech:
                // air and insert-phone outputs use MaxdBLevelSpeechAir, free-field outputs use
                // MaxdBLevelSpeechFF, and any other output has no upper limit. The index is the
                // level divided by 5 with integer division, so 37 dB gives index 7, and index 7
                // maps back to 35 dB.
                _cursor_masking_dB = value;
                if (_cursor_masking_dB < 0)
                {
                    _cursor_masking_dB = 0;
                }
                switch (_signalOutputSpeech)
                {
                    case SignalOutput.AirConductorLeft:
                    case SignalOutput.AirConductorRight:
                    case SignalOutput.AirConductorBinaural:
                        if (_cursor_masking_dB > UserSettingsManager.GetInstance.MaxdBLevelSpeechAir) { _cursor_masking_dB = UserSettingsManager.GetInstance.MaxdBLevelSpeechAir; }
                        break;
                    case SignalOutput.FreeFieldLeft:
                    case SignalOutput.FreeFieldRight:
                    case SignalOutput.FreeFieldBinaural:
                        if (_cursor_masking_dB > UserSettingsManager.GetInstance.MaxdBLevelSpeechFF) { _cursor_masking_dB = UserSettingsManager.GetInstance.MaxdBLevelSpeechFF; }
                        break;
                    case SignalOutput.InsertPhoneLeft:
                    case SignalOutput.InsertPhoneRight:
                    case SignalOutput.InsertPhoneBinaural:
                        if (_cursor_masking_dB > UserSettingsManager.GetInstance.MaxdBLevelSpeechAir) { _cursor_masking_dB = UserSettingsManager.GetInstance.MaxdBLevelSpeechAir; }
                        break;
                }
                if (_cursor_masking_dB == 0)
                {
                    _cursor_masking_dB_index = 0;
                }
                else
                {
                    _cursor_masking_dB_index = _cursor_masking_dB / 5;
                }
            }
        }

        public int Cursor_masking_dB_index
        {
            get
            {
                return _cursor_masking_dB_index;
            }
            set
            {
                // Setting the index writes the level as index * 5, without the clamping done by
                // Cursor_masking_dB; for example, index 4 gives 20 dB.
                _cursor_masking_dB_index = value;
                _cursor_masking_dB = _cursor_masking_dB_index * 5;
            }
        }

        public bool Masking
        {
            get
            {
                return _masking;
            }
            set
            {
                _masking = value;
            }
        }

        public int EarIndex
        {
            get
            {
                return _earIndex;
            }
            set
            {
                _earIndex = value;
            }
        }

        public bool showCursor_dB
        {
            get { return _showCursor_dB; }
            set { _showCursor_dB = value; }
        }

        public bool ShowCursor_Score
        {
            get { return _showCursor_Score; }
            set { _showCursor_Score = value; }
        }

        public bool ShowTableCursor
        {
            get { return _showTableCursor; }
            set { _showTableCursor = value; }
        }

        public bool Aided
        {
            get
            {
                return _aided;
            }
            set
            {
                _aided = value;
            }
        }
        
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// True only for the one-sided air, bone, free-field and insert-phone values of
        /// SignalOutputPureTone; binaural and any other output give false. ClearCurrentAudiogram
        /// uses it to decide whether to reset entries 0 and 1.
        /// </summary>
        public bool SignalOutputLeftRight
        {
            get
            {
                bool rv = false;
                switch (SignalOutputPureTone)
                {
                    case SignalOutput.AirConductorLeft:
                    case SignalOutput.AirConductorRight:
                    case SignalOutput.BoneConductorLeft:
                    case SignalOutput.BoneConductorRight:
                    case SignalOutput.FreeFieldLeft:
                    case SignalOutput.FreeFieldRight:
                    case SignalOutput.InsertPhoneLeft:
                    case SignalOutput.InsertPhoneRight:
                        rv = true;
                        break;
                    default:
                        rv = false;
                        break;
                }
                return rv;
            }
            // Gets whether or not AudiometricTestSession = SignalOutput.AirConductorLeft,
            // SignalOutput.AirConductorRight, SignalOutput.BoneConductorLeft,
            // SignalOutput.BoneConductorRight, SignalOutput.FreeFieldLeft or SignalOutput.FreeFieldRight
        }

        /// <summary>
        /// Unlike SignalOutputLeftRight, this also counts the binaural bone output.
        /// </summary>
        public bool SignalOutputBone
        {

            get
            {
                bool rv = false;
                switch (SignalOutputPureTone)
                {
                    case SignalOutput.BoneConductorLeft:
                    case SignalOutput.BoneConductorRight:
                    case SignalOutput.BoneConductorBinaural:
                        rv = true;
                        break;
                    default:
                        rv = false;
                        break;
                }
                 return rv;
            }
        }

        /// <summary>
        /// Covers the binaural variant of each of the four transducer kinds; ClearCurrentAudiogram
        /// uses it to decide whether to reset entry 2.
        /// </summary>
        public bool SignalOutputBinaural
        {

            get
            {
                bool rv = false;
                switch (SignalOutputPureTone)
                {
                    case SignalOutput.AirConductorBinaural:
                    case SignalOutput.BoneConductorBinaural:
                    case SignalOutput.FreeFieldBinaural:
                    case SignalOutput.InsertPhoneBinaural:
                        rv = true;
                        break;
                    default:
                        rv = false;
                        break;
                }
                return rv;
            }
        }

        public SISIAudiogram[] SisiTest
        {
            get { return _SISIAudiogramTests; }
            set { _SISIAudiogramTests = value; }
        }

        public bool HasSisiTest
        {
            get
            {
                // True when either of the two SISI slots exists and reports data; slots beyond
                // index 1 are not examined.
                if ((_SISIAudiogramTests[0] != null && _SISIAudiogramTests[0].HasData) || (_SISIAudiogramTests[1] != null && _SISIAudiogramTests[1].HasData))
                {
                    return true;
                }
                return false;
            }
        }
        
        public bool HasEarProtectionData
        {
            get
            {
                // Scans all tone slots for a User1 or User2 curve type, whether or not the slot
                // holds data. InitObjects sets every slot to HL_UnAided, so only a slot later
                // bound to a User curve matches.
                foreach (PureToneAudiogram audiogramTest in _pureToneAudiogramTests)
                {
                    if (audiogramTest.MeasCond.CurveType == CurveType.User1 || audiogramTest.MeasCond.CurveType == CurveType.User2) { return true; }
                }
                return false;
            }
            // Gets whether or not AudiologyFileObject contains any audiograms of type 
            // PureToneAudiogram that has the MeasurementConditions.CurveType = CurveType.User1 or 
            // CurveType.User2
        }



        public object[] Categories
        {
            get { return _categories; }
            set { _categories = value; }
        }

        public List<AudioSession> ChildSpeechAudiograms
        {
            get { return _childSpeechAudiograms; }
            set { _childSpeechAudiograms = value; }
        }
        /// <summary>
        /// Starts as null and is only set through ChildSpeechAudiograms.
        /// </summary>
        protected List<AudioSession> _childSpeechAudiograms;

        public short SignalType1
        {
            get
            {
                return _signalType1;
            }
            set
            {
                _signalType1 = value;
            }
        }

        public short SignalType2
        {
            get
            {
                return _signalType2;
            }
            set
            {
                _signalType2 = value;
            }
        }

        public short PresentType1
        {
            get { return _presentType1; }
            set { _presentType1 = value; }
        }

        public short PresentType2
        {
            get { return _presentType2; }
            set { _presentType2 = value; }
        }

        public ArrayList DataObjects
        {
            get { return _dataObjects; }
            set { _dataObjects = value; }
        }

        public PureToneAudiogram[] PureToneAudiogramTests
        {
            get { return _pureToneAudiogramTests; }
            set { _pureToneAudiogramTests = value; }
        }

        public PureToneAudiogram[] MCLAudiogramTests
        {
            get { return _MCLAudiogramTests; }
            set { _MCLAudiogramTests = value; }
        }

        public PureToneAudiogram[] UCLAudiogramTests
        {
            get { return _UCLAudiogramTests; }
            set { _UCLAudiogramTests = value; }
        }

        public SignalOutput SignalOutputPureTone
        {
            get { return _signalOutputPureTone; }
            set { _signalOutputPureTone = value; }
        }

       public SignalOutput SignalOutputSpeech
        {
            get { return _signalOutputSpeech; }
            set { _signalOutputSpeech = value; }
        }
        

        public CurveType CurveTypePureTone
        {
            get { return _curveTypePureTone; }
            set { _curveTypePureTone = value; }
        }

        public CurveType CurveTypeSpeech
        {
            get { return _curveTypeSpeech; }
            set { _curveTypeSpeech = value; }
            
        }

        public SISIAudiogram[] SISIAudiogramTests
        {
            get { return _SISIAudiogramTests; }
            set { _SISIAudiogramTests = value; }
        }

        
        public bool OnlySpeechProp
        {
            get { return _onlySpeech; }
            set { _onlySpeech = value; }
        }

        public bool OnlyParseOldSpeechSession
        {
            get { return _parseOldSpeechObj; }
            set { _parseOldSpeechObj = value; }
        }
        
        public int ToneAudiogramID
        {
            get
            {
                return toneAudiogramID;
            }
            set
            {
                toneAudiogramID = value;
            }
        }
        public bool HasSpeechDataProp
        {
            get
            {
                return _hasSpeechData;
            }
            set
            {
                _hasSpeechData = value;
            }
          
        }
        public bool HasDualSpeechDataProp
        {
            get
            {
                return _hasDualSpeechData;
            }
            set
            {
                _hasDualSpeechData = value;
            }
        }

        public bool HasWeberDataProp
        {
            get
            {
                return _hasWeberData;
            }
            set
            {
                _hasWeberData = value;
            }
        }

        public bool HasQuickSINDataProp
        {
            get
            {
                return _hasQuickSINData;
            }
            set
            {
                _hasQuickSINData = value;
            }
        }

        public bool HasSaskiaDataProp
        {
            get
            {
                return _hasSaskiaData;
            }
            set
            {
                _hasSaskiaData = value;
            }
        }

        public byte[] PrivateData
        {
            set
            {
                _privateData = value;
            }
            get
            {
               return _privateData;
            }
        }

        public PureToneAudiogram[] ABLBAudiogramTests
        {
            get { return _ABLBAudiogramTests; }
            set { _ABLBAudiogramTests = value; }
        }

        public PureToneAudiogram[] StengerAudiogramTests
        {
            get { return _StengerAudiogramTests; }
            set { _StengerAudiogramTests = value; }
        }
        public DLAudiogram[] DLIAudiogramTests
        {
            get { return _DLIAudiogramTests; }
            set { _DLIAudiogramTests = value; }
        }

        public DLAudiogram[] DLFAudiogramTests
        {
            get { return _DLFAudiogramTests; }
            set { _DLFAudiogramTests = value; }
        }
        
        public DecayAudiogram[] DecayAudiogramTests
        {
            get { return _DecayAudiogramTests; }
            set { _DecayAudiogramTests = value; }
        }

        public ToneAvgCalcValues ToneAvgCalcValues
        {
            get { return _toneAvgCalcValues; }
            set { _toneAvgCalcValues = value; }
        }
        #endregion Properties

        #region Constructors and Destructors
            
        /// <summary>
        /// Both constructors run InitCategories, which has an empty body, and then InitObjects. As
        /// a result, every slot array is fully populated before the instance is used.
        /// </summary>
        public AudioSession()
            : base(MeasureTypes.AudioSession)
        {
            
            InitCategories();
            InitObjects();
        }

        public AudioSession(int ID)
            : base(ID, MeasureTypes.AudioSession)
        {
            InitCategories();
            InitObjects();
        }

        public void ClearCurrentAudiogram()
        {
            // Resets curve points 0 to 10 to DidNotTest and disables them. For a one-sided
            // pure-tone output it resets entries 0 and 1, for a binaural output entry 2, and for
            // any other output none. The change event is raised with -1 in every case, even when
            // nothing was reset.
            if(SignalOutputLeftRight)
            {
                for (int i = 0; i <= 10; i++)
                {
                    CurrentAudiogram[0].Curve[i].Status = AudioPointStatus.DidNotTest;
                    CurrentAudiogram[0].Curve[i].Enabled = false;
                    CurrentAudiogram[1].Curve[i].Status = AudioPointStatus.DidNotTest;
                    CurrentAudiogram[1].Curve[i].Enabled = false;
                    
                }
            }
            if(SignalOutputBinaural)
            {
                for (int i = 0; i <= 10; i++)
                {
                    CurrentAudiogram[2].Curve[i].Status = AudioPointStatus.DidNotTest;
                    CurrentAudiogram[2].Curve[i].Enabled = false;
                }
            }
            RaiseOnChangedEvent();
        }

        #endregion Constructors and Destructors

        #region AudiometricTest subclasses instantiated on construction
        /// <summary>
        /// The getter hands out the field itself. Entries 0 to 2 are the same objects held in
        /// _pureToneAudiogramTests, so edits made through them reach the blob that EncodeData
        /// writes.
        /// </summary>
        public PureToneAudiogram[] CurrentAudiogram
        {
            get
            {
                return _currentAudiogram;
            }
            set
            {
                _currentAudiogram = value;
            }
            // Gets the current audiogram of type PureToneAudiogram, that is modified
            // and saved when the user changes the face values of it
        }

        public SpeechAudiogram[] CurrentSpeechAudiogram
        {
            get
            {
                return _currentSpeechAudiogram;
            }
            set
            {
                _currentSpeechAudiogram = value;
            }
            // Gets the current audiogram of type SpeechAudiogram, that is modified
            // and saved when the user changes the face values of it
        }

        public List<QuickSINTest> QuickSINTests
        {
            get
            {
                return _quickSINTests;
            }
            set
            {
                _quickSINTests = value;
            }
        }

        #endregion AudiometricTest subclasses instantiated on construction

        #region Methods

        private void InitObjects()
        {        
            // Every slot gets a new object and its array's default curve type, so later code can
            // dereference slots without null checks. ABLB, Stenger, DL, decay and SISI slots keep
            // whatever curve type their constructors give them.
            for (int i = 0; i < _pureToneAudiogramTests.Length; i++)
            {
                _pureToneAudiogramTests[i] = new PureToneAudiogram(24, "PureToneAudiogram");
                _pureToneAudiogramTests[i].MeasCond.CurveType = CurveType.HL_UnAided;
            }
            for (int i = 0; i < _MCLAudiogramTests.Length; i++)
            {
                _MCLAudiogramTests[i] = new PureToneAudiogram(24, "MCLAudiogram");
                _MCLAudiogramTests[i].MeasCond.CurveType = CurveType.MCL_UnAided;
            }
            for (int i = 0; i < _UCLAudiogramTests.Length; i++)
            {
                _UCLAudiogramTests[i] = new PureToneAudiogram(24, "UCLAudiogram");
                _UCLAudiogramTests[i].MeasCond.CurveType = CurveType.UCL_UnAided;
            }
            for (int i = 0; i < _ABLBAudiogramTests.Length; i++)
            {
                _ABLBAudiogramTests[i] = new PureToneAudiogram(192, "ABLBAudiogram");
            }
            for (int i = 0; i < _StengerAudiogramTests.Length; i++)
            {
                _StengerAudiogramTests[i] = new PureToneAudiogram(24, "StengerAudiogram");

            }
            for (int i = 0; i < _DLIAudiogramTests.Length; i++)
            {
                _DLIAudiogramTests[i] = new DLAudiogram(24, "DLIAudiogram");
            }
            for (int i = 0; i < _DLFAudiogramTests.Length; i++)
            {
                _DLFAudiogramTests[i] = new DLAudiogram(24, "DLFAudiogram");
            }

            for (int i = 0; i < _DecayAudiogramTests.Length; i++)
            {
                _DecayAudiogramTests[i] = new DecayAudiogram(50, "DecayAudiogram");
            }
            for (int i = 0; i < _WR1.Length; i++)
            {
                _WR1[i] = new SpeechAudiogram(24, "WR1SpeechAudiogram");
                _WR1[i].MeasCond.CurveType = CurveType.WR1_UnAided;
            }
            for (int i = 0; i < _WR2.Length; i++)
            {
                _WR2[i] = new SpeechAudiogram(24, "WR2SpeechAudiogram");
                _WR2[i].MeasCond.CurveType = CurveType.WR2_UnAided;
            }
            for (int i = 0; i < _MCL.Length; i++)
            {
                _MCL[i] = new SpeechAudiogram(1, "MCLSpeechAudiogram");
                _MCL[i].MeasCond.CurveType = CurveType.MCL_UnAided;
            }
            for (int i = 0; i < _UCL.Length; i++)
            {
                _UCL[i] = new SpeechAudiogram(1, "UCLSpeechAudiogram");
                _UCL[i].MeasCond.CurveType = CurveType.UCL_UnAided;
            }
           
            for (int i = 0; i < _SISIAudiogramTests.Length; i++)
            {
                _SISIAudiogramTests[i] = new SISIAudiogram(24);
            }
            // The two SISI slots are bound to left and right air output. This is the order the
            // rest of the class assumes when it treats index 0 and index 1 as the two sides.
            _SISIAudiogramTests[0].MeasCond.SignalOutput1 = SignalOutput.AirConductorLeft;
            _SISIAudiogramTests[1].MeasCond.SignalOutput1 = SignalOutput.AirConductorRight;
            _weberAudiogram.MeasCond.SignalOutput1 = SignalOutput.BoneWeber;
            _weberAudiogram.MeasCond.CurveType = CurveType.HL_UnAided;


            // _dataObjects receives the arrays themselves. It therefore sees slot replacements
            // made inside an array, such as those in ResetSpeechMeasurements, but not an array
            // swapped in through a property setter.
            _dataObjects.Add(_pureToneAudiogramTests);
            _dataObjects.Add(_MCLAudiogramTests);
            _dataObjects.Add(_UCLAudiogramTests);
            _dataObjects.Add(_ABLBAudiogramTests);
            _dataObjects.Add(_StengerAudiogramTests);
            _dataObjects.Add(_DLIAudiogramTests);
            _dataObjects.Add(_DLFAudiogramTests);
            _dataObjects.Add(_DecayAudiogramTests);
            _dataObjects.Add(_WR1);
            _dataObjects.Add(_WR2);
            _dataObjects.Add(_MCL);
            _dataObjects.Add(_UCL);
            _dataObjects.Add(_SISIAudiogramTests);
            _dataObjects.Add(_toneMeasurementNotes);
            _dataObjects.Add(_speechNotes);
            _dataObjects.Add(_toneAvgCalcValues);
            _dataObjects.Add(_weberAudiogram);

            // Runs after all arrays exist. Each call claims a slot of _pureToneAudiogramTests
            // through the normal search in CreatePureToneAudiogram, so the three current
            // audiograms start as left, right and binaural air HL_UnAided with default conditions.
            CurrentAudiogram[0] = CreatePureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_UnAided);
            CurrentAudiogram[1] = CreatePureToneAudiogram(SignalOutput.AirConductorRight, CurveType.HL_UnAided);
            CurrentAudiogram[2] = CreatePureToneAudiogram(SignalOutput.AirConductorBinaural, CurveType.HL_UnAided);
        }

        /// <summary>
        /// Indexer to find the AudioPoint in the AudiometricSession
        /// Also it works like a search method, where it finds the AbstractAudiogram first
        /// then does a search for the AudioPoint
        /// </summary>
        public AudioPoint GetValue(SignalOutput signalOutput, CurveType curveType, int freqIndex)
        {
            // Looks up the tone audiogram for the output and curve type, then uses its short
            // indexer for the frequency index. A missing audiogram and an empty point both give
            // null.
            PureToneAudiogram audiogram = GetPureToneAudiogram(signalOutput, curveType);
            if (audiogram != null && audiogram[(short)freqIndex] != null)
            {
                return audiogram[(short)freqIndex];
            }
            return null;
        }

        public PureToneAudiogram GetPureToneAudiogram(SignalOutput signalOutput, CurveType curveType)
        {
            // Returns the first slot in the curve type's array whose SignalOutput1 and CurveType
            // both match, or null. Unlike CreatePureToneAudiogram it never claims a slot. HL and
            // User curves share one array, but the curve-type test keeps a HL lookup from
            // returning a User slot.
            PureToneAudiogram[] audiogramArray = GetPureToneAudiogramArray(curveType);
            PureToneAudiogram audiogram = null;
            foreach (PureToneAudiogram tra in audiogramArray)
            {
                if (tra != null && tra.MeasCond.SignalOutput1 == signalOutput && tra.MeasCond.CurveType == curveType)
                {
                    audiogram = tra;
                    // matching audiogram was found
                    break;
                }

            }
            return audiogram;
        }
        private AbstractAudiogram HandleAbstractAudiogram(AbstractAudiogram[] aaList, SignalOutput signalOutput, CurveType curveType)
        {
            // A plain first-match search over any audiogram array by SignalOutput1 and CurveType.
            // CreatePureToneAudiogram uses it to pick the slot that receives the default
            // conditions.
            AbstractAudiogram audiogram = null;

            // find existing valid Abstract Audiogram
            foreach (AbstractAudiogram aa in aaList)
            {
                if (aa != null && aa.MeasCond.SignalOutput1 == signalOutput && aa.MeasCond.CurveType == curveType)
                {
                    audiogram = aa;
                    // matching audiogram was found
                    break;
                }

            }

            return audiogram;
        }


        private AbstractAudiogram HandlePureToneAudiogram(AbstractAudiogram[] aaList, SignalOutput signalOutput, CurveType curveType)
        {           
            AbstractAudiogram audiogram = null;

            bool replaced = false; // was a choice was made to replace an audiogram

            // find existing valid Pure Tone Audiogram
            foreach (AbstractAudiogram aa in aaList)
            {
                if (aa != null && aa.MeasCond.SignalOutput1 == signalOutput && aa.MeasCond.CurveType == curveType)
                {
                    audiogram = aa;
                    // matching audiogram was found
                    break;
                }

            }

            if (!replaced)
            {
                int index = 0;

                // add new uninitialized Tone Audiogram
                for (int i = 0; i < aaList.Length; i++)
                {
                    if (aaList[i] == null || !aaList[i].IsInitialized)
                    {
                        index = i;

                        aaList[i].IsInitialized = true;

                        aaList[index].MeasCond.SignalOutput1 = signalOutput;
                        aaList[index].MeasCond.CurveType = curveType;

                        audiogram = aaList[index];

                        break;
                    }
                }
            }

            return audiogram;
        }

        /// <summary>
        /// Does a PureToneAudiogram exist, that fits the required coditions?
        /// </summary>
        /// <param name="signalOutput"></param>
        /// <param name="curveType"></param>
        /// <returns></returns>
        public bool PureToneAudiogramExist(SignalOutput signalOutput, CurveType curveType)
        {
            try
            {
                // Matches on output and curve type only, so a claimed slot without data also
                // counts as existing. For a curve type with no tone array, the null array makes
                // the loop throw, and the catch turns that into false.
                PureToneAudiogram[] pureToneAudiograms = GetPureToneAudiogramArray(curveType);

                bool isfound = false;

                foreach (PureToneAudiogram pureAudio in pureToneAudiograms)
                {
                    if (pureAudio.MeasCond.SignalOutput1 == signalOutput && pureAudio.MeasCond.CurveType == curveType)
                    {
                        isfound = true;
                        break;
                    }
                }
                return isfound;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does a SpeechAudiogram exist, that fits the required coditions?
        /// </summary>
        /// <param name="signalOutput"></param>
        /// <param name="curveType"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        public List<SpeechAudiogram> SpeechAudiogramsExist(SignalOutput signalOutput, CurveType curveType, int channels)
        {
            try
            {
                // Unlike PureToneAudiogramExist, this returns every match, and a match also needs
                // data and the given channel count. For example, two left-air WR1 slots with
                // one-channel material both come back when channels is 1. Any exception, including
                // one from the null array of a non-speech curve type, yields an empty list.
                SpeechAudiogram[] pureToneAudiograms = GetSpeechAudiogramArray(curveType);

                List<SpeechAudiogram> speechAudiograms = new List<SpeechAudiogram>();

                foreach (SpeechAudiogram pureAudio in pureToneAudiograms)
                {
                    if (pureAudio.MeasCond.SignalOutput1 == signalOutput && pureAudio.MeasCond.CurveType == curveType && pureAudio.HasData && pureAudio.SpeechMaterialChannels == channels)
                    {
                        speechAudiograms.Add(pureAudio);
                    }
                }
                return speechAudiograms;
            }
            catch (Exception)
            {
                return new List<SpeechAudiogram>();
            }
        }

        /// <summary>
        /// Method used to merge speech audiograms with speech lists, to display one speech audiogram
        /// </summary>
        public SpeechAudiogram MergeSpeechAudiograms(List<SpeechAudiogram> speechAudiograms)
        {
            // The first audiogram is the result and is changed in place: the points of every other
            // entry are added to it through AddAudioPointFromBlob. The list is copied first, so
            // removing the first entry leaves the caller's list intact. An empty list returns
            // null.
            List<SpeechAudiogram> tempAudiograms = new List<SpeechAudiogram>(speechAudiograms);
            SpeechAudiogram rValue = null;
            if (speechAudiograms.Count > 0)
            {
                rValue = speechAudiograms[0];
                tempAudiograms.Remove(rValue);
                for (int i = 0; i < tempAudiograms.Count; i++)
                {
                    foreach (AudioPoint ap in tempAudiograms[i].Curve)
                    {
                        rValue.AddAudioPointFromBlob(ap);
                    }
                }

            }
            return rValue;
        }

        public PureToneAudiogram CreatePureToneAudiogram(SignalOutput signalOutput, CurveType curveType)
        {
            PureToneAudiogram audiogram = null;

            // The slot search marks the chosen slot initialized and binds it to the output and
            // curve. When every slot is initialized and the matching ones already hold data,
            // nothing is claimed and the method returns null without setting any conditions.
            PureToneAudiogram[] audiogramArray = GetPureToneAudiogramArray(curveType);

            int index = 0;
            for (int i = 0; i < audiogramArray.Length; i++)
            {
                // A slot is reused when it is null, not yet initialized, or already bound to this
                // output and curve type without data; the first such slot wins.
                if (audiogramArray[i] == null || !audiogramArray[i].IsInitialized || (audiogramArray[i].MeasCond.SignalOutput1 == signalOutput && audiogramArray[i].MeasCond.CurveType == curveType && !audiogramArray[i].HasData))
                {
                    index = i;
                    audiogramArray[i].IsInitialized = true;

                    audiogramArray[index].MeasCond.SignalOutput1 = signalOutput;
                    audiogramArray[index].MeasCond.CurveType = curveType;

                    audiogram = audiogramArray[index];

                    break;
                }
            }

            if (audiogram != null)
            {
                // Determine Aided to UnAided
                HiCondition condition = HiCondition.UnAided;
                // Whether a curve is aided is read from the enum name. HL_Aided upper-cases to
                // HL_AIDED, which contains AID and not UNAID, so it gives Aided1. HL_UnAided
                // contains UNAID and User1 contains neither, so both stay UnAided. Renaming enum
                // members changes this result.
                if (curveType.ToString().ToUpperInvariant().IndexOf("AID") != -1 && curveType.ToString().ToUpperInvariant().IndexOf("UNAID") == -1)
                {
                    condition = HiCondition.Aided1;
                }
                AbstractAudiogram[] aaList = audiogramArray;
                // The audiogram that is configured and returned is the first slot matching the
                // output and curve type found by HandleAbstractAudiogram. If an earlier matching
                // slot already holds data, that earlier slot is returned rather than the one just
                // claimed.
                audiogram = HandleAbstractAudiogram(aaList, signalOutput, curveType) as PureToneAudiogram;

                // The defaults are air-style: HL weighting, continuous presentation, ISO389
                // calibration, TDH39 transducers and a pure-tone signal. The switch below
                // overrides the transducers for bone, free-field and insert outputs.
                audiogram.MeasCond.Condition1 = condition;
                audiogram.MeasCond.DbWeighting1 = dBWeighting.HL;
                audiogram.MeasCond.DbWeighting2 = dBWeighting.HL;
                audiogram.MeasCond.PresentType1 = PresentType.Continuous;
                audiogram.MeasCond.PresentType2 = PresentType.Continuous;
                audiogram.MeasCond.TransCalStand1 = TransCalStand.ISO389;
                audiogram.MeasCond.TransCalStand2 = TransCalStand.ISO389;
                audiogram.MeasCond.TransType1 = TransType.TDH39;
                audiogram.MeasCond.TransType2 = TransType.TDH39;
                audiogram.MeasCond.SignalType1 = SignalType.PureTone;
                // Every point gets the audiogram as its Parent; for an aided curve, every point is
                // also flagged Aided.
                foreach (AudioPoint ap in audiogram.Curve)
                {
                    ap.Parent = audiogram;
                }
                if (condition == HiCondition.Aided1)
                {
                    foreach (AudioPoint ap in audiogram.Curve)
                    {
                        ap.Aided = true;
                    }
                }

                // SignalOutput2 is the opposite side for a one-sided output and the same binaural
                // output for a binaural one. Outputs not listed, such as BoneWeber, leave
                // SignalOutput2 unset here and keep the TDH39 transducers set above.
                switch (signalOutput)
                {
                    case SignalOutput.AirConductorLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorRight;
                            break;
                        }
                    case SignalOutput.AirConductorRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorLeft;
                            break;
                        }
                    case SignalOutput.AirConductorBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorBinaural;
                            break;
                        }
                    case SignalOutput.BoneConductorLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorRight;
                            audiogram.MeasCond.TransType1 = TransType.B71;
                            audiogram.MeasCond.TransType2 = TransType.B71;
                            break;
                        }
                    case SignalOutput.BoneConductorRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorLeft;
                            audiogram.MeasCond.TransType1 = TransType.B71;
                            audiogram.MeasCond.TransType2 = TransType.B71;
                            break;
                        }
                    case SignalOutput.BoneConductorBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorBinaural;
                            audiogram.MeasCond.TransType1 = TransType.B71;
                            audiogram.MeasCond.TransType2 = TransType.B71;
                            break;
                        }
                    case SignalOutput.FreeFieldLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldRight;

                            // Free-field transducers come from the Index of the first free-field
                            // speaker in TransducerManager, cast to TransType. The stored value
                            // therefore reflects the transducer setup at the moment the audiogram
                            // is created.
                            audiogram.MeasCond.TransType1 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            audiogram.MeasCond.TransType2 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            break;
                        }
                    case SignalOutput.FreeFieldRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldLeft;

                            audiogram.MeasCond.TransType1 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            audiogram.MeasCond.TransType2 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            break;
                        }
                    case SignalOutput.FreeFieldBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldBinaural;

                            audiogram.MeasCond.TransType1 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            audiogram.MeasCond.TransType2 = (TransType)TransducerManager.GetInstance.FF_speaker1.Index;
                            break;
                        }
                    case SignalOutput.InsertPhoneLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneRight;
                            audiogram.MeasCond.TransType1 = TransType.EARTONE3A;
                            audiogram.MeasCond.TransType2 = TransType.EARTONE3A;
                            break;
                        }
                    case SignalOutput.InsertPhoneRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneLeft;
                            audiogram.MeasCond.TransType1 = TransType.EARTONE3A;
                            audiogram.MeasCond.TransType2 = TransType.EARTONE3A;
                            break;
                        }
                    case SignalOutput.InsertPhoneBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneBinaural;
                            audiogram.MeasCond.TransType1 = TransType.EARTONE3A;
                            audiogram.MeasCond.TransType2 = TransType.EARTONE3A;
                            break;
                        }

                }
            }

            return audiogram;
        }

        public SpeechAudiogram CreateSpeechAudiogram(SignalOutput signalOutput, CurveType curveType, int channels)
        {
            SpeechAudiogram audiogram = null;

            SpeechAudiogram[] audiogramArray = GetSpeechAudiogramArray(curveType);

            int index = 0;
            for (int i = 0; i < audiogramArray.Length; i++)
            {
                // Unlike the tone version, only a null or uninitialized slot is reused, and
                // HandleAbstractAudiogram is not consulted. Repeated calls with the same output
                // and curve therefore claim new slots until all 12 are taken, after which null is
                // returned.
                if (audiogramArray[i] == null || !audiogramArray[i].IsInitialized)
                {
                    index = i;
                    audiogramArray[i].IsInitialized = true;

                    audiogramArray[index].MeasCond.SignalOutput1 = signalOutput;
                    audiogramArray[index].MeasCond.CurveType = curveType;

                    audiogram = audiogramArray[index];

                    break;
                }
            }

            if (audiogram != null)
            {
                // Determine Aided to UnAided
                HiCondition condition = HiCondition.UnAided;
                if (curveType.ToString().ToUpperInvariant().IndexOf("AID") != -1 && curveType.ToString().ToUpperInvariant().IndexOf("UNAID") == -1)
                {
                    condition = HiCondition.Aided1;
                }
                audiogram.MeasCond.Condition1 = condition;
                audiogram.MeasCond.DbWeighting1 = dBWeighting.HL;
                audiogram.MeasCond.DbWeighting2 = dBWeighting.HL;
                audiogram.MeasCond.PresentType1 = PresentType.Continuous;
                audiogram.MeasCond.PresentType2 = PresentType.Continuous;
                audiogram.MeasCond.TransCalStand1 = TransCalStand.ISO389;
                audiogram.MeasCond.TransCalStand2 = TransCalStand.ISO389;
                // Speech slots get the same air-style defaults plus an Unknown threshold type and
                // the channel count. GetSpeechAudiogram and the Has...SpeechData checks later
                // compare against that channel count.
                audiogram.MeasCond.SpeechThresType = SpeechThresholdType.Unknown;
                audiogram.MeasCond.TransType1 = TransType.TDH39;
                audiogram.MeasCond.TransType2 = TransType.TDH39;
                audiogram.MeasCond.SignalType1 = SignalType.PureTone;
                audiogram.SpeechMaterialChannels = channels;
                foreach (AudioPoint ap in audiogram.Curve)
                {
                    ap.Parent = audiogram;
                }
                if (condition == HiCondition.Aided1)
                {
                    foreach (AudioPoint ap in audiogram.Curve)
                    {
                        ap.Aided = true;
                    }
                }

                // Only SignalOutput2 depends on the output here; the transducer types stay TDH39
                // for every output.
                switch (signalOutput)
                {
                    case SignalOutput.AirConductorLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorRight;
                            break;
                        }
                    case SignalOutput.AirConductorRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorLeft;
                            break;
                        }
                    case SignalOutput.AirConductorBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.AirConductorBinaural;
                            break;
                        }
                    case SignalOutput.BoneConductorLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorRight;
                            break;
                        }
                    case SignalOutput.BoneConductorRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorLeft;
                            break;
                        }
                    case SignalOutput.BoneConductorBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.BoneConductorBinaural;
                            break;
                        }
                    case SignalOutput.FreeFieldLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldRight;

                            break;
                        }
                    case SignalOutput.FreeFieldRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldLeft;

                            break;
                        }
                    case SignalOutput.FreeFieldBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.FreeFieldBinaural;
                            break;
                        }
                    case SignalOutput.InsertPhoneLeft:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneRight;
                            break;
                        }
                    case SignalOutput.InsertPhoneRight:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneLeft;
                            break;
                        }
                    case SignalOutput.InsertPhoneBinaural:
                        {
                            audiogram.MeasCond.SignalOutput2 = SignalOutput.InsertPhoneBinaural;
                            break;
                        }

                }
            }

            return audiogram;
        }
        
        private PureToneAudiogram[] GetPureToneAudiogramArray(CurveType curveType)
        {
            PureToneAudiogram[] rValue = null;
            // HL and both User curve types share the 18-slot array, while MCL and UCL have their
            // own six-slot arrays. Any other curve type, including the WR types, yields null. The
            // same MCL and UCL curve types lead to the speech arrays in GetSpeechAudiogramArray,
            // so which array a curve type selects depends on the method used.
            switch (curveType)
            {
                
                case CurveType.HL_UnAided:
                case CurveType.HL_Aided:
                    {
                        rValue = _pureToneAudiogramTests;
                        break;
                    }
                case CurveType.MCL_UnAided:
                case CurveType.MCL_Aided:
                    {
                        rValue = _MCLAudiogramTests;
                        break;
                    }
                case CurveType.UCL_UnAided:
                case CurveType.UCL_Aided:
                    {
                        rValue = _UCLAudiogramTests;
                        break;
                    }
                case CurveType.User1:
                case CurveType.User2:
                    {
                        rValue = _pureToneAudiogramTests;
                        break;
                    }
            }

            return rValue;
        }

       
        /// <summary>
        /// Checks to find out if MCL, UCL or HL have been exeeded.
        /// </summary>
        public bool PureToneAudiogramsExeeded()
        {
            // Returns true when no slot of the array for CurveTypePureTone is free, where a free
            // slot is neither initialized nor holding data. With 17 of 18 HL slots initialized and
            // one empty, the result is false.
            bool rValue = true; // did not exeed audiogram count

            PureToneAudiogram[] pureToneAudiograms = GetPureToneAudiogramArray(CurveTypePureTone);
            foreach (PureToneAudiogram pureAudio in pureToneAudiograms)
            {
                if (!pureAudio.IsInitialized && !pureAudio.HasData)
                {
                    rValue = false;
                    break;
                }
            }
            return rValue;
        }

        public void RaiseOnChangedEvent()
        {
            // Passes -1 as the left/right index; the overload below passes the caller's index
            // instead. Handlers run synchronously on the calling thread before the method returns.
            if (OnAudioSessionChanged != null)
            {
                OnAudioSessionChanged(this, new AudioSessionChangedEventArgs(-1));
            }
        }
        
        public void RaiseOnChangedEvent(int leftRightIndex)
        {
            if (OnAudioSessionChanged != null)
            {
                OnAudioSessionChanged(this, new AudioSessionChangedEventArgs(leftRightIndex));
            }
        }

        public void RaiseOnAudioSessionLayoutChangedEvent()
        {
            if (OnAudioSessionLayoutChange != null)
            {
                OnAudioSessionLayoutChange(this, new EventArgs());
            }
        }

        public void RaiseOnSpeechSessionUSBevent()
        {
            if (OnAudioSessionResponseChange != null)
            {
                OnAudioSessionResponseChange(this,new EventArgs());
            }
        }

        public void RaiseOnQuickSINTestChangedEvent()
        {
            if (OnQuickSINTestChanged != null)
            {
                OnQuickSINTestChanged(this, new EventArgs());
            }
        }

        private void InitCategories()
        {

        }

        public bool PatientResponse
        {
            get { return _PatientResponse; }
            set 
            {
                // Each assignment raises OnAudioSessionResponseChange, even when the value does
                // not change.
                _PatientResponse = value;
                RaiseOnSpeechSessionUSBevent();
            }
        }
        bool _PatientResponse;

        public bool HasWeberData()
        {
            // Refreshes HasWeberDataProp from the Weber audiogram on every call.
            HasWeberDataProp = _weberAudiogram.HasData;
            return _weberAudiogram.HasData;
        }

        public bool HasSpeechData()
        {
            //Check all normal speech tests
            bool status = false;
            // Scans WR1, WR2, MCL and UCL in that order and returns true at the first slot with
            // data and one-channel material. Each slot with data overwrites HasSpeechDataProp. So
            // on a false result, the flag is false if any slot had data and unchanged if none did.
            for(int i = 0; i < _WR1.Length;i++)
            {
                if (_WR1[i].HasData)
                {
                    status = _WR1[i].SpeechMaterialChannels == 1;
                    HasSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _WR2.Length; i++)
            {
                if (_WR2[i].HasData)
                {
                    status = _WR2[i].SpeechMaterialChannels == 1;
                    HasSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _MCL.Length; i++)
            {
                if (_MCL[i].HasData)
                {
                    status = _MCL[i].SpeechMaterialChannels == 1;
                    HasSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _UCL.Length; i++)
            {
                if (_UCL[i].HasData)
                {
                    status = _UCL[i].SpeechMaterialChannels == 1;
                    HasSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }
            return status;
        }

        public bool HasDualSpeechData()
        {
            bool status = false;
            // Same scan as HasSpeechData but for two-channel material, updating
            // HasDualSpeechDataProp in the same way.
            for (int i = 0; i < _WR1.Length; i++)
            {
                if (_WR1[i].HasData)
                {
                    status = _WR1[i].SpeechMaterialChannels == 2;
                    HasDualSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _WR2.Length; i++)
            {
                if (_WR2[i].HasData)
                {
                    status = _WR2[i].SpeechMaterialChannels == 2;
                    HasDualSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _MCL.Length; i++)
            {
                if (_MCL[i].HasData)
                {
                    status = _MCL[i].SpeechMaterialChannels == 2;
                    HasDualSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }

            for (int i = 0; i < _UCL.Length; i++)
            {
                if (_UCL[i].HasData)
                {
                    status = _UCL[i].SpeechMaterialChannels == 2;
                    HasDualSpeechDataProp = status;
                    if (status)
                    {
                        return status;
                    }
                }
            }
            return status;
        }

        public bool HasQuickSINData()
        {
            // True when any QuickSIN test has a defined EarIndex. The cached flag is only ever set
            // to true here, never cleared.
            if (_quickSINTests.Count > 0)
            {
                foreach (QuickSINTest QSTest in _quickSINTests)
                {
                    if (QSTest.EarIndex != NOAH_UNDEF_INT)
                    {
                        HasQuickSINDataProp = true;
                        return true;
                    }
                }
            }
            return false;
        }


        public bool HasData()
        {
            // Checks tone, MCL and UCL slots first and returns as soon as one has data. Only when
            // none do are the speech, dual-speech, QuickSIN, SISI and Weber checks run, in that
            // order, and those update their cached flags as a side effect. ABLB, Stenger, DL and
            // decay slots are not considered.
            foreach (PureToneAudiogram _Test in _pureToneAudiogramTests)
            {
                if (_Test.HasData)
                {
                    return true;
                }
            }
         
            foreach (PureToneAudiogram _Test in _MCLAudiogramTests)
            {
                if (_Test.HasData)
                {
                    return true;
                }
            }
            
            foreach (PureToneAudiogram _Test in _UCLAudiogramTests)
            {
                if (_Test.HasData)
                {
                    return true;
                }
            }          
            if (HasSpeechData()) { return true; }          
            if (HasDualSpeechData()) { return true; }
            if (HasQuickSINData()) { return true; }                   
            if (HasSisiTest) { return true; }
            if (HasWeberData()) { return true; }
            return false;
        }

        public void ExportToneNotesToXML(XmlElement currAction, XmlDocument xmlDoc)
        {
            XmlElement childElement1;

            // Builds a ToneNotes element with five children and appends it to currAction. A
            // non-empty make and model gets the configured brand string and a space in front, and
            // an empty InstrumentType is written empty. ParseMeasurementNotesFromXML reads the
            // same element names back.
            XmlElement measNotesElement = xmlDoc.CreateElement("ToneNotes");

            childElement1 = xmlDoc.CreateElement("AudiometerMakeModel");
            if (InstrumentType != string.Empty)
            {                
                childElement1.InnerText = SetupManager.GetInstance.BrandString + " " + InstrumentType;
            }
            else
            {
                childElement1.InnerText = string.Empty;
            }
            measNotesElement.AppendChild(childElement1);
            // Gets the nullable storing the make and model of the users audiometer

            childElement1 = xmlDoc.CreateElement("AudiometerSerialNumber");
            childElement1.InnerText = InstrumentSerialNumber;
            measNotesElement.AppendChild(childElement1);

            childElement1 = xmlDoc.CreateElement("AudiometerLastCalibration");
            childElement1.InnerText = InstrumentCalibrationDate;
            measNotesElement.AppendChild(childElement1);
            // Gets the nullable storing the date that the users audiometer was updated
            // with our factory audiogram setting

            childElement1 = xmlDoc.CreateElement("TestMethod");
            childElement1.InnerText = TestMethod; // NOAH does not use Test Method blob var
            measNotesElement.AppendChild(childElement1);

            childElement1 = xmlDoc.CreateElement("TestReliability");
            childElement1.InnerText = TestReliability; // NOAH does not use Test Reliability blob var
            measNotesElement.AppendChild(childElement1);

            currAction.AppendChild(measNotesElement);
        }

        /// <summary>
        /// It was easier to not implement speech blobs, since much information exists in other places.
        /// But that part is added for future use if all information is up and running.
        /// </summary>
        public void ExportSpeechNotesToXML(XmlElement currAction, XmlDocument xmlDoc)
        {
            XmlElement childElement1;

            // Uses the same element layout as the tone notes under a SpeechNotes element, except
            // that TestMethod and TestReliability are always written empty.
            XmlElement measNotesElement = xmlDoc.CreateElement("SpeechNotes");

            childElement1 = xmlDoc.CreateElement("AudiometerMakeModel");
            if (InstrumentType != string.Empty)
            {
                childElement1.InnerText = SetupManager.GetInstance.BrandString + " " + InstrumentType;
            }
            else
            {
                childElement1.InnerText = string.Empty;
            }
            measNotesElement.AppendChild(childElement1);
            // Gets the nullable storing the make and model of the users audiometer

            childElement1 = xmlDoc.CreateElement("AudiometerSerialNumber");
            childElement1.InnerText = InstrumentSerialNumber;
            measNotesElement.AppendChild(childElement1);

            childElement1 = xmlDoc.CreateElement("AudiometerLastCalibration");
            childElement1.InnerText = InstrumentCalibrationDate;
            measNotesElement.AppendChild(childElement1);
            // Gets the nullable storing the date that the users audiometer was updated
            // with our factory audiogram setting

            childElement1 = xmlDoc.CreateElement("TestMethod");
            childElement1.InnerText = ""; // NOAH does not use Test Method blob var
            measNotesElement.AppendChild(childElement1);

            childElement1 = xmlDoc.CreateElement("TestReliability");
            childElement1.InnerText = ""; // NOAH does not use Test Reliability blob var
            measNotesElement.AppendChild(childElement1);

            currAction.AppendChild(measNotesElement);
        }

        public void ParseMeasurementNotesFromXML(XmlNode node)
        {
            // Walks the direct children of the notes element. Unknown element names and
            // TestReliability are ignored, and each continue moves straight to the next child.
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode el = node.ChildNodes[i];
                switch (el.Name)
                {
                    // With a brand string B, the text "B AC40" becomes AC40. Text without that
                    // prefix is kept whole, so an empty make and model round-trips as empty.
                    case "AudiometerMakeModel":
                        // The brand that the export puts in front is taken off again.
                        InstrumentType = el.InnerText.StartsWith(SetupManager.GetInstance.BrandString + " ") ? el.InnerText.Substring(SetupManager.GetInstance.BrandString.Length + 1) : el.InnerText;
                        continue;

                    case "AudiometerSerialNumber":
                        InstrumentSerialNumber = el.InnerText;
                        continue;

                    case "AudiometerLastCalibration":
                        InstrumentCalibrationDate = el.InnerText;
                        continue;

                    case "TestMethod":
                        TestMethod = el.InnerText;
                        continue;

                    case "TestReliability":
                        continue;
                }
            }
        }


        /// <summary>
        /// Checks to see if there is any tone audiometric test data
        /// </summary>
        public bool OnlySpeech()
        {
            // Returns true when no tone, MCL or UCL slot is both initialized and holding data, so
            // a session with no results at all also gives true. ParseData stores this result in
            // _onlySpeech.
            bool rValue = false;

            foreach (PureToneAudiogram _Test in _pureToneAudiogramTests)
            {
                if (_Test.IsInitialized && _Test.HasData)
                {
                    rValue = true;
                    break;
                }
            }

            foreach (PureToneAudiogram _Test in _MCLAudiogramTests)
            {
                if (_Test.IsInitialized && _Test.HasData)
                {
                    rValue = true;
                    break;
                }
            }

            foreach (PureToneAudiogram _Test in _UCLAudiogramTests)
            {
                if (_Test.IsInitialized && _Test.HasData)
                {
                    rValue = true;
                    break;
                }
            }
            return !rValue;

        }

        public override string ToString()
        {
            return string.Format("AudSes {0}, {1}", this.ID, this.DateAndTime);
        }

        /// <summary>
        /// //Get the AudioPoint containing the UCL EXCEEDED Value
        /// </summary>
        /// <param name="signalOutput"></param>
        /// <param name="curveType"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        public AudioPoint GetUCL(SignalOutput signalOutput, CurveType curveType, int channels)
        {
            // If nothing is found, the result is a placeholder point on a NullAudiogram with
            // Intensity1 set to NOAH_UNDEF_INT, which callers can test for. Otherwise it is the
            // speech audiogram's first curve point, provided that point has left the Init status.
            AudioPoint ap_exceeded_UCL = new AudioPoint(new NullAudiogram(), 0, false, 0, 0, 0);
            ap_exceeded_UCL.Intensity1 = NOAH_UNDEF_INT;

            SpeechAudiogram saUCL = GetSpeechAudiogram(signalOutput, curveType, channels);
            // Check to see if we actually got the UCL or MCL speech audiogram
            if (saUCL != null && saUCL.Curve.Count > 0 && saUCL.Curve[0].Status != AudioPointStatus.Init)
            {
                ap_exceeded_UCL = saUCL.Curve[0];
            }
            return ap_exceeded_UCL;
        }
        
        //Get the AudioPoint containing the MCL EXCEEDED Value
        public AudioPoint GetMCL(SignalOutput signalOutput, CurveType curveType, int channels)
        {
            // Same steps as GetUCL. Which level comes back depends only on the curve type passed,
            // because both call GetSpeechAudiogram.
            AudioPoint ap_exceeded_MCL = new AudioPoint(new NullAudiogram(), 0, false, 0, 0, 0);
            ap_exceeded_MCL.Intensity1 = NOAH_UNDEF_INT;
            SpeechAudiogram saMCL = GetSpeechAudiogram(signalOutput, curveType, channels);
            // Check to see if we actually got the UCL or MCL speech audiogram
            if (saMCL != null && saMCL.Curve.Count > 0 && saMCL.Curve[0].Status != AudioPointStatus.Init)
            {
                ap_exceeded_MCL = saMCL.Curve[0];
            }
            return ap_exceeded_MCL;
        }

        /// <summary>
        /// Determines the AudioPoint, that is assumed to be the DS_50 speechpoint, for determining DW procentual displays.
        /// </summary>
        /// <param name="sa"></param>
        /// <returns></returns>
        public AudioPoint GetDSOptimal(SpeechAudiogram sa)
        {
            AudioPoint ap_DSOptimal = new AudioPoint(new NullAudiogram(), 0, false, 0, 0, 0);
            // The placeholder is disabled, so Get_DV_procent renders it as an empty string.
            ap_DSOptimal.Enabled = false;          
            if (sa != null && sa.HasData)
            {
                // Sorts the audiogram's own point list in place, so every later reader of sa.Curve
                // sees this order. The last point is taken only if it is not in Init status.
                sa.Curve.Sort(AudioPoint.ScoreAndDbComparison);

                if (sa.Curve.Count > 0 && sa.Curve[sa.Curve.Count - 1].Status != AudioPointStatus.Init)
                {
                    ap_DSOptimal = sa.Curve[sa.Curve.Count - 1];
                }
            }
            return ap_DSOptimal;
        }

        /// <summary>
        ///  Determines the AudioPoint, that is assumed to be the speechthreshold (50%) speechpoint, for determining HV displays.
        /// </summary>
        /// <param name="sa"></param>
        /// <returns></returns>
        public AudioPoint GetSRT50(SpeechAudiogram sa)
        {
            AudioPoint ap_SRT50 = new AudioPoint(new NullAudiogram(), 0, false, 0, 0, 0);
            if (sa != null && sa.HasData)
            {
                // Keeps only points scoring 50 or more, sorts that separate list with AudioPoint's
                // default ordering and returns its first entry. The audiogram's own curve order is
                // untouched. Without a qualifying, non-Init point, the placeholder is returned.
                List<AudioPoint> aplist = new List<AudioPoint>();
                foreach (AudioPoint ap in sa.Curve)
                {
                    if (ap.Score >= 50)
                        aplist.Add(ap);
                }
                aplist.Sort(); // Sorts by dBLevel
                if (aplist.Count > 0 && aplist[0].Status != AudioPointStatus.Init)
                {
                    ap_SRT50 = aplist[0];
                }
            }
            return ap_SRT50;
        }

        /// <summary>
        /// //Get the last AudioPoint in the sorted list that contains an AudioPointStatus NOT set to AudioPointStatus.Init.
        /// </summary>
        /// <returns></returns>
        public AudioPoint GetFirstSRTPointWithData(SpeechAudiogram sa)
        {
            AudioPoint ap_SRT = new AudioPoint(new NullAudiogram(), 0, false, 0, 0, 0);
            if (sa != null && sa.HasData)
            {
                // Sorts a copy of the curve, then keeps overwriting the result with each non-Init
                // point. The last such point in sorted order is therefore returned, and the
                // placeholder is returned when there is none.
                List<AudioPoint> aplist = new List<AudioPoint>(sa.Curve);
                aplist.Sort(); // Sorts by dBLevel
                foreach (AudioPoint ap in aplist)
                {
                    if (ap.Status != AudioPointStatus.Init)
                    {
                        ap_SRT = ap;
                    }
                }
            }
            return ap_SRT;
        }

        /// <summary>
        /// Get a SpeechAudiogram from the AudioSession
        /// </summary>
        /// <returns></returns>
        public SpeechAudiogram GetSpeechAudiogram(SignalOutput signalOutput, CurveType curveType, int channels)
        {
            SpeechAudiogram[] squareAudiogramArray = GetSpeechAudiogramArray(curveType);
            SpeechAudiogram audiogram = null;

            // Returns the first slot matching output, curve type and channel count, or null.
            // Unlike SpeechAudiogramsExist it does not require data, so a claimed but empty slot
            // can be returned.
            foreach (SpeechAudiogram sqr in squareAudiogramArray)
            {
                if (sqr != null && sqr.MeasCond.SignalOutput1 == signalOutput && sqr.MeasCond.CurveType == curveType && sqr.SpeechMaterialChannels == channels)
                {
                    audiogram = sqr;
                    // matching audiogram was found
                    break;
                }
            }
            return audiogram;
        }

        /// <summary>
        /// Speech Methods Start - equivalent to the PureToneAudiogram ones above. 
        /// </summary>
        private SpeechAudiogram[] GetSpeechAudiogramArray(CurveType curveType)
        {
            SpeechAudiogram[] rValue = null;
            // WR1, WR2, MCL and UCL curve types, aided or not, each lead to their own 12-slot
            // array; any other curve type gives null.
            switch (curveType)
            {

                case CurveType.WR1_UnAided:
                case CurveType.WR1_Aided:
                    {
                        rValue = _WR1;
                        break;
                    }
                case CurveType.WR2_UnAided:
                case CurveType.WR2_Aided:
                    {
                        rValue = _WR2;
                        break;
                    }
                case CurveType.MCL_UnAided:
                case CurveType.MCL_Aided:
                    {
                        rValue = _MCL;
                        break;
                    }
                case CurveType.UCL_UnAided:
                case CurveType.UCL_Aided:
                    {
                        rValue = _UCL;
                        break;
                    }
            }
            return rValue;
        }

        public string Get_DV_procent(AudioPoint ap)
        {
            string strDVProcent = "";

            // Shows the complement of the score: a score of 72 gives "28%" and a score of 0 gives
            // "-". A null or disabled point gives an empty string.
            if (ap != null && ap.Enabled)
            {
                if (ap.Score != 0)
                {
                    strDVProcent = (100 - ap.Score).ToString() + "%";
                }
                else
                {
                    strDVProcent = "-";
                }
            }
            return strDVProcent;
        }

        public string Get_HV_start(SpeechAudiogram sa)
        {
            string strHVstart = "--";
            // Reads the point at index 3 through the audiogram's indexer. Only when that point was
            // heard is its level plus 20 dB shown, so a heard point at 35 dB gives "55 dB";
            // otherwise the result is "--".
            AudioPoint ap = sa[3];
            int iHVstart = 0;

            if (ap.Status == AudioPointStatus.Heard)
            {
                iHVstart = ap.dBLevel + 20;
                strHVstart = iHVstart.ToString() + " dB";
            }


            return strHVstart;
        }

        public void ResetSpeechMeasurements()
        {
            // Replaces every speech slot with a new object instead of clearing it. Any slot
            // reference a caller still holds keeps its old data and is no longer part of the
            // session. The arrays themselves stay the same objects, so _dataObjects sees the new
            // slots.
            for (int i = 0; i < _WR1.Length; i++)
            {
                _WR1[i] = new SpeechAudiogram(24, "WR1SpeechAudiogram");
                _WR1[i].MeasCond.CurveType = CurveType.WR1_UnAided;
                _WR1[i].SpeechMaterial = null;
            }
            for (int i = 0; i < _WR2.Length; i++)
            {
                _WR2[i] = new SpeechAudiogram(24, "WR2SpeechAudiogram");
                _WR2[i].MeasCond.CurveType = CurveType.WR2_UnAided;
                _WR2[i].SpeechMaterial = null;
            }
            for (int i = 0; i < _MCL.Length; i++)
            {
                _MCL[i] = new SpeechAudiogram(1, "MCLSpeechAudiogram");
                _MCL[i].MeasCond.CurveType = CurveType.MCL_UnAided;
                _MCL[i].SpeechMaterial = null;
            }
            for (int i = 0; i < _UCL.Length; i++)
            {
                _UCL[i] = new SpeechAudiogram(1, "UCLSpeechAudiogram");
                _UCL[i].MeasCond.CurveType = CurveType.UCL_UnAided;
                _UCL[i].SpeechMaterial = null;
            }
            // Only the two speech flags are cleared; the QuickSIN and Weber flags are left as they
            // are.
            HasSpeechDataProp = false;
            HasDualSpeechDataProp = false;
        }

        public int CalculateHVlinearFunction(int scoore1, int dB1, int scoore2, int dB2)
        {
            // Draws a line through the two points, takes its level at a 50% score, rounds up and
            // subtracts 19. For 40% at 30 dB and 60% at 40 dB, the slope is 0.5 dB per percent,
            // the level at 50% is 35, and the result is 16. The callers pass only pairs whose
            // scores lie on opposite sides of 50.
            float a = ((float)dB1 - (float)dB2) / ((float)scoore1 - (float)scoore2);
            return (int)Math.Ceiling((50 - scoore1) * a + dB1) - 19;
        }

        public int Calculate_HearingLossScoore_Single_dBpoint(int score)
        {
            // Maps one score linearly and rounds down. A score of 40 gives floor(4.67 + 12.67) =
            // 17, and a score of 60 gives floor(7.00 + 12.67) = 19.
            return (int)Math.Floor((score * 0.11666667f) + 12.666667f);
        }

        /// <summary>
        /// ***************************
        /// HV CALCULTIONS from NS21
        /// ***************************
        /// </summary>
        /// <param name="_SpeechAudiogram"></param>
        /// <returns></returns>
        public int CalculateHV_50_from_SpeechAudiogram(SpeechAudiogram _SpeechAudiogram)
        {
            // 999 means no result could be derived;
            // CalculateSRT_50_from_SpeechAudiogram_FriendlyString checks for it.
            int HV_50_dB = 999;

            if (_SpeechAudiogram != null && _SpeechAudiogram.HasData)
            {
                if (_SpeechAudiogram.GetCurveCount() > 0)
                {
                    AudioPoint apl;

                    // With a single point, an exact 50% score gives its level minus 19. A score
                    // from 30 to 69 at 5 dB or more uses the single-point mapping, so 40% at 45 dB
                    // gives 45 - 17 = 28. Any other single point leaves 999.
                    if (_SpeechAudiogram.GetCurveCount() == 1)
                    {
                        apl = _SpeechAudiogram.Curve[0];
                        if (apl.Score == 50)
                        {
                            //The scoore is 50 at the UCL or MCL. So the HV is the dBLevel - 19dB
                            HV_50_dB = apl.dBLevel - 19;
                        }
                        else if (apl.Score > 29 && apl.Score < 70 & apl.dBLevel >= 5)
                        {
                            //Linearputning givet at HV er under 30
                            HV_50_dB = apl.dBLevel - Calculate_HearingLossScoore_Single_dBpoint(apl.Score);
                        }
                    }
                    else
                    {
                        ArrayList a_HV_resultarray = new ArrayList();
                        AudioPoint ap0;
                        // Pairs neighbouring entries among Curve positions 0 to
                        // GetNumberofEnabledAudioPoints() - 1. Each exact 50% point and each pair
                        // crossing 50% in either direction adds a candidate. A 50% point inside
                        // the run is added twice, which does not change the maximum.
                        for (int i = 1; i <= _SpeechAudiogram.GetNumberofEnabledAudioPoints() - 1; i++)
                        {
                            ap0 = _SpeechAudiogram.Curve[i - 1];
                            apl = _SpeechAudiogram.Curve[i];

                            if (ap0.Score == 50) { a_HV_resultarray.Add(ap0.dBLevel - 19); }
                            if (apl.Score == 50) { a_HV_resultarray.Add(apl.dBLevel - 19); }

                            if (ap0.Score < 50 && apl.Score > 50)
                            {
                                a_HV_resultarray.Add(CalculateHVlinearFunction(ap0.Score, ap0.dBLevel, apl.Score, apl.dBLevel));
                            }

                            if (ap0.Score > 50 && apl.Score < 50)
                            {
                                a_HV_resultarray.Add(CalculateHVlinearFunction(ap0.Score, ap0.dBLevel, apl.Score, apl.dBLevel));
                            }
                        }

                        //Sort the list:
                        a_HV_resultarray.Sort(); // Order by value
                        // After an ascending sort the last candidate is the largest, so crossings
                        // giving 16 and 22 yield 22. With no candidates the result stays 999.
                        if (a_HV_resultarray.Count > 0)
                        {
                            HV_50_dB = (int)a_HV_resultarray[a_HV_resultarray.Count - 1]; // Picks the largest value
                        }
                    }
                }
            }
            return HV_50_dB;
        }

        public string CalculateSRT_50_from_SpeechAudiogram_FriendlyString(SpeechAudiogram _SpeechAudiogram)
        {
            // Adds back the 19 subtracted in CalculateHV_50_from_SpeechAudiogram, so a result of
            // 16 is shown as "35dB". A null audiogram, one without data, or one without a result
            // shows "--".
            string HV_50_string = "--";

            if (_SpeechAudiogram != null && _SpeechAudiogram.HasData)
            {
                //NS21notation - point are [x,y] where x is the speech level stepvalue and y the score in percent correct
                int HV_50_dB = CalculateHV_50_from_SpeechAudiogram(_SpeechAudiogram);
                if (HV_50_dB != 999)
                {
                    HV_50_dB = HV_50_dB + 19;
                    HV_50_string = HV_50_dB.ToString() + "dB";
                }
            }
            return HV_50_string;
        }

        #endregion Methods

        public WeberAudiogram WeberAudiogram
        {
            // Getter only; ParseWeberTest fills this same object in place, so references obtained
            // earlier stay current.
            get { return _weberAudiogram; }
        }


        #region IComparable Members
        public int CompareTo(object right)
        {
            // Orders sessions by ID. Anything that is not an AudioSession, including null, throws
            // ArgumentException.
            if (!(right is AudioSession))
            {
                throw new ArgumentException("Argument is not an AudioSession", "right");
            }
            else
            {
                AudioSession other = right as AudioSession;
                return this.ID.CompareTo(other.ID);
            }
        }

        #endregion

  
        #region Data Blob

        public void EncodeData()
        {
            // Uses the full encoding, which includes the session's speech results in _data.
            EncodeData(false);
        }

        public void EncodeData(bool noah)
        {
            // Rebuilds both blobs from scratch, and the write order must match ParseData exactly.
            // Each blob is assigned only after its writer finishes. A failure in the first stream
            // therefore keeps both old arrays, while a failure in the private stream leaves the
            // new _data beside the old _privateData. Failures are traced and rethrown.
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BlobWriter bw = new BlobWriter(ms))
                    {
                        // Tone-related arrays come first in this order: tone, MCL, UCL, ABLB,
                        // Stenger, DLI, DLF, SISI, then decay. SISI precedes decay here and in
                        // ParseData, unlike their order in _dataObjects.
                        for (int i = 0; i < _pureToneAudiogramTests.Length; i++)
                        {
                            _pureToneAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _MCLAudiogramTests.Length; i++)
                        {
                            _MCLAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _UCLAudiogramTests.Length; i++)
                        {
                            _UCLAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _ABLBAudiogramTests.Length; i++)
                        {
                            _ABLBAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _StengerAudiogramTests.Length; i++)
                        {
                            _StengerAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _DLIAudiogramTests.Length; i++)
                        {
                            _DLIAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _DLFAudiogramTests.Length; i++)
                        {
                            _DLFAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _SISIAudiogramTests.Length; i++)
                        {
                            _SISIAudiogramTests[i].Encode(bw);
                        }
                        for (int i = 0; i < _DecayAudiogramTests.Length; i++)
                        {
                            _DecayAudiogramTests[i].Encode(bw);
                        }
                        // In Noah mode the speech section is written from new audiograms with the
                        // same counts, sizes and default curve types. The layout is unchanged, but
                        // none of the session's speech results go into _data.
                        if (noah)
                        {
                            SpeechAudiogram[] noah_WR1 = new SpeechAudiogram[_WR1.Length];
                            _WR1.CopyTo(noah_WR1, 0);
                            for (int i = 0; i < noah_WR1.Length; i++)
                            {
                                noah_WR1[i] = new SpeechAudiogram(24, "WR1SpeechAudiogram");
                                noah_WR1[i].MeasCond.CurveType = CurveType.WR1_UnAided;
                                noah_WR1[i].Encode(bw);
                            }
                            SpeechAudiogram[] noah_WR2 = new SpeechAudiogram[_WR2.Length];
                            _WR2.CopyTo(noah_WR2, 0);
                            for (int i = 0; i < noah_WR2.Length; i++)
                            {
                                noah_WR2[i] = new SpeechAudiogram(24, "WR2SpeechAudiogram");
                                noah_WR2[i].MeasCond.CurveType = CurveType.WR2_UnAided;
                                noah_WR2[i].Encode(bw);
                            }
                            SpeechAudiogram[] noah_MCL = new SpeechAudiogram[_MCL.Length];
                            _MCL.CopyTo(noah_MCL, 0);
                            for (int i = 0; i < noah_MCL.Length; i++)
                            {
                                noah_MCL[i] = new SpeechAudiogram(1, "MCLSpeechAudiogram");
                                noah_MCL[i].MeasCond.CurveType = CurveType.MCL_UnAided;
                                noah_MCL[i].Encode(bw);
                            }
                            SpeechAudiogram[] noah_UCL = new SpeechAudiogram[_UCL.Length];
                            _UCL.CopyTo(noah_UCL, 0);
                            for (int i = 0; i < noah_UCL.Length; i++)
                            {
                                noah_UCL[i] = new SpeechAudiogram(1, "UCLSpeechAudiogram");
                                noah_UCL[i].MeasCond.CurveType = CurveType.UCL_UnAided;
                                noah_UCL[i].Encode(bw);
                            }
                        }
                        else
                        {
                            // Normal mode writes WR2 before WR1, the same order in which ParseData
                            // reads them.
                            for (int i = 0; i < _WR2.Length; i++)
                            {
                                _WR2[i].Encode(bw);
                            }
                            for (int i = 0; i < _WR1.Length; i++)
                            {
                                _WR1[i].Encode(bw);
                            }
                            for (int i = 0; i < _MCL.Length; i++)
                            {
                                _MCL[i].Encode(bw);
                            }
                            for (int i = 0; i < _UCL.Length; i++)
                            {
                                _UCL[i].Encode(bw);
                            }
                        }

                        // Both notes objects are written with the tone-notes layout, followed by
                        // the four tone averages. On reading, ParseData skips two 404-byte regions
                        // after the speech section and then reads the averages as four Int16
                        // values.
                        EncodeToneMeasurementNotes(bw, _toneMeasurementNotes);
                        EncodeToneMeasurementNotes(bw, _speechNotes);
                        bw.Write(_toneAvgCalcValues.LeftEar1);
                        bw.Write(_toneAvgCalcValues.LeftEar2);
                        bw.Write(_toneAvgCalcValues.RightEar1);
                        bw.Write(_toneAvgCalcValues.RightEar2);                     
                    }
                    _data = ms.ToArray();
                }

                using (MemoryStream ms = new MemoryStream())
                {
                    using (BlobWriter bw = new BlobWriter(ms))
                    {
                        // The private blob starts with four wide-char fields of 100, 100, 100 and
                        // 1000 characters, followed by the QuickSIN, Weber and speech-material
                        // sections. ParseData reads them back in this order.
                        bw.WriteStringWChars(TestMethod, 100);
                        bw.WriteStringWChars(Department, 100);
                        bw.WriteStringWChars(FirmSchool, 100);
                        bw.WriteStringWChars(Notes, 1000);
                        EncodeQuickSINTests(bw);
                        EncodeWeberTest(bw);
                        EncodeSpeechMaterial(bw);                        
                    }
                    _privateData = ms.ToArray();
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                throw;
            }
        }

        private void EncodeSpeechMaterial(BlobWriter bw)
        {
            // Writes a two-character material ID for each of the 12 slots of WR1, WR2, MCL and
            // UCL, in that order, as one 96-character string. A slot without material gives "00",
            // and ID 7 gives "07". This order starts with WR1, while the speech audiograms in
            // _data start with WR2.
            List<SpeechAudiogram[]> speechAudArrayList = new List<SpeechAudiogram[]>();
            speechAudArrayList.Add(_WR1);
            speechAudArrayList.Add(_WR2);
            speechAudArrayList.Add(_MCL);
            speechAudArrayList.Add(_UCL);
            StringBuilder sb = new StringBuilder();
            string speechMatID = string.Empty;
            foreach (SpeechAudiogram[] saArray in speechAudArrayList)
            {
                for (int i = 0; i < 12; i++)
                {
                    if (saArray[i].SpeechMaterial == null)
                    {
                        speechMatID = "00";
                    }
                    else
                    {
                        speechMatID = string.Empty;
                        if (saArray[i].SpeechMaterial.SpeechMaterialID < 10)
                        {
                            speechMatID = "0";
                        }
                        speechMatID += saArray[i].SpeechMaterial.SpeechMaterialID.ToString();
                    }
                    sb.Append(speechMatID);
                }
            }
            bw.WriteStringWChars(sb.ToString(), 4 * 12 * 2);//Each speech frequency has an id represented by a 2 letter id. Element number * 2
        }

        private void EncodeToneMeasurementNotes(BlobWriter bw, NoahMeasurementNotes toneMeasurementNotes)
        {
            // Each text field is written as its length value followed by the text, through
            // WriteStringWChars at widths of 41, 41, 25, 7, 41 and 41 characters.
            bw.Write(toneMeasurementNotes.LenMakeModel);
            bw.WriteStringWChars(toneMeasurementNotes.MakeModel, 41);

            bw.Write(toneMeasurementNotes.LenSerialNo);
            bw.WriteStringWChars(toneMeasurementNotes.SerialNo, 41);

            bw.Write(toneMeasurementNotes.DateOfLastCalibration.LenDateAndTime);
            bw.WriteStringWChars(toneMeasurementNotes.DateOfLastCalibration.DateTime.ToString(), 25);
            bw.Write(toneMeasurementNotes.DateOfLastCalibration.LenTimeDifferential);
            bw.WriteStringWChars(toneMeasurementNotes.DateOfLastCalibration.TimeDifferential, 7);

            bw.Write(toneMeasurementNotes.LenTestMethod);
            bw.WriteStringWChars(toneMeasurementNotes.TestMethod, 41);
            bw.Write(toneMeasurementNotes.LenTestReliability);
            bw.WriteStringWChars(toneMeasurementNotes.TestReliability, 41);

        }

        private void EncodeQuickSINTests(BlobWriter bw)
        {

            // The blob always holds 20 test records. Real tests fill the first records, and
            // objects made by QuickSINTest("") fill the rest.
            QuickSINTest[] noah_quickSINTests = new QuickSINTest[20];
            for (int i = 0; i < noah_quickSINTests.Length; i++)
            {
                noah_quickSINTests[i] = new QuickSINTest("");
            }

            // Undefined tests are removed from the session's own list, so encoding also changes
            // QuickSINTests. More than 20 remaining tests make the CopyTo below throw, which
            // EncodeData traces and rethrows.
            _quickSINTests.RemoveAll(delegate(QuickSINTest qt)
            {
                return qt.EarIndex == NOAH_UNDEF_INT;
            }
            );

            _quickSINTests.ToArray().CopyTo(noah_quickSINTests, 0);

            for (int j = 0; j < noah_quickSINTests.Length; j++)
            {
                bw.Write(noah_quickSINTests[j].EarIndex);
                bw.Write(noah_quickSINTests[j].SignalOutput);
                bw.Write(noah_quickSINTests[j].PresentationLevel);
                bw.WriteStringWChars(noah_quickSINTests[j].FriendlyName, 10);
                bw.WriteStringWChars(noah_quickSINTests[j].Note, 260);
                
                // Each test likewise gets exactly 20 list records. Lists named "List  " are
                // removed from the test's own list before copying, and empty lists fill the unused
                // records.
                QuickSINList[] noah_quickSINLists = new QuickSINList[20];
                for (int i = 0; i < noah_quickSINLists.Length; i++)
                {
                    noah_quickSINLists[i] = new QuickSINList(new QuickSINMaterialList());
                }

                noah_quickSINTests[j].QuickSINLists.RemoveAll(delegate(QuickSINList ql)
                {
                    return ql.FriendlyName == "List  ";
                }
                );

                noah_quickSINTests[j].QuickSINLists.ToArray().CopyTo(noah_quickSINLists, 0);

                for (int i = 0; i < noah_quickSINLists.Length; i++)
                {
                    bw.WriteStringWChars(noah_quickSINLists[i].QSMaterialList.Listnumber, 10);
                    bw.Write(noah_quickSINLists[i].QSMaterialList.TrackID);
                    if (noah_quickSINLists[i].Practice) { bw.Write((short)1); } else { bw.Write((short)0); }

                    // Each list is written as six sentences, and each sentence as one short per
                    // keyword: 1 for true, 0 for false. The keyword count comes from
                    // QuickSINSentence itself, and ParseQuickSINTests reads the same count back.
                    QuickSINSentence[] noah_quickSINSentence = new QuickSINSentence[6];
                    noah_quickSINLists[i].QuickSINSentences.CopyTo(noah_quickSINSentence, 0);
                    for (int si = 0; si < noah_quickSINSentence.Length; si++)
                    {
                        for (int ki = 0; ki < noah_quickSINSentence[si].Keywords.Length; ki++)
                        {
                            if (noah_quickSINSentence[si].Keywords[ki]) { bw.Write((short)1); } else { bw.Write((short)0); }
                        }
                    }
                }
            }
        }

        private void EncodeWeberTest(BlobWriter bw)
        {
            // Delegates to the Weber audiogram's own curve encoding, which ParseWeberTest
            // reverses.
            _weberAudiogram.EncodeAudioPointCurve(bw);
        }

        public bool ParseData(bool parsePrivate)
        {
            // Fills the existing slot objects from _data. When parsePrivate is set and
            // _privateData is long enough, it also fills the text fields, QuickSIN tests, Weber
            // curve and speech material from _privateData. Any exception returns false, and slots
            // parsed before the failure keep their new contents.
            try
            {
                using (MemoryStream ms = new MemoryStream(_data))
                {
                    using (BlobReader br = new BlobReader(ms))
                    {

                        //Tone and Speech, It can now handle Old Speech session, converting to this new format.
                        if (!OnlyParseOldSpeechSession && br.BaseStream.Length >= 36128) //Check for speechsessions
                        {
                            for (int i = 0; i < _pureToneAudiogramTests.Length; i++)
                            {
                                _pureToneAudiogramTests[i].Parse(br);
                                // Only slots that turn out to hold data are marked initialized. An
                                // empty parsed slot keeps its earlier IsInitialized value, so the
                                // three air slots claimed by InitObjects stay claimed.
                                if (_pureToneAudiogramTests[i].HasData)
                                {
                                    _pureToneAudiogramTests[i].IsInitialized = true;
                                }
                            }
                            for (int i = 0; i < _MCLAudiogramTests.Length; i++)
                            {
                                _MCLAudiogramTests[i].Parse(br);
                                if (_MCLAudiogramTests[i].HasData)
                                {
                                    _MCLAudiogramTests[i].IsInitialized = true;
                                }
                            }
                            for (int i = 0; i < _UCLAudiogramTests.Length; i++)
                            {
                                _UCLAudiogramTests[i].Parse(br);
                                if (_UCLAudiogramTests[i].HasData)
                                {
                                    _UCLAudiogramTests[i].IsInitialized = true;
                                }
                            }
                            for (int i = 0; i < _ABLBAudiogramTests.Length; i++)
                            {
                                _ABLBAudiogramTests[i].Parse(br);
                            }
                            for (int i = 0; i < _StengerAudiogramTests.Length; i++)
                            {
                                _StengerAudiogramTests[i].Parse(br);
                            }
                            for (int i = 0; i < _DLIAudiogramTests.Length; i++)
                            {
                                _DLIAudiogramTests[i].Parse(br);
                            }
                            for (int i = 0; i < _DLFAudiogramTests.Length; i++)
                            {
                                _DLFAudiogramTests[i].Parse(br);
                            }
                            for (int i = 0; i < _SISIAudiogramTests.Length; i++)
                            {
                                _SISIAudiogramTests[i].Parse(br);
                            }
                            for (int i = 0; i < _DecayAudiogramTests.Length; i++)
                            {
                                _DecayAudiogramTests[i].Parse(br);
                            }
                        }

                        // Speech arrays are read in the WR2, WR1, MCL, UCL order that EncodeData
                        // writes. When the tone check above fails, reading starts here at the
                        // beginning of the blob, so a short blob begins directly with speech data.
                        for (int i = 0; i < _WR2.Length; i++)
                        {
                            _WR2[i].Parse(br);
                            if (_WR2[i].HasData)
                            {
                                // Here the flag is set for any speech slot with data, whatever its
                                // channel count. ParseSpeechMaterial can only add to the flags
                                // afterwards, never clear this one.
                                HasSpeechDataProp = true;
                                _WR2[i].IsInitialized = true;
                                // A slot whose Condition1 is Aided1 or Aided2 is moved to the
                                // aided curve type, so later lookups must ask for WR2_Aided rather
                                // than WR2_UnAided to find it.
                                if (_WR2[i].MeasCond.Condition1 == HiCondition.Aided1 || _WR2[i].MeasCond.Condition1 == HiCondition.Aided2)
                                {
                                    _WR2[i].MeasCond.CurveType = CurveType.WR2_Aided;
                                }
                            }
                        }
                        for (int i = 0; i < _WR1.Length; i++)
                        {
                            _WR1[i].Parse(br);
                            if (_WR1[i].HasData)
                            {
                                HasSpeechDataProp = true;
                                _WR1[i].IsInitialized = true; 
                                if (_WR1[i].MeasCond.Condition1 == HiCondition.Aided1 || _WR1[i].MeasCond.Condition1 == HiCondition.Aided2)
                                {
                                    _WR1[i].MeasCond.CurveType = CurveType.WR1_Aided;
                                }
                            }
                        }
                        for (int i = 0; i < _MCL.Length; i++)
                        {
                            _MCL[i].Parse(br);
                            if (_MCL[i].HasData)
                            {
                                HasSpeechDataProp = true;
                                _MCL[i].IsInitialized = true;
                                if (_MCL[i].MeasCond.Condition1 == HiCondition.Aided1 || _MCL[i].MeasCond.Condition1 == HiCondition.Aided2)
                                {
                                    _MCL[i].MeasCond.CurveType = CurveType.MCL_Aided;
                                }
                            }
                        }
                        for (int i = 0; i < _UCL.Length; i++)
                        {
                            _UCL[i].Parse(br);
                            if (_UCL[i].HasData)
                            {
                                HasSpeechDataProp = true;
                                _UCL[i].IsInitialized = true;
                                if (_UCL[i].MeasCond.Condition1 == HiCondition.Aided1 || _UCL[i].MeasCond.Condition1 == HiCondition.Aided2)
                                {
                                    _UCL[i].MeasCond.CurveType = CurveType.UCL_Aided;
                                }
                            }
                        }

                        // Unused Speech Audiograms
                        br.ReadBytes(404); // 101 * 4byte = 404 byte audiometer data

                        //Tone Measurement Notes
                        br.ReadBytes(404); // 25(LenDateAndTime) + 7 (LenTimeDifferential) + 5(LenDateAndTime and LenTimeDifferential) + 41(LenMakeModel) + 5(LenDateAndTime and LenTimeDifferential) + 25(LenSerialNo) + 41(LenTestMethod) + 41(LenTestReliability) = 202 * 2 = 404

                        // Tone average values, four shorts = 8
                        _toneAvgCalcValues.LeftEar1 = br.ReadInt16();
                        _toneAvgCalcValues.LeftEar2 = br.ReadInt16();
                        _toneAvgCalcValues.RightEar1 = br.ReadInt16();
                        _toneAvgCalcValues.RightEar2 = br.ReadInt16();
                    }
                }

                // The private blob is read only when it is at least 47120 bytes long. The Weber
                // and speech-material sections each need a longer blob; a shorter one leaves the
                // Weber curve and the speech channel counts as they were.
                if (parsePrivate && _privateData != null && _privateData.Length >= 47120)
                {
                    using (MemoryStream ms = new MemoryStream(_privateData))
                    {
                        using (BlobReader br = new BlobReader(ms))
                        {
                            TestMethod = br.ReadStringWChars(100).Trim('\0');
                            Department = br.ReadStringWChars(100).Trim('\0');
                            FirmSchool = br.ReadStringWChars(100).Trim('\0');
                            Notes = br.ReadStringWChars(1000).Trim('\0');
                            ParseQuickSINTests(br);
                            if (_privateData.Length >= 47186) ParseWeberTest(br);
                            if (_privateData.Length >= 47389) ParseSpeechMaterial(br);
                        }
                    }
                }
  
                // Runs after every tone slot has been parsed and marked, so _onlySpeech reflects
                // the blob just read.
                _onlySpeech = OnlySpeech();
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }


        private void ParseSpeechMaterial(BlobReader br)
        {
            string speechMatID = br.ReadStringWChars(4 * 12 * 2);
            List<SpeechAudiogram[]> speechAudArrayList = new List<SpeechAudiogram[]>();
            speechAudArrayList.Add(_WR1);
            speechAudArrayList.Add(_WR2);
            speechAudArrayList.Add(_MCL);
            speechAudArrayList.Add(_UCL);
            foreach (SpeechAudiogram[] saArray in speechAudArrayList)
            {
                // Each array owns 24 characters of the ID string, starting at its position in the
                // list times 24, with two characters per slot. For example, slot 3 of WR2 reads
                // characters 30 and 31. int.TryParse yields 0 for non-numeric text, so such slots
                // are skipped along with "00".
                int voiceSelStart = speechAudArrayList.IndexOf(saArray) * 24;
                for (int i = 0; i < 12; i++)
                {
                    int currID = -1;
                    int.TryParse(speechMatID.Substring(voiceSelStart, 2), out currID);
                    if (currID > 0)                    
                    {
                           // The parsed ID only selects which slots to update. The channel count
                           // itself comes from the SpeechMaterial object already attached to the
                           // slot.
                           saArray[i].SpeechMaterialChannels = saArray[i].SpeechMaterial.Channels;                   
                           // A matching slot can only set the flags, so a later slot does not
                           // clear what an earlier one found.
                           HasSpeechDataProp |= saArray[i].SpeechMaterialChannels == 1 && saArray[i].HasData;                           
                           HasDualSpeechDataProp |= saArray[i].SpeechMaterialChannels == 2 && saArray[i].HasData;
                    }
                    voiceSelStart += 2;
                }
            }
        }

        private void ParseQuickSINTests(BlobReader br)
        {
            // Reads exactly 20 test records with 20 lists each, mirroring EncodeQuickSINTests
            // field by field, so the two methods must change together.
            QuickSINTest[] noah_quickSINTests = new QuickSINTest[20];
            for (int i = 0; i < noah_quickSINTests.Length; i++)
            {
                noah_quickSINTests[i] = new QuickSINTest("");
            }

            for (int i = 0; i < noah_quickSINTests.Length; i++)
            {
                noah_quickSINTests[i].EarIndex = br.ReadInt16();
                noah_quickSINTests[i].SignalOutput = br.ReadInt16();
                noah_quickSINTests[i].PresentationLevel = br.ReadInt16();
                noah_quickSINTests[i].FriendlyName = br.ReadStringWChars(10).Trim('\0');
                noah_quickSINTests[i].Note = br.ReadStringWChars(260).Trim('\0');
                
                QuickSINList[] quickSINLists = new QuickSINList[20];
                for (int j = 0; j < quickSINLists.Length; j++)
                {
                    quickSINLists[j] = new QuickSINList(new QuickSINMaterialList());
                }
                for (int l = 0; l < quickSINLists.Length; l++)
                {
                    quickSINLists[l].QSMaterialList.Listnumber = br.ReadStringWChars(10).Trim('\0');
                    quickSINLists[l].QSMaterialList.TrackID = br.ReadInt16();
                    // Practice and keyword flags are stored as shorts, and only the value 1 counts
                    // as true.
                    short prac = br.ReadInt16();
                    quickSINLists[l].Practice = (prac == 1);

                    QuickSINSentence[] sentenceList = new QuickSINSentence[6];
                    for (int si = 0; si < sentenceList.Length; si++)
                    {
                        sentenceList[si] = new QuickSINSentence();
                    }
                    for (int si = 0; si < sentenceList.Length; si++)
                    {
                        for (int ki = 0; ki < sentenceList[si].Keywords.Length; ki++)
                        {
                            short keyword = br.ReadInt16();
                            sentenceList[si].Keywords[ki] = (keyword == 1);
                        }
                    }
                    sentenceList.CopyTo(quickSINLists[l].QuickSINSentences, 0);
                }
                noah_quickSINTests[i].QuickSINLists = new List<QuickSINList>(quickSINLists);
            }
            // The parsed tests replace the session's list outright. The QuickSIN flag is set if
            // any record has a defined EarIndex. Then undefined records and lists named "List  "
            // are dropped, matching what encoding removes.
            _quickSINTests = new List<QuickSINTest>(noah_quickSINTests);
            foreach (QuickSINTest qst in _quickSINTests)
            {
                if (qst.EarIndex != NOAH_UNDEF_INT)
                {
                    HasQuickSINDataProp = true;
                }
            }

            _quickSINTests.RemoveAll(delegate(QuickSINTest q)
            {
                return q.EarIndex == NOAH_UNDEF_INT;
            }
            );

            _quickSINTests.ForEach(delegate(QuickSINTest q)
            {
                q.QuickSINLists.RemoveAll(delegate(QuickSINList ql)
                {
                    return ql.FriendlyName == "List  ";
                }
                );
            });
        }

        private void ParseWeberTest(BlobReader br)
        {
            WeberAudiogram.ParseAudioPointCurve(br);
        }
        #endregion Data Blob

        public AudioPointStatus MapAC_OldStatusToNew(short oldStatus)
        {
            // Old codes 1 and 3 both become Heard and 2 and 4 both become NoResponse, so the
            // masking distinction is lost. Code 0 becomes DidNotTest, and any other value, such as
            // 5 or -1, becomes Init.
            switch (oldStatus)
            {
                case 0:
                    return AudioPointStatus.DidNotTest;
                case 1:
                    return AudioPointStatus.Heard;
                case 2:
                    return AudioPointStatus.NoResponse;
                case 3:
                    return AudioPointStatus.Heard;
                case 4:
                    return AudioPointStatus.NoResponse;
                default:
                    return AudioPointStatus.Init;
            }

        }

        private int MapNewStatusToOld(AudioPointStatus status, bool maskingEnabled)
        {
            switch (status)
            {
                case AudioPointStatus.Heard:
                    if (!maskingEnabled)
                    {
                        return 1;
                    }
                    else
                    {
                        return 3;
                    }
                    
                case AudioPointStatus.NoResponse:
                    if (!maskingEnabled)
                    {
                        return 2;
                    }
                    else
                    {
                        return 4;
                    }
                    
                case AudioPointStatus.DidNotTest:
                    return 0;
                default:
                    return 0;
            }
        }

        public PureToneAudiogram GetAudiogramFromOldACType(string type)
        {
            PureToneAudiogram rValue = null;
            // Maps old type strings onto the HL_UnAided air or bone audiogram of the matching
            // side, with masked and unmasked names sharing one audiogram. An existing audiogram is
            // reused and a new one is created only otherwise. Any other string returns null, and
            // so does a full slot array.
            switch (type)
            {
                case "AIR_L":
                case "AIR_MASK_L":
                    {
                        rValue = GetPureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_UnAided);
                        if (rValue == null)
                        {
                            rValue = CreatePureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_UnAided);
                        }
                    } break;
                case "AIR_R":
                case "AIR_MASK_R":
                    {
                        rValue = GetPureToneAudiogram(SignalOutput.AirConductorRight, CurveType.HL_UnAided);
                        if (rValue == null)
                        {
                            rValue = CreatePureToneAudiogram(SignalOutput.AirConductorRight, CurveType.HL_UnAided);
                        }
                    } break;
                case "BONE_L":
                case "BONE_MASK_L":
                    {
                        rValue = GetPureToneAudiogram(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided);
                        if (rValue == null)
                        {
                            rValue = CreatePureToneAudiogram(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided);
                        }
                    } break;
                case "BONE_R":
                case "BONE_MASK_R":
                    {
                        rValue = GetPureToneAudiogram(SignalOutput.BoneConductorRight, CurveType.HL_UnAided);
                        if (rValue == null)
                        {
                            rValue = CreatePureToneAudiogram(SignalOutput.BoneConductorRight, CurveType.HL_UnAided);
                        }
                    } break;
                default:
                    break;
            }
            return rValue;
        }
    }
}
