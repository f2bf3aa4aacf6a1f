/*
 * Describes the measurement conditions of one curve. Most settings come in pairs, numbered 1 and
 * 2, with identical defaults. Each numeric setting starts at the sentinel -32767, each enum at its
 * "No..."/"NotUsed" member, and each string empty, so unset values stay distinguishable. The four
 * index fields, by contrast, start at 0. The two text methods report only SignalOutput1 and
 * CurveType.
 */
namespace VelveNix.BusinessLogic.Concepts
{
    public class MeasCond
    {
        /// <summary>
        /// The sentinel used to mark "undefined" for every short setting below. It is the same
        /// value the other record classes in this namespace use.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        /// <summary>
        /// These indexes have no initializer, so they default to 0. That is a valid-looking index,
        /// not the sentinel, so an unset index cannot be told apart from index 0.
        /// </summary>
        private int testIndex;
        private int earIndex;
        private int aidIndex;
        private int outputIndex;

        private SignalType _signalType1 = SignalType.NoSignalApplied;
        private SignalType _signalType2 = SignalType.NoSignalApplied;
        /// <summary>
        /// The paired short settings all start undefined. A field set to 0 therefore means a real
        /// value of 0, not "missing".
        /// </summary>
        private short _warbleModFreq1 = NOAH_UNDEF_INT;
        private short _warbleModFreq2 = NOAH_UNDEF_INT;
        private short _warbleModSize1 = NOAH_UNDEF_INT;
        private short _warbleModSize2 = NOAH_UNDEF_INT;
        private AuxiliaryParameter_Type _AUXParm1 = AuxiliaryParameter_Type.NoAuxiliaryParameter;
        private AuxiliaryParameter_Type _AUXParm2 = AuxiliaryParameter_Type.NoAuxiliaryParameter;
        private SignalOutput _signalOutput1 = SignalOutput.NoSignalOutput;
        private SignalOutput _signalOutput2 = SignalOutput.NoSignalOutput;
        private PresentType _presentType1 = PresentType.NoPresentationType;
        private PresentType _presentType2 = PresentType.NoPresentationType;
        private short _pulseModFreq1 = NOAH_UNDEF_INT;
        private short _pulseModFreq2 = NOAH_UNDEF_INT;
        private short _pulseDutyCycle1 = NOAH_UNDEF_INT;
        private short _pulseDutyCycle2 = NOAH_UNDEF_INT;
        private short _AMModSize1 = NOAH_UNDEF_INT;
        private short _AMModSize2 = NOAH_UNDEF_INT;
        private short _FMModSize1 = NOAH_UNDEF_INT;
        private short _FMModSize2 = NOAH_UNDEF_INT;
        private short _onTime1 = NOAH_UNDEF_INT;
        private short _onTime2 = NOAH_UNDEF_INT;
        private short _offTime1 = NOAH_UNDEF_INT;
        private short _offTime2 = NOAH_UNDEF_INT;
        private short _SISIParm1 = NOAH_UNDEF_INT;
        private short _SISIParm2 = NOAH_UNDEF_INT;
        private TransType _transType1 = TransType.NoTransducerType;
        private TransType _transType2 = TransType.NoTransducerType;
        private TransCalStand _transCalStand1 = TransCalStand.NoTransducerCalibrationStandard;
        private TransCalStand _transCalStand2 = TransCalStand.NoTransducerCalibrationStandard;
        private dBWeighting _dbWeighting1 = dBWeighting.NodBWeighting;
        private dBWeighting _dbWeighting2 = dBWeighting.NodBWeighting;
        private HiCondition _condition1 = HiCondition.NoCondition;
        private HiCondition _condition2 = HiCondition.NoCondition;
        private SpeechThresholdType _speechThresType = SpeechThresholdType.NotUsed;
        /// <summary>
        /// The length fields start at the sentinel while their matching strings start empty.
        /// Nothing computes one from the other, so a caller that changes a string must set its
        /// length separately if the two have to agree.
        /// </summary>
        private short _lenTransDescr = NOAH_UNDEF_INT;
        private short _lenHIDescr = NOAH_UNDEF_INT;
        private short _lenAUXParmDescr = NOAH_UNDEF_INT;
        private short _lenWordListName = NOAH_UNDEF_INT;
        private string _transDescr = "";
        private string _HIDescr = "";
        private string _AUXParmDescr = "";
        private string _wordListName = "";

        /// <summary>
        /// A new instance is treated as an unaided HL curve until CurveType is changed.
        /// </summary>
        private CurveType _curveType = CurveType.HL_UnAided;

        public MeasCond()
        {

        }

        /// <summary>
        /// Builds a compact line in the form "&lt;SignalOutput1&gt;,CurveType:&lt;CurveType&gt;".
        /// With all defaults this gives "NoSignalOutput,CurveType:HL_UnAided".
        /// </summary>
        public string ToStringLog()
        {
            return SignalOutput1.ToString()+",CurveType:"+this.CurveType.ToString();
        }

        /// <summary>
        /// Declared without override, so it hides object.ToString instead of replacing it. It runs
        /// only when called through a MeasCond-typed reference. Through an object reference, string
        /// concatenation, interpolation or data binding, the inherited version runs. With defaults
        /// the text is "MeasCond: SignalOutput:NoSignalOutput,CurveType:HL_UnAided".
        /// </summary>
        public string ToString()
        {
            return "MeasCond: SignalOutput:" + SignalOutput1.ToString() + ",CurveType:" + this.CurveType.ToString();
        }

        /// <summary>
        /// Each property below reads and writes its matching field directly, with no range or
        /// consistency checks. Any short value, the sentinel included, is accepted.
        /// </summary>
        public CurveType CurveType { get => _curveType; set => _curveType = value; }
        public short WarbleModSize2 { get => _warbleModSize2; set => _warbleModSize2 = value; }
        public short WarbleModSize1 { get => _warbleModSize1; set => _warbleModSize1 = value; }
        public short PulseModFreq2 { get => _pulseModFreq2; set => _pulseModFreq2 = value; }
        public short PulseModFreq1 { get => _pulseModFreq1; set => _pulseModFreq1 = value; }
        public HiCondition Condition2 { get => _condition2; set => _condition2 = value; }
        public short LenWordListName { get => _lenWordListName; set => _lenWordListName = value; }
        public string WordListName { get => _wordListName; set => _wordListName = value; }
        public string AUXParmDescr { get => _AUXParmDescr; set => _AUXParmDescr = value; }
        public string HIDescr { get => _HIDescr; set => _HIDescr = value; }
        public string TransDescr { get => _transDescr; set => _transDescr = value; }
        public short LenAUXParmDescr { get => _lenAUXParmDescr; set => _lenAUXParmDescr = value; }
        public short LenHIDescr { get => _lenHIDescr; set => _lenHIDescr = value; }
        public short LenTransDescr { get => _lenTransDescr; set => _lenTransDescr = value; }
        public SpeechThresholdType SpeechThresType { get => _speechThresType; set => _speechThresType = value; }
        public HiCondition Condition1 { get => _condition1; set => _condition1 = value; }
        public dBWeighting DbWeighting2 { get => _dbWeighting2; set => _dbWeighting2 = value; }
        public dBWeighting DbWeighting1 { get => _dbWeighting1; set => _dbWeighting1 = value; }
        public TransCalStand TransCalStand2 { get => _transCalStand2; set => _transCalStand2 = value; }
        public TransCalStand TransCalStand1 { get => _transCalStand1; set => _transCalStand1 = value; }
        public TransType TransType2 { get => _transType2; set => _transType2 = value; }
        public TransType TransType1 { get => _transType1; set => _transType1 = value; }
        public short SISIParm2 { get => _SISIParm2; set => _SISIParm2 = value; }
        public short SISIParm1 { get => _SISIParm1; set => _SISIParm1 = value; }
        public short OffTime2 { get => _offTime2; set => _offTime2 = value; }
        public short OffTime1 { get => _offTime1; set => _offTime1 = value; }
        public short OnTime2 { get => _onTime2; set => _onTime2 = value; }
        public short OnTime1 { get => _onTime1; set => _onTime1 = value; }
        public short FMModSize2 { get => _FMModSize2; set => _FMModSize2 = value; }
        public short FMModSize1 { get => _FMModSize1; set => _FMModSize1 = value; }
        public short AMModSize2 { get => _AMModSize2; set => _AMModSize2 = value; }
        public short AMModSize1 { get => _AMModSize1; set => _AMModSize1 = value; }
        public short PulseDutyCycle2 { get => _pulseDutyCycle2; set => _pulseDutyCycle2 = value; }
        public short PulseDutyCycle1 { get => _pulseDutyCycle1; set => _pulseDutyCycle1 = value; }
        public PresentType PresentType2 { get => _presentType2; set => _presentType2 = value; }
        public PresentType PresentType1 { get => _presentType1; set => _presentType1 = value; }
        public SignalOutput SignalOutput2 { get => _signalOutput2; set => _signalOutput2 = value; }
        public SignalOutput SignalOutput1 { get => _signalOutput1; set => _signalOutput1 = value; }
        public AuxiliaryParameter_Type AUXParm2 { get => _AUXParm2; set => _AUXParm2 = value; }
        public SignalType SignalType1 { get => _signalType1; set => _signalType1 = value; }
        public SignalType SignalType2 { get => _signalType2; set => _signalType2 = value; }
        public short WarbleModFreq1 { get => _warbleModFreq1; set => _warbleModFreq1 = value; }
        public short WarbleModFreq2 { get => _warbleModFreq2; set => _warbleModFreq2 = value; }
        public AuxiliaryParameter_Type AUXParm1 { get => _AUXParm1; set => _AUXParm1 = value; }
        /// <summary>
        /// The setters accept any int, including negatives. No bounds are checked here.
        /// </summary>
        public int TestIndex { get => testIndex; set => testIndex = value; }
        public int EarIndex { get => earIndex; set => earIndex = value; }
        public int AidIndex { get => aidIndex; set => aidIndex = value; }
        public int OutputIndex { get => outputIndex; set => outputIndex = value; }
    }
}
