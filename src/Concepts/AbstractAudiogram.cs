/*
 * Holds an audiogram as a list of audio points plus a measurement-condition record, and converts
 * both to and from a binary blob and XML. Parse reads the condition block and then hands the
 * reader to the subclass's point parser. Encode keeps the same order, but first resets the
 * conditions when no point has a defined intensity. XML export writes an AudMeasurementConditions
 * element and one element per point. XML import fills a placeholder audiogram and puts each point
 * in the Curve slot whose index matches its frequency in the static table. The MeasCond object,
 * the Curve list and that frequency table are shared state that several of these paths change in
 * place.
 */
using System;
using System.Xml;
using VelveNix.BusinessLogic.Interfaces;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// Subclasses supply only the binary layout of the points through the two abstract methods.
    /// Condition handling, XML import and export and curve bookkeeping all live here.
    /// </summary>
    public abstract class AbstractAudiogram : ISerializeAbstractAudiogram
    {
        private short _curveCapacity;
        private bool _isInitialized;
        /// <summary>
        /// AddAudioPoint sets this to true once a point with both level and frequency defined
        /// arrives. Nothing in this class sets it back to false, and it decides whether
        /// ExportAudiogramToXML writes anything.
        /// </summary>
        private bool _hasdata;
        /// <summary>
        /// Marks an undefined Int16 value. Points and condition fields equal to it count as unset,
        /// are skipped on XML export and do not turn HasData on.
        /// </summary>
        public const Int16 NOAH_UNDEF_INT = -32767;

        /// <summary>
        /// Reads the points that follow the condition block. Parse calls it right after
        /// ParseMeasCond, so it must start exactly where that method stopped reading.
        /// </summary>
        public abstract void ParseAudioPointCurve(BlobReader br);
        /// <summary>
        /// Writes the points after EncodeMeasCond. Its layout must be the one ParseAudioPointCurve
        /// reads back, or a round trip misplaces every value.
        /// </summary>
        public abstract void EncodeAudioPointCurve(BlobWriter bw);
        //initialize MeasCond object - Type of the NOAH record
        private MeasCond _measCond = new MeasCond();
        //List of Audiopoints
        private System.Collections.Generic.List<AudioPoint> _curve = new System.Collections.Generic.List<AudioPoint>();
        //for debugging
        private string _description = "";
        /// <summary>
        /// Replaced through the EarProtection setter, which also rewrites the transducer
        /// description in _measCond.
        /// </summary>
        private EarProtection _earProtection = new EarProtection();
        //Constructor
        public AbstractAudiogram(Int16 curveCapacity, string description)
        {
            _description = description;
            // This capacity is the bound that AddAudioPoint and InsertAudioPoint enforce, since
            // both append only while Count is below it, so the list never grows past it. A
            // negative curveCapacity makes the List throw ArgumentOutOfRangeException here.
            _curve.Capacity = curveCapacity;
        }
        /// <summary>
        /// Counts the points whose Enabled flag is set; an empty curve gives 0. Subclasses may
        /// override how enabled points are counted.
        /// </summary>
        public virtual int GetNumberofEnabledAudioPoints()
        {
            int numEnabled = 0;
            foreach (AudioPoint element in _curve)
            {
                if (element.Enabled)
                    numEnabled++;
            }
            return numEnabled;
        }
        public void InsertAudioPoint(AudioPoint ap, int index)
        {
            // A valid index overwrites an existing point. Any other index, including a negative
            // one, appends to the end instead, so the point may not land at the position the
            // caller asked for. A full curve drops it, as AddAudioPoint does.
            if (index < _curve.Count & index >= 0)
            {
                // Replacing a slot leaves Count unchanged, so this branch still works on a curve
                // that is already full.
                _curve[index] = ap;
            }
            else if (_curve.Count < _curve.Capacity)
            {
                _curve.Add(ap);
            }
        }
        public virtual void AddAudioPoint(AudioPoint ap)
        {
            // A full curve drops the point without notice, and HasData is then not touched either.
            if (Curve.Count < Curve.Capacity)
            {
                // Both level and frequency must differ from the sentinel. A point with either one
                // undefined is still stored, but it does not mark the audiogram as holding data.
                // HasData is only ever raised here, never lowered.
                if (ap.dBLevel != NOAH_UNDEF_INT & ap.Freq1 != NOAH_UNDEF_INT)
                {
                    HasData = true;
                }
                _curve.Add(ap);
            }
        }
        //Eine Kurve wird eindeutig der Frequenz zugeordnet
        public Int16 GetFreqIndex(Int16 freq)
        {
            // Linear search of the shared frequency table: 1000 gives 4, 125 gives 0, and a value
            // not in the table, such as 1200, gives -1. The index doubles as the slot number in
            // Curve that ParseCurveFromXML writes to.
            for (int i = 0; i < _freqs.Length; i++)
            {
                if (freq == _freqs[i])
                    return Convert.ToInt16(i);
            }
            return -1;
        }

        public override string ToString()
        {
            // Joins the debug description with the two flags. _description is only read here.
            return (_description + ",IsInitialized:" + IsInitialized.ToString() + ",HasData" +
                    HasData.ToString());
        }

        public bool ContainsValidAudioPoints()
        {
            // Only Intensity1 is tested, and the first point with a defined stimulus intensity
            // returns true. An empty curve, or one with every intensity at the sentinel, returns
            // false, and that makes Encode clear the condition enums.
            foreach (AudioPoint item in Curve)
            {
                if (item.Intensity1 != NOAH_UNDEF_INT)
                {
                    return true;
                }
            }
            return false;
        }
        #region "register audiogram"
        //Audiogram decoding
        public void ParseMeasCond(BlobReader br)
        {
            // Fields are read in a fixed order that EncodeMeasCond writes back the same way: 35
            // Int16 values, then four pairs, each an Int16 length followed by a 16-character text.
            // Enum fields are cast without a range check, so an unknown number survives as an
            // unnamed enum value.
            _measCond.SignalType1 = (SignalType)br.ReadInt16();
            _measCond.SignalType2 = (SignalType)br.ReadInt16();
            _measCond.WarbleModFreq1 = br.ReadInt16();
            _measCond.WarbleModFreq2 = br.ReadInt16();
            _measCond.WarbleModSize1 = br.ReadInt16();
            _measCond.WarbleModSize2 = br.ReadInt16();
            _measCond.AUXParm1 = (AuxiliaryParameter_Type)br.ReadInt16();
            _measCond.AUXParm2 = (AuxiliaryParameter_Type)br.ReadInt16();
            _measCond.SignalOutput1 = (SignalOutput)br.ReadInt16();
            _measCond.SignalOutput2 = (SignalOutput)br.ReadInt16();
            // Runs here, before the rest of the block is read, because it needs only
            // SignalOutput1, which is already set above. It derives EarIndex and OutputIndex from
            // it.
            HandleMeasCondMap(_measCond);
            _measCond.PresentType1 = (PresentType)br.ReadInt16();
            _measCond.PresentType2 = (PresentType)br.ReadInt16();
            _measCond.PulseModFreq1 = br.ReadInt16();
            _measCond.PulseModFreq2 = br.ReadInt16();
            _measCond.PulseDutyCycle1 = br.ReadInt16();
            _measCond.PulseDutyCycle2 = br.ReadInt16();
            _measCond.AMModSize1 = br.ReadInt16();
            _measCond.AMModSize2 = br.ReadInt16();
            _measCond.FMModSize1 = br.ReadInt16();
            _measCond.FMModSize2 = br.ReadInt16();
            _measCond.OnTime1 = br.ReadInt16();
            _measCond.OnTime2 = br.ReadInt16();
            _measCond.OffTime1 = br.ReadInt16();
            _measCond.OffTime2 = br.ReadInt16();
            _measCond.SISIParm1 = br.ReadInt16();
            _measCond.SISIParm2 = br.ReadInt16();
            _measCond.TransType1 = (TransType)br.ReadInt16();
            _measCond.TransType2 = (TransType)br.ReadInt16();
            _measCond.TransCalStand1 = (TransCalStand)br.ReadInt16();
            _measCond.TransCalStand2 = (TransCalStand)br.ReadInt16();
            _measCond.DbWeighting1 = (dBWeighting)br.ReadInt16();
            _measCond.DbWeighting2 = (dBWeighting)br.ReadInt16();
            _measCond.Condition1 = (HiCondition)br.ReadInt16();
            _measCond.Condition2 = (HiCondition)br.ReadInt16();
            _measCond.SpeechThresType = (SpeechThresholdType)br.ReadInt16();
            //String ohne Längenangabe: Länge der Strings in separater var, danach String mit der
            _measCond.LenTransDescr = br.ReadInt16();
            // The transducer description is a fixed field of 16 wide characters; trailing NULs are
            // trimmed here so the "#1_"/"#2_" prefix test below and the later XML export see only
            // the text. The other three description fields below are trimmed the same way.
            _measCond.TransDescr = br.ReadStringWChars(16).Trim('\0');
            //Toplevelfall für Delta in MVA referenziert. Nach zusätzlichen Information wird tief gesucht und dann auf den endtypen gemappt
            //Präfix wird dann überschrieben. Aber ohne Präfix 
            if (_measCond.TransDescr.StartsWith("#1_") || _measCond.TransDescr.StartsWith("#2_"))
            {
                //Zusätzliche Metadata lesen und in Curve ablegen präfix <- User1 <- Delta
                if (_measCond.TransDescr.StartsWith("#1_"))
                {
                    // Example: a stored description "#1_42" sets CurveType to User1 and leaves
                    // TransDescr as "42", and "#2_42" gives User2. Without either prefix,
                    // CurveType keeps whatever value it already had. The EarProtection setter is
                    // what writes these prefixes.
                    _measCond.CurveType = CurveType.User1;
                }
                else if (_measCond.TransDescr.StartsWith("#2_"))
                {
                    _measCond.CurveType = CurveType.User2;
                }
                // Once the prefix is stripped, encoding again writes the description without it,
                // unless the EarProtection setter has been used in between.
                _measCond.TransDescr = _measCond.TransDescr.Remove(0, 3);    //Remove #1_ or #2_
            }
            // The stored length is kept as read but is not used to cut the text. Every text field
            // takes 16 characters in the blob, whatever its length value says.
            _measCond.LenHIDescr = br.ReadInt16();
            _measCond.HIDescr = br.ReadStringWChars(16).Trim('\0');
            _measCond.LenAUXParmDescr = br.ReadInt16();
            _measCond.AUXParmDescr = br.ReadStringWChars(16).Trim('\0');
            _measCond.LenWordListName = br.ReadInt16();
            _measCond.WordListName = br.ReadStringWChars(16).Trim('\0');
        }

        public void EncodeMeasCond(BlobWriter bw)
        {
            // Must mirror ParseMeasCond field for field. Changing the order in one without the
            // other shifts every later value, including the points that follow the block.
            bw.Write((Int16)_measCond.SignalType1);
            bw.Write((Int16)_measCond.SignalType2);
            bw.Write(_measCond.WarbleModFreq1);
            bw.Write(_measCond.WarbleModFreq2);
            bw.Write(_measCond.WarbleModSize1);
            bw.Write(_measCond.WarbleModSize2);
            bw.Write((Int16)_measCond.AUXParm1);
            bw.Write((Int16)_measCond.AUXParm2);
            bw.Write((Int16)_measCond.SignalOutput1);
            bw.Write((Int16)_measCond.SignalOutput2);
            bw.Write((Int16)_measCond.PresentType1);
            bw.Write((Int16)_measCond.PresentType2);
            bw.Write(_measCond.PulseModFreq1);
            bw.Write(_measCond.PulseModFreq2);
            bw.Write(_measCond.PulseDutyCycle1);
            bw.Write(_measCond.PulseDutyCycle2);
            bw.Write(_measCond.AMModSize1);
            bw.Write(_measCond.AMModSize2);
            bw.Write(_measCond.FMModSize1);
            bw.Write(_measCond.FMModSize2);
            bw.Write(_measCond.OnTime1);
            bw.Write(_measCond.OnTime2);
            bw.Write(_measCond.OffTime1);
            bw.Write(_measCond.OffTime2);
            bw.Write(_measCond.SISIParm1);
            bw.Write(_measCond.SISIParm2);
            bw.Write((Int16)_measCond.TransType1);
            bw.Write((Int16)_measCond.TransType2);
            bw.Write((Int16)_measCond.TransCalStand1);
            bw.Write((Int16)_measCond.TransCalStand2);
            //dB weighting is always stored as HL
            _measCond.DbWeighting1 = dBWeighting.HL;
            _measCond.DbWeighting2 = dBWeighting.HL;

            // The assignment above also changes the live MeasCond, so a later XML export shows HL.
            // It also replaces the NodBWeighting that Encode sets for an audiogram without valid
            // points, so HL is what gets written even then.
            bw.Write(((Int16)_measCond.DbWeighting1));
            bw.Write(((Int16)_measCond.DbWeighting2));
            bw.Write((Int16)_measCond.Condition1);
            bw.Write((Int16)_measCond.Condition2);
            bw.Write((Int16)_measCond.SpeechThresType);
            // Lengths are written as held in MeasCond and are not recomputed from the texts. The
            // texts may have been changed since by the EarProtection setter or by XML import.
            bw.Write((Int16)_measCond.LenTransDescr);
            bw.WriteStringWChars(_measCond.TransDescr, 16);
            bw.Write((Int16)_measCond.LenHIDescr);
            bw.WriteStringWChars(_measCond.HIDescr, 16);
            bw.Write((Int16)_measCond.LenAUXParmDescr);
            bw.WriteStringWChars(_measCond.AUXParmDescr, 16);
            bw.Write((Int16)_measCond.LenWordListName);
            bw.WriteStringWChars(_measCond.WordListName, 16);
        }

        /// <summary>
        /// Maps SignalOutput1 values 2 to 13 onto an ear index that cycles 0, 1, 2 and an output
        /// index grouped by threes: 2-4 give output 0, 5-7 give output 3, 8-10 give output 1 and
        /// 11-13 give output 2. Example: 9 gives ear 1 and output 1. Any other value leaves both
        /// indices unchanged, and SignalOutput2 is never looked at.
        /// </summary>
        public void HandleMeasCondMap(MeasCond measCond)
        {
            switch ((int)measCond.SignalOutput1)
            {
                case 2:
                    measCond.EarIndex = 0;
                    measCond.OutputIndex = 0;
                    break;
                case 3:
                    measCond.EarIndex = 1;
                    measCond.OutputIndex = 0;
                    break;
                case 4:
                    measCond.EarIndex = 2;
                    measCond.OutputIndex = 0;
                    break;
                case 5:
                    measCond.EarIndex = 0;
                    measCond.OutputIndex = 3;
                    break;
                case 6:
                    measCond.EarIndex = 1;
                    measCond.OutputIndex = 3;
                    break;
                case 7:
                    measCond.EarIndex = 2;
                    measCond.OutputIndex = 3;
                    break;
                case 8:
                    measCond.EarIndex = 0;
                    measCond.OutputIndex = 1;
                    break;
                case 9:
                    measCond.EarIndex = 1;
                    measCond.OutputIndex = 1;
                    break;
                case 10:
                    measCond.EarIndex = 2;
                    measCond.OutputIndex = 1;
                    break;
                case 11:
                    measCond.EarIndex = 0;
                    measCond.OutputIndex = 2;
                    break;
                case 12:
                    measCond.EarIndex = 1;
                    measCond.OutputIndex = 2;
                    break;
                case 13:
                    measCond.EarIndex = 2;
                    measCond.OutputIndex = 2;
                    break;
                default:
                    //Unknown output value
                    break;

            }
        }

        /// <summary>
        /// Switches an unaided curve type to its aided counterpart when Condition1 is Aided1 or
        /// Aided2; Condition2 is never consulted. Types that are already aided stay as they are,
        /// and so does any type not listed, such as User1 or User2. Example: Condition1 Aided2 with
        /// HL_UnAided becomes HL_Aided.
        /// </summary>
        public void HandleCurveTypeMap(MeasCond measCond)
        {
            //Is the curve an aided or unaided?
            if (measCond.Condition1 == HiCondition.Aided1 || measCond.Condition1 == HiCondition.Aided2)
            {
                switch (measCond.CurveType)
                {
                    case CurveType.HL_Aided:
                    case CurveType.MCL_Aided:
                    case CurveType.UCL_Aided:
                        //no further actions rquered
                        break;
                    case CurveType.HL_UnAided:
                        measCond.CurveType = CurveType.HL_Aided;
                        break;
                    case CurveType.MCL_UnAided:
                        measCond.CurveType = CurveType.MCL_Aided;
                        break;
                    case CurveType.UCL_UnAided:
                        measCond.CurveType = CurveType.UCL_Aided;
                        break;
                    case CurveType.WR1_UnAided:
                        measCond.CurveType = CurveType.WR1_Aided;
                        break;
                    case CurveType.WR2_UnAided:
                        measCond.CurveType = CurveType.WR2_Aided;
                        break;
                    case CurveType.WR3_UnAided:
                        measCond.CurveType = CurveType.WR3_Aided;
                        break;
                }
            }
            else
            {
                //no further actions required
            }
        }

        /// <summary>
        /// Writes the binary form in the same order Parse reads it: conditions first, then the
        /// points from the subclass.
        /// </summary>
        public void Encode(BlobWriter bw)
        {
            // With no point holding a defined intensity, the condition enums are reset in place on
            // the shared MeasCond, so the reset outlasts this call. Modulation values, times, the
            // speech threshold type and the descriptions are not reset and are written as they
            // are.
            if (!ContainsValidAudioPoints())
            {
                //Audiogram does not contain any valid audio point. Clear measCond struct
                this.MeasCond.SignalType1 = SignalType.NoSignalApplied;
                this.MeasCond.SignalType2 = SignalType.NoSignalApplied;
                this.MeasCond.SignalOutput1 = SignalOutput.NoSignalOutput; ;
                this.MeasCond.SignalOutput2 = SignalOutput.NoSignalOutput;
                this.MeasCond.PresentType1 = PresentType.NoPresentationType;
                this.MeasCond.PresentType2 = PresentType.NoPresentationType;
                this.MeasCond.AUXParm1 = AuxiliaryParameter_Type.NoAuxiliaryParameter;
                this.MeasCond.AUXParm2 = AuxiliaryParameter_Type.NoAuxiliaryParameter;
                this.MeasCond.TransType1 = TransType.NoTransducerType;
                this.MeasCond.TransType2 = TransType.NoTransducerType;
                this.MeasCond.TransCalStand1 = TransCalStand.NoTransducerCalibrationStandard;
                this.MeasCond.TransCalStand2 = TransCalStand.NoTransducerCalibrationStandard;
                this.MeasCond.DbWeighting1 = dBWeighting.NodBWeighting;
                this.MeasCond.DbWeighting2 = dBWeighting.NodBWeighting;
                this.MeasCond.Condition1 = HiCondition.NoCondition;
                this.MeasCond.Condition2 = HiCondition.NoCondition;
            }
            EncodeMeasCond(bw);
            EncodeAudioPointCurve(bw);
        }
        public void Parse(BlobReader br)
        {
            // The reader must stand at the start of the condition block. The point parser then
            // continues from wherever ParseMeasCond left off.
            ParseMeasCond(br);
            ParseAudioPointCurve(br);
        }
        #endregion
        #region "XML Audiogram Info"
        public virtual void ExportAudiogramToXML(System.Xml.XmlElement currAction, XmlDocument xmlDoc, string elementName, string audioPointName)
        {
            // Without HasData nothing is appended, not even an empty element. With it, the new
            // element holds the condition block first and then one element per exported point.
            if (this.HasData)
            {
                XmlElement aud_Element;
                aud_Element = xmlDoc.CreateElement(elementName);
                currAction.AppendChild(aud_Element);
                ExportMeasurementConditionToXML(xmlDoc, aud_Element);
                ExportCurveToXML(xmlDoc, aud_Element, audioPointName);
            }
        }
        /// <summary>
        /// Always writes the ten signal type, output, weighting, presentation and transducer enums.
        /// Every other field is written only when it differs from its "none" enum value or the
        /// undefined sentinel, or holds text that is not blank. ParseMeasurementConditionsFromXML
        /// reads the same element names, so an omitted field keeps whatever the target MeasCond
        /// already held.
        /// </summary>
        public void ExportMeasurementConditionToXML(XmlDocument xmlDoc, XmlElement audElement)
        {
            //**** AudMeasurementConditions
            XmlElement audmeas_Element;
            audmeas_Element = xmlDoc.CreateElement("AudMeasurementConditions");
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusSignalType", MeasCond.SignalType1.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingSignalType", MeasCond.SignalType2.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusSignalOutput", MeasCond.SignalOutput1.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingSignalOutput", MeasCond.SignalOutput2.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusdBWeighting", MeasCond.DbWeighting1.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingdBWeighting", MeasCond.DbWeighting2.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusPresentationType", MeasCond.PresentType1.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingPresentationType", MeasCond.PresentType2.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusTransducerType", MeasCond.TransType1.ToString()));
            audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingTransducerType", MeasCond.TransType2.ToString()));

            // Text fields are tested after removing NULs and blanks, so a description made only of
            // padding is left out. When it is kept, the value is written as stored.
            if (MeasCond.TransDescr.Replace("\0", "").Trim().Length > 0)
            {
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "TransducerDescription", MeasCond.TransDescr.ToString()));
            }
            if (MeasCond.TransCalStand1 != TransCalStand.NoTransducerCalibrationStandard)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusTransducerCalibrationStandard", MeasCond.TransCalStand1.ToString()));
            if (MeasCond.TransCalStand2 != TransCalStand.NoTransducerCalibrationStandard)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingTransducerCalibrationStandard", MeasCond.TransCalStand2.ToString()));
            if (MeasCond.Condition1 != HiCondition.NoCondition)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "HearingInstrument_1_Condition", MeasCond.Condition1.ToString()));
            if (MeasCond.Condition2 != HiCondition.NoCondition)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "HearingInstrument_2_Condition", MeasCond.Condition2.ToString()));
            if (MeasCond.HIDescr.Replace("\0", "").Trim().Length > 0)
            {
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "HearingInstrumentDescription", MeasCond.HIDescr.ToString()));
            }
            if (MeasCond.AUXParm1 != AuxiliaryParameter_Type.NoAuxiliaryParameter)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusAuxiliary", MeasCond.AUXParm1.ToString()));
            if (MeasCond.AUXParm2 != AuxiliaryParameter_Type.NoAuxiliaryParameter)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingAuxiliary", MeasCond.AUXParm2.ToString()));
            if (MeasCond.WordListName.Replace("\0", "").Trim().Length > 0)
            {
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "WordListName", MeasCond.WordListName));
            }
            if (MeasCond.AUXParmDescr.Replace("\0", "").Trim().Length > 0)
            {
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "AuxiliaryParameterDescription", MeasCond.AUXParmDescr));
            }
            if (MeasCond.SpeechThresType != SpeechThresholdType.NotUsed)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "SpeechThresholdType", MeasCond.SpeechThresType.ToString()));
            // Example: OnTime1 at -32767 produces no StimulusOnTime element, while 0 is written as
            // "0".
            if ((int)MeasCond.OnTime1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusOnTime", MeasCond.OnTime1.ToString()));
            if ((int)MeasCond.OnTime2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingOnTime", MeasCond.OnTime2.ToString()));
            if ((int)MeasCond.OffTime1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusOffTime", MeasCond.OffTime1.ToString()));
            if ((int)MeasCond.OffTime2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingOffTime", MeasCond.OffTime2.ToString()));
            if ((int)MeasCond.SISIParm1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusSiSiParameter", MeasCond.SISIParm1.ToString()));
            if ((int)MeasCond.SISIParm2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingSiSiParameter", MeasCond.SISIParm2.ToString()));
            if ((int)MeasCond.WarbleModFreq1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusWarbleModulation", MeasCond.WarbleModFreq1.ToString()));
            if ((int)MeasCond.WarbleModFreq2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingWarbleModulation", MeasCond.WarbleModFreq2.ToString()));
            if ((int)MeasCond.WarbleModSize1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusWarbleModulationSize", MeasCond.WarbleModSize1.ToString()));
            if ((int)MeasCond.WarbleModSize2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingWarbleModulationSize", MeasCond.WarbleModSize2.ToString()));
            if ((int)MeasCond.FMModSize1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusFrequencyModulation", MeasCond.FMModSize1.ToString()));
            if ((int)MeasCond.FMModSize2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingFrequencyModulation", MeasCond.FMModSize2.ToString()));
            if ((int)MeasCond.AMModSize1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusAmplitudeModulation", MeasCond.AMModSize1.ToString()));
            if ((int)MeasCond.AMModSize2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingAmplitudeModulation", MeasCond.AMModSize2.ToString()));
            if ((int)MeasCond.PulseModFreq1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusPulseModulation", MeasCond.PulseModFreq1.ToString()));
            if ((int)MeasCond.PulseModFreq2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingPulseModulation", MeasCond.PulseModFreq2.ToString()));
            if ((int)MeasCond.PulseDutyCycle1 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "StimulusPulseCycle", MeasCond.PulseDutyCycle1.ToString()));
            if ((int)MeasCond.PulseDutyCycle2 != NOAH_UNDEF_INT)
                audmeas_Element.AppendChild(CreateXmlElement(xmlDoc, "MaskingPulseCycle", MeasCond.PulseDutyCycle2.ToString()));

            audElement.AppendChild(audmeas_Element);
        }
        /// <summary>
        /// Returns a detached element whose text is the value; callers append it themselves.
        /// Setting InnerText escapes markup characters, so a description containing "&lt;" or
        /// "&amp;" is stored as text.
        /// </summary>
        private XmlElement CreateXmlElement(XmlDocument xmlDoc, string elementName, string value)
        {
            XmlElement docElement;
            docElement = xmlDoc.CreateElement(elementName);
            docElement.InnerText = value;
            return docElement;
        }
        /// <summary>
        /// Fills placeHolder, not this instance, from an audiogram element. Returns true on success
        /// and false when required elements are missing or anything inside throws; whatever was
        /// already written into placeHolder before a failure stays there.
        /// </summary>
        public virtual bool ParseAudiogramFromXML(System.Xml.XmlElement audElement, AbstractAudiogram placeHolder, string audioPointsElementName)
        {
            try
            {
                // GetElementsByTagName searches all descendants, so nested matches count too. Only
                // the first condition element found is used.
                System.Xml.XmlNodeList xmlAudMeasurementConditionsList = audElement.GetElementsByTagName("AudMeasurementConditions");
                System.Xml.XmlNodeList xmlAudioPointList = audElement.GetElementsByTagName(audioPointsElementName);

                // An element named WeberAudiogram needs points but no condition block. placeHolder
                // must then be a WeberAudiogram, otherwise the cast throws and the call returns
                // false.
                if (audElement.Name == "WeberAudiogram")
                {
                    if (xmlAudioPointList.Count == 0)
                        return false;

                    ((WeberAudiogram)placeHolder).ParseCurveFromXML(xmlAudioPointList, placeHolder);
                }
                else
                {
                    // Both lists must be non-empty. The conditions go into placeHolder.MeasCond
                    // before the points are read, so the HandleCurveTypeMap call at the end of
                    // placeHolder's ParseCurveFromXML sees the imported Condition1.
                    if (xmlAudMeasurementConditionsList.Count == 0 | xmlAudioPointList.Count == 0)
                        return false;
                    ParseMeasurementConditionsFromXML(xmlAudMeasurementConditionsList[0], placeHolder.MeasCond);
                    placeHolder.ParseCurveFromXML(xmlAudioPointList, placeHolder);
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure inside ends here as false: number text that does not fit, an unknown
                // enum name, or a point frequency missing from the table.
                return false;
            }

        }
        /// <summary>
        /// Writes only points with a defined Intensity1 and a status other than Init. Each one gets
        /// frequency and level, plus masking frequency and level when masking is enabled, and then
        /// a status name.
        /// </summary>
        public virtual void ExportCurveToXML(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement audElement, string elementName)
        {

            XmlElement audPoint_stimulus_Element;
            XmlElement docElement;
            foreach (AudioPoint element in this.Curve)
            {
                if (element.Intensity1 != NOAH_UNDEF_INT & element.Status != AudioPointStatus.Init)
                {
                    audPoint_stimulus_Element = xmlDoc.CreateElement(elementName);
                    docElement = xmlDoc.CreateElement("StimulusFrequency");
                    docElement.InnerText = element.Freq1.ToString();
                    audPoint_stimulus_Element.AppendChild(docElement);
                    docElement = xmlDoc.CreateElement("StimulusLevel");
                    docElement.InnerText = element.dBLevel.ToString();
                    audPoint_stimulus_Element.AppendChild(docElement);

                    if (element.MaskingEnabled)
                    {
                        docElement = xmlDoc.CreateElement("MaskingFrequency");
                        docElement.InnerText = element.Freq2.ToString();
                        audPoint_stimulus_Element.AppendChild(docElement);
                        docElement = xmlDoc.CreateElement("MaskingLevel");
                        docElement.InnerText = element.MaskingLevel.ToString();
                        audPoint_stimulus_Element.AppendChild(docElement);
                    }

                    docElement = xmlDoc.CreateElement("TonePointStatus");
                    // Status names follow the XML vocabulary rather than the enum, so Heard is
                    // written as "Normal". Any status other than the three listed below becomes
                    // "Unknown"; Init never gets here because of the filter above.
                    String status = "Unknown";

                    switch (element.Status)
                    {
                        case AudioPointStatus.Heard:
                            status = "Normal";
                            break;
                        case AudioPointStatus.DidNotTest:
                            status = "DidNotTest";
                            break;
                        case AudioPointStatus.NoResponse:
                            status = "NoResponse";
                            break;
                    }
                    docElement.InnerText = status;

                    audPoint_stimulus_Element.AppendChild(docElement);
                    audElement.AppendChild(audPoint_stimulus_Element);
                }
            }
        }
        /// <summary>
        /// Each node with children becomes a new AudioPoint for aud. Children are matched by name
        /// and unknown ones are ignored, so a missing child leaves the constructor's value in
        /// place.
        /// </summary>
        public virtual void ParseCurveFromXML(System.Xml.XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            foreach (System.Xml.XmlNode node in audiopointList)
            {
                if (node.ChildNodes.Count > 0)
                {
                    // The point's slot comes from its StimulusFrequency through GetFreqIndex, not
                    // from its order in the XML; for example 1000 replaces Curve[4]. The curve
                    // must already hold a point at that slot. A frequency outside the table gives
                    // -1, the list indexer then throws, and ParseAudiogramFromXML turns that into
                    // false.
                    AudioPoint audPoint = new AudioPoint(aud);

                    for (int n = 0; n < node.ChildNodes.Count; n++)
                    {
                        System.Xml.XmlNode audiopoint_node = node.ChildNodes[n];
                        string name = audiopoint_node.Name;
                        switch (name)
                        {
                            case "StimulusFrequency":
                                // Convert.ToInt16 throws FormatException or OverflowException on
                                // text that is not an Int16, and the exception propagates to the
                                // caller.
                                audPoint.Freq1 = Convert.ToInt16(audiopoint_node.InnerText);
                                break;
                            case "StimulusLevel":
                                audPoint.SetdBLevel = Convert.ToInt16(audiopoint_node.InnerText);
                                break;
                            case "MaskingFrequency":
                                audPoint.Freq2 = Convert.ToInt16(audiopoint_node.InnerText);
                                break;
                            case "MaskingLevel":
                                audPoint.SetMaskingDBLevel = Convert.ToInt16(audiopoint_node.InnerText);
                                // MaskingLevel alone switches masking on, matching the export,
                                // which writes it only when masking is enabled. MaskingFrequency
                                // by itself does not enable masking.
                                audPoint.MaskingEnabled = true;
                                break;
                            case "TonePointStatus":
                                try
                                {
                                    // Enum member names are tried first, and Enum.Parse also
                                    // accepts a numeric string. Only ArgumentException falls
                                    // through to the name table below, which maps the export's
                                    // words such as "Normal". Anything left unmatched becomes
                                    // Init, and the export then skips that point.
                                    audPoint.Status = (AudioPointStatus)Enum.Parse(typeof(AudioPointStatus), audiopoint_node.InnerText);
                                }
                                catch (ArgumentException)
                                {
                                    switch (audiopoint_node.InnerText)
                                    {
                                        case "Normal":
                                        case "AlwaysResponse":
                                            audPoint.Status = AudioPointStatus.Heard;
                                            break;
                                        case "NoResponse":
                                            audPoint.Status = AudioPointStatus.NoResponse;
                                            break;
                                        case "DidNotTest":
                                        case "CouldNotTest":
                                            audPoint.Status = AudioPointStatus.DidNotTest;
                                            break;
                                        default:
                                            audPoint.Status = AudioPointStatus.Init;
                                            break;
                                    }
                                }

                                break;
                        }

                    }
                    //over write the audiopoints if the audiogram is a audiogram object and not a weberaudiogram
                    aud.Curve[(int)(GetFreqIndex((Int16)audPoint.Freq1))] = audPoint;

                }
            }
            // Runs once after all points, on this instance's MeasCond. It depends on Condition1
            // having been imported before this method was called.
            HandleCurveTypeMap(this.MeasCond);
        }

        /// <summary>
        /// Updates the given MeasCond field by field from the child elements; absent elements leave
        /// their fields unchanged and unknown names are ignored. Enum.Parse and Convert.ToInt16
        /// throw on bad text, and any fields updated before that point stay updated.
        /// </summary>
        public void ParseMeasurementConditionsFromXML(System.Xml.XmlNode measCondElement, MeasCond measCond)
        {
            //foreach audiogram measurement condition element
            foreach (System.Xml.XmlNode node in measCondElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case "StimulusSignalType":
                        measCond.SignalType1 = (SignalType)Enum.Parse(typeof(SignalType), node.InnerText);
                        break;
                    case "MaskingSignalType":
                        measCond.SignalType2 = (SignalType)Enum.Parse(typeof(SignalType), node.InnerText);
                        break;
                    case "StimulusSignalOutput":
                        measCond.SignalOutput1 = (SignalOutput)Enum.Parse(typeof(SignalOutput), node.InnerText);
                        break;
                    case "MaskingSignalOutput":
                        measCond.SignalOutput2 = (SignalOutput)Enum.Parse(typeof(SignalOutput), node.InnerText);
                        break;
                    // Two spellings are accepted for the stimulus weighting, but the export writes
                    // only StimulusdBWeighting.
                    case "StimulusdWeighting":
                    case "StimulusdBWeighting":
                        measCond.DbWeighting1 = (dBWeighting)Enum.Parse(typeof(dBWeighting), node.InnerText);
                        break;
                    case "MaskingdBWeighting":
                        measCond.DbWeighting2 = (dBWeighting)Enum.Parse(typeof(dBWeighting), node.InnerText);
                        break;
                    case "StimulusPresentationType":
                        measCond.PresentType1 = (PresentType)Enum.Parse(typeof(PresentType), node.InnerText);
                        break;
                    case "MaskingPresentationType":
                        measCond.PresentType2 = (PresentType)Enum.Parse(typeof(PresentType), node.InnerText);
                        break;
                    case "StimulusTransducerType":
                        measCond.TransType1 = (TransType)Enum.Parse(typeof(TransType), node.InnerText);
                        break;
                    case "MaskingTransducerType":
                        measCond.TransType2 = (TransType)Enum.Parse(typeof(TransType), node.InnerText);
                        break;
                    case "TransducerDescription":
                        // The text is taken as is. Unlike the binary parse, a "#1_" or "#2_"
                        // prefix is neither recognised nor stripped here, and CurveType is not
                        // set.
                        measCond.TransDescr = node.InnerText;
                        break;
                    case "StimulusTransducerCalibrationStandard":
                        measCond.TransCalStand1 = (TransCalStand)Enum.Parse(typeof(TransCalStand), node.InnerText);
                        break;
                    case "MaskingTransducerCalibrationStandard":
                        measCond.TransCalStand2 = (TransCalStand)Enum.Parse(typeof(TransCalStand), node.InnerText);
                        break;
                    case "HearingInstrument_1_Condition":
                        measCond.Condition1 = (HiCondition)Enum.Parse(typeof(HiCondition), node.InnerText);
                        break;
                    case "HearingInstrument_2_Condition":
                        measCond.Condition2 = (HiCondition)Enum.Parse(typeof(HiCondition), node.InnerText);
                        break;
                    case "HearingInstrumentDescription":
                        measCond.HIDescr = node.InnerText;
                        break;
                    case "StimulusAuxiliary":
                        measCond.AUXParm1 = (AuxiliaryParameter_Type)Enum.Parse(typeof(AuxiliaryParameter_Type), node.InnerText);
                        break;
                    case "MaskingAuxiliary":
                        measCond.AUXParm2 = (AuxiliaryParameter_Type)Enum.Parse(typeof(AuxiliaryParameter_Type), node.InnerText);
                        break;
                    case "WordListName":
                        measCond.WordListName = node.InnerText;
                        break;
                    case "AuxiliaryParameterDescription":
                        measCond.AUXParmDescr = node.InnerText;
                        break;
                    case "SpeechThresholdType":
                        measCond.SpeechThresType = (SpeechThresholdType)Enum.Parse(typeof(SpeechThresholdType), node.InnerText);
                        break;
                    case "StimulusOnTime":
                        measCond.OnTime1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingOnTime":
                        measCond.OnTime2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusOffTime":
                        measCond.OffTime1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingOffTime":
                        measCond.OffTime2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusSiSiParameter":
                        measCond.SISIParm1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingSiSiParameter":
                        measCond.SISIParm2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusWarbleModulation":
                        measCond.WarbleModFreq1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingWarbleModulation":
                        measCond.WarbleModFreq2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusWarbleModulationSize":
                        measCond.WarbleModSize1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingWarbleModulationSize":
                        measCond.WarbleModSize2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusFrequencyModulation":
                        measCond.FMModSize1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingFrequencyModulation":
                        measCond.FMModSize2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusAmplitudeModulation":
                        measCond.AMModSize1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingAmplitudeModulation":
                        measCond.AMModSize2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusPulseModulation":
                        measCond.PulseModFreq1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingPulseModulation":
                        measCond.PulseModFreq2 = Convert.ToInt16(node.InnerText);
                        break;
                    case "StimulusPulseCycle":
                        measCond.PulseDutyCycle1 = Convert.ToInt16(node.InnerText);
                        break;
                    case "MaskingPulseCycle":
                        measCond.PulseDutyCycle2 = Convert.ToInt16(node.InnerText);
                        break;
                }
            }
            // Recomputes EarIndex and OutputIndex from the imported SignalOutput1, as
            // ParseMeasCond does for the binary form.
            HandleMeasCondMap(measCond);
        }

        #endregion
        public MeasCond MeasCond
        {
            // Returns the live object, so callers such as Encode and ParseAudiogramFromXML change
            // this audiogram's conditions through it. The setter replaces the object wholesale.
            get { return _measCond; }
            set
            {
                _measCond = value;
            }
        }
        /// <summary>
        /// Separate from the list's own Capacity, which is what the constructor sets and what
        /// AddAudioPoint and InsertAudioPoint check.
        /// </summary>
        public Int16 CurveCapacity
        {
            get { return _curveCapacity; }
            set { _curveCapacity = value; }
        }
        /// <summary>
        /// Within this class the flag is only stored and shown by ToString.
        /// </summary>
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set { _isInitialized = value; }
        }
        /// <summary>
        /// Virtual, so a subclass can decide on its own when the audiogram counts as holding data
        /// for export.
        /// </summary>
        public virtual bool HasData
        {
            get { return _hasdata; }
            set { _hasdata = value; }
        }
        public EarProtection EarProtection
        {
            get
            {
                return _earProtection;
            }
            set
            {
                _earProtection = value;
                // Example: with CurveType User1 and ID 7, TransDescr becomes "#1_7". Any other
                // CurveType, not only User2, gives "#2_". CurveType itself is not changed here;
                // ParseMeasCond recovers it from the prefix when the blob is read again.
                string prefixForDelta = (_measCond.CurveType == CurveType.User1 ? "#1_" : "#2_");
                _measCond.TransDescr = prefixForDelta + _earProtection.ID.ToString();
            }
        }
        /// <summary>
        /// Reads and replaces the static table. A new array therefore affects every audiogram and
        /// every later GetFreqIndex lookup.
        /// </summary>
        public Int16[] Freqs
        {
            get { return _freqs; }
            set { _freqs = value; }
        }

        /// <summary>
        /// Counts points with Enabled set; an empty curve gives 0. It is not virtual, so an
        /// override of GetNumberofEnabledAudioPoints does not change this count.
        /// </summary>
        public int GetCurveCount()
        {
            int cnt = 0;
            for (int i = 0; i < _curve.Count; i++)
            {

                if (_curve[i].Enabled)
                    cnt++;
            }
            return cnt;
        }
        public System.Collections.Generic.List<AudioPoint> Curve
        {
            // Hands out the list itself. Replacing it also replaces the capacity bound that
            // AddAudioPoint and InsertAudioPoint check.
            get { return _curve; }
            set { _curve = value; }
        }
        public AudioPoint this[int index]
        {
            get
            {
                // Out-of-range indexes, negative ones included, return null instead of throwing,
                // so callers must check the result for null.
                if ((index >= 0) & (index < Curve.Count))
                {
                    return Curve[index];
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Shared by all instances. A value's position in this table is the slot of that
        /// frequency's point in Curve. It holds eleven entries running from 125 to 8000.
        /// </summary>
        public static Int16[] _freqs = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
    }
}
