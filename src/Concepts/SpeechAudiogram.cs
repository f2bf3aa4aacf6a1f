/*
 * Converts several audiogram kinds between a binary blob of 16-bit fields and XML by overriding
 * AbstractAudiogram hooks: ParseAudioPointCurve and EncodeAudioPointCurve for the blob, and
 * ExportCurveToXML and ParseCurveFromXML for XML. Blob encoders emit a fixed-size block, padding
 * with default points, and blob parsers read a fixed number of records and keep the Enabled ones.
 * Speech points form a sorted list capped at twelve enabled points. SISI, difference-limen and
 * decay points are placed into frequency slots, and Weber points live in their own list.
 * NOAH_UNDEF_INT marks a field with no value throughout. NullAudiogram answers every hook with
 * nothing, and QuickSINTest groups QuickSIN lists and averages their SNR loss.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using VelveNix.BusinessLogic.Attributes;
using System.ComponentModel;

namespace VelveNix.BusinessLogic.Concepts
{
    /// <summary>
    /// holds an AudiogramObject object 
    /// </summary>
    public class SpeechAudiogram : AbstractAudiogram
    {
        /// <summary>
        /// Marks a 16-bit field as having no value; the blob and XML code compare against it to
        /// decide whether a level, masking level, score or intensity is present.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        private SpeechMaterialObject _speechMaterial;
        private int _speechMaterialChannels = 1;

        public SpeechAudiogram(short curveCapacity, string description) : base(curveCapacity, description) 
        {
        }

        public SpeechMaterialObject SpeechMaterial
        {
            get { return _speechMaterial; }
            set { _speechMaterial = value; }
        }

        public int SpeechMaterialChannels
        {
            get { return _speechMaterialChannels; }
            set { _speechMaterialChannels = value; }
        }



        /// <summary>
        /// returns the number of enabled speech points of the curve
        /// </summary>
        /// <returns></returns>
        public int GetNumberofEnabledSpeechPoints()
        {
            // Scans the whole Curve on each call, so every insertion in AddAudioPoint pays a full
            // pass; this count drives the twelve-point limit in both add methods.
            int aCount = 0;
            foreach (AudioPoint p in Curve)
            {
                if (p.Enabled)
                    aCount++;
            }
            return aCount;
        }

        /// <summary>
        /// Add the audiopoint to the Curve list, replacing a point with the same level.
        /// If level and score are defined, set the hasData flag
        /// </summary>
        /// <param name="ap"></param>
        public override void AddAudioPoint(AudioPoint ap)
        {
            // Once twelve points are enabled, further calls return with Curve unchanged and no
            // error, and that includes a point that would only have replaced one at an existing
            // level.
            if (GetNumberofEnabledSpeechPoints() < 12)
            {
                // The flag is set only when both level and score are defined. Because this class
                // overrides only the getter, the assignment reaches the inherited setter, while
                // the getter below works out its answer from the points instead.
                if (ap.dBLevel != NOAH_UNDEF_INT && ap.ScorePoints != NOAH_UNDEF_INT)
                    HasData = true;

                // ix ends at the last index whose dBLevel equals the new point's level, so if
                // duplicates exist only the last one is replaced; -1 means no match and the point
                // is appended.
                int ix = -1;
                for (int i = 0; i < Curve.Count; i++)
                {
                    if (Curve[i].dBLevel == ap.dBLevel)
                        ix = i;
                }

                if (ix != -1)
                    Curve[ix] = ap;
                else
                    Curve.Add(ap);

                // Sorting after every insert keeps Curve ordered by AudioPoint's own comparison,
                // which List.Sort needs AudioPoint to supply.
                Curve.Sort();
            }
        }

        /// <summary>
        /// Blob-path variant of AddAudioPoint: it does no replacement by level, so two records with
        /// the same level both end up in Curve.
        /// </summary>
        public void AddAudioPointFromBlob(AudioPoint ap)
        {
            if (GetNumberofEnabledSpeechPoints() < 12)
            {
                if( ap.dBLevel != NOAH_UNDEF_INT)
                {
                    // A defined level with an undefined score is stored as score 0, so a point
                    // read from the blob carries a numeric score whenever it has a level.
                    if(ap.ScorePoints == NOAH_UNDEF_INT)
                        ap.ScorePoints = 0;

                    HasData = true;
                }

                // Points with an undefined level are still appended; only the HasData flag depends
                // on the level being defined.
                Curve.Add(ap);
                Curve.Sort();
            }
        }


        /// <summary>
        /// return if this SpeechAudiogram carries valid speech pt data
        /// </summary>
        public override bool HasData
        {
            get
            {
                // A single Enabled point is enough for true, and an empty Curve gives false; the
                // state is read from the points on every call rather than taken from what
                // AddAudioPoint assigned.
                foreach(AudioPoint p in Curve)
                {
                    if (p.Enabled)
                        return true;
                }
                return false;
            }
        }


        /// <summary>
        /// populate the speech AudioPoint Curve from the blob
        /// </summary>
        /// <param name="br"></param>
        public override void ParseAudioPointCurve(BlobReader br)
        {
            AudioPoint ap = null;
            // Reads exactly Curve.Capacity records of four shorts each, whether or not they are
            // kept, so the reader ends up positioned after the whole block.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                ap = new AudioPoint(this);
                ap.Intensity1 = br.ReadInt16();
                ap.Intensity2 = br.ReadInt16();
                ap.Score = br.ReadInt16();
                ap.Words = br.ReadInt16();

                // A defined first intensity marks the point as heard; otherwise the point keeps
                // the status the AudioPoint constructor gave it.
                if (ap.Intensity1 != NOAH_UNDEF_INT)
                    ap.Status = AudioPointStatus.Heard;

                if (ap.Intensity2 != NOAH_UNDEF_INT)
                    ap.MaskingEnabled = true;

                // Only Enabled points are kept, and they pass through AddAudioPointFromBlob, so
                // the twelve-point limit and the sort apply here too.
                if (ap.Enabled)
                    AddAudioPointFromBlob(ap);
            }
        }
        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            // Writes Curve.Capacity records so that the block size matches what
            // ParseAudioPointCurve reads back.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                // Padding adds default AudioPoints to Curve itself, so the list keeps them after
                // encoding; for example, 5 points with a capacity of 12 leave 7 new default points
                // in Curve.
                if (i > Curve.Count - 1 ) //fill up if required
                    Curve.Add(new AudioPoint());

                // Points still in Init status write NOAH_UNDEF_INT instead of their stored
                // intensity, so on reading back they are not marked as heard.
                if (Curve[i].Status != AudioPointStatus.Init)
                    bw.Write(Curve[i].Intensity1);
                else //i.e. AudiopointStatus.Init
                    bw.Write(NOAH_UNDEF_INT);

                // The masking intensity goes out only when masking is on; the parser turns
                // MaskingEnabled back on whenever this slot is defined.
                if (Curve[i].MaskingEnabled)
                    bw.Write(Curve[i].Intensity2);
                else
                    bw.Write(NOAH_UNDEF_INT);

                // The third and fourth shorts of a record hold the score and the word count, the
                // same slots that ParseAudioPointCurve reads.
                bw.Write(Curve[i].ScorePoints);
                bw.Write(Curve[i].Words);
            }
        }

        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
            foreach (AudioPoint ap in Curve)
            {
                // Only points with a defined first intensity and a status past Init produce an
                // element; its children are StimulusLevel, an optional MaskingLevel, ScorePercent
                // and NumberOfWords, in that order.
                if (ap.Intensity1 != NOAH_UNDEF_INT && ap.Status != AudioPointStatus.Init)
                {
                    XmlElement speechPointElement = xmlDoc.CreateElement(elementName);

                    XmlElement freqElement = xmlDoc.CreateElement("StimulusLevel");
                    freqElement.InnerText = ap.dBLevel.ToString();
                    speechPointElement.AppendChild(freqElement);

                    if (ap.MaskingEnabled)
                    {
                        freqElement = xmlDoc.CreateElement("MaskingLevel");
                        freqElement.InnerText = ap.MaskingLevel.ToString();
                        speechPointElement.AppendChild(freqElement);
                    }

                    freqElement = xmlDoc.CreateElement("ScorePercent");
                    freqElement.InnerText = ap.Score.ToString();
                    speechPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("NumberOfWords");
                    freqElement.InnerText = ap.Words.ToString();
                    speechPointElement.AppendChild(freqElement);

                    audElement.AppendChild(speechPointElement);
                }
            }
        }

        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            // Clears the target Curve first, so the XML replaces any existing points rather than
            // merging with them; an empty node list leaves the curve empty.
            aud.Curve.Clear();
            foreach (XmlNode xNode in audiopointList)
            {
                // Nodes without children are skipped and unknown child names fall through the
                // switch; text that is not a valid short makes Convert.ToInt16 throw, which ends
                // the parse with the points added so far.
                if (xNode.ChildNodes.Count > 0)
                {
                    AudioPoint cAP = new AudioPoint(aud);
                    for (int j = 0; j < xNode.ChildNodes.Count; j++)
                    {
                        XmlNode pnNode = xNode.ChildNodes[j];

                        switch (pnNode.Name)
                        {
                            case "StimulusLevel":
                                cAP.SetdBLevel = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingLevel":
                                cAP.SetMaskingDBLevel = Convert.ToInt16(pnNode.InnerText);
                                cAP.MaskingEnabled = true;
                                break;
                            case "ScorePercent":
                                // The percent text is multiplied by 100 before it is stored, so
                                // "85" becomes 8500 in Score; the product is cast back to short.
                                cAP.Score = (short)(Convert.ToInt16(pnNode.InnerText) * 100);
                                break;
                            case "NumberOfWords":
                                cAP.Words = Convert.ToInt16(pnNode.InnerText);
                                break;
                        }
                    }

                    //check for aud type; if right, then point is heard.
                    if(aud is SpeechAudiogram)
                       cAP.Status = AudioPointStatus.Heard;

                    // Points are appended in document order, without the twelve-point limit or the
                    // sorting that AddAudioPoint applies.
                    aud.Curve.Add(cAP);
                }
            }
            // Runs once after the whole list is loaded, using this audiogram's MeasCond.
            HandleCurveTypeMap(this.MeasCond);
        }


    }

    /// <summary>
    /// holds an ABLBAudiogram object
    /// </summary>
    public class ABLBAudiogram : AbstractAudiogram
    {
        public const short NOAH_UNDEF_INT = -32767;

        /// <summary>
        /// The description is fixed to "ABLBAudiogram", and only the capacity varies between
        /// instances.
        /// </summary>
        public ABLBAudiogram(short curveCapacity) : base(curveCapacity, "ABLBAudiogram")
        {
        }


        public override void ParseAudioPointCurve(BlobReader br)
        {
            AudioPoint ap = null;
            // Each ABLB record is five shorts: Freq1, Intensity1, Freq2, Intensity2 and the
            // status, as EncodeAudioPointCurve writes them.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                ap = new AudioPoint(this);
                ap.Freq1 = br.ReadInt16();
                ap.Intensity1 = br.ReadInt16();
                ap.Freq2 = br.ReadInt16();
                ap.Intensity2 = br.ReadInt16();
                // The status slot is cast straight to the enum, so any short value is accepted,
                // including one with no named member.
                ap.Status = (AudioPointStatus)br.ReadInt16();

                // Masking counts as enabled whenever the second intensity is defined; the blob has
                // no separate flag for it.
                if (ap.Intensity2 != NOAH_UNDEF_INT)
                    ap.MaskingEnabled = true;

                // Only Enabled points are appended, in blob order, with no sort and no limit.
                if (ap.Enabled)
                    Curve.Add(ap);
            }
        }

        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            for (int i = 0; i < Curve.Capacity; i++)
            {
                // Pads Curve in place with default points up to its capacity so that a full
                // fixed-size block is written; the padding stays in Curve afterwards.
                if( i > Curve.Count - 1) //if to block is full fill up with dummies
                    Curve.Add(new AudioPoint());
                
                bw.Write(Curve[i].Freq1);
                bw.Write(Curve[i].Intensity1);
                bw.Write(Curve[i].Freq2);
                bw.Write(Curve[i].Intensity2);
                // Status goes out as its underlying short, the form that ParseAudioPointCurve
                // casts back.
                bw.Write( (short) Curve[i].Status);
            }
        }
    }

    /// <summary>
    /// holds a DLAudioObject
    /// </summary>
    public class DLAudiogram : AbstractAudiogram
    {
        public DLAudiogram(short curveCapacity, string description) : base(curveCapacity, description)            
        {
        }

        public override void ParseAudioPointCurve(BlobReader br)
        {
            AudioPoint ap = null;
            // Each record is six shorts: the ABLB layout with ModSize placed just before the
            // status.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                ap = new AudioPoint(this);
                ap.Freq1 = br.ReadInt16();
                ap.Intensity1 = br.ReadInt16();
                ap.Freq2 = br.ReadInt16();
                ap.Intensity2 = br.ReadInt16();
                ap.ModSize = br.ReadInt16();
                ap.Status = (AudioPointStatus)br.ReadInt16();

                if (ap.Intensity2 != NOAH_UNDEF_INT)
                    ap.MaskingEnabled = true;

                // Disabled records are still read so the reader advances, but they are not added.
                if (ap.Enabled)
                    Curve.Add(ap);
            }
        }

        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            for (int i = 0; i < Curve.Capacity; i++)
            {
                // Same in-place padding as the other encoders, so Curve grows to its capacity and
                // keeps the default points.
                if (i > Curve.Count - 1) //fill up if required
                    Curve.Add(new AudioPoint());

                bw.Write(Curve[i].Freq1);
                bw.Write(Curve[i].Intensity1);
                bw.Write(Curve[i].Freq2);
                bw.Write(Curve[i].Intensity2);
                bw.Write(Curve[i].ModSize);
                bw.Write((short)Curve[i].Status);
            }
        }

        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
            foreach (AudioPoint ap in Curve)
            {
                // Uses the same filter as the other exporters; the element also carries both
                // frequencies, ModulationSize and a status element.
                if (ap.Intensity1 != NOAH_UNDEF_INT && ap.Status != AudioPointStatus.Init)
                {
                    XmlElement diffLimenPointElement = xmlDoc.CreateElement(elementName);

                    XmlElement freqElement = xmlDoc.CreateElement("StimulusFrequency");
                    freqElement.InnerText = ap.Freq1.ToString();
                    diffLimenPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("StimulusLevel");
                    freqElement.InnerText = ap.dBLevel.ToString();
                    diffLimenPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("MaskingFrequency");
                    freqElement.InnerText = ap.Freq2.ToString();
                    diffLimenPointElement.AppendChild(freqElement);

                    if (ap.MaskingEnabled)
                    {
                        freqElement = xmlDoc.CreateElement("MaskingLevel");
                        freqElement.InnerText = ap.MaskingLevel.ToString();
                        diffLimenPointElement.AppendChild(freqElement);
                    }

                    freqElement = xmlDoc.CreateElement("ModulationSize");
                    freqElement.InnerText = ap.ModSize.ToString();
                    diffLimenPointElement.AppendChild(freqElement);

                    // The status element's name depends on the caller's element name: exactly
                    // "DifferenceLimenFrequency" gives the frequency form and anything else gives
                    // the intensity form. ParseCurveFromXML accepts either one by matching
                    // "PointStatus".
                    string pointXMLStatusName = "DifferenceLimenIntensityPointStatus"; //dl level
                    if (elementName == "DifferenceLimenFrequency")
                        pointXMLStatusName = "DifferenceLimenFrequencyPointStatus"; //dl freq

                    freqElement = xmlDoc.CreateElement(pointXMLStatusName);
                    // Status is written as the enum member name, which Enum.Parse reads back in
                    // ParseCurveFromXML.
                    freqElement.InnerText = ap.Status.ToString();
                    diffLimenPointElement.AppendChild(freqElement);


                    audElement.AppendChild(diffLimenPointElement);
                }
            }
        }


        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            // Unlike the speech parser, this one does not clear the curve; each point overwrites
            // the slot for its frequency, and other slots keep their old points.
            foreach (XmlNode xNode in audiopointList)
            {
                if (xNode.ChildNodes.Count > 0)
                {
                    AudioPoint cAP = new AudioPoint(aud);

                    for (int j = 0; j < xNode.ChildNodes.Count; j++)
                    {
                        XmlNode pnNode = xNode.ChildNodes[j];
                        switch (pnNode.Name)
                        {
                            case "StimulusFrequency":
                                cAP.Freq1 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "StimulusLevel":
                                cAP.SetdBLevel = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingFrequency":
                                cAP.Freq2 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingLevel":
                                cAP.SetMaskingDBLevel = Convert.ToInt16(pnNode.InnerText);
                                cAP.MaskingEnabled = true;
                                break;
                            case "ModulationSize":
                                cAP.ModSize = Convert.ToInt16(pnNode.InnerText);
                                break;
                            default:
                                // Any child whose name contains "PointStatus" sets the status;
                                // Enum.Parse is case-sensitive here and throws ArgumentException
                                // for text that names no member.
                                if (pnNode.Name.IndexOf("PointStatus") != -1)
                                {
                                    //convert the status name to the enum
                                    cAP.Status = (AudioPointStatus) Enum.Parse(typeof(AudioPointStatus), pnNode.InnerText);
                                }
                                break;
                        }
                    }

                    // GetFreqIndex maps the stimulus frequency to a slot in aud.Curve; the slot
                    // must already exist, because the list indexer cannot add entries.
                    aud.Curve[GetFreqIndex(cAP.Freq1)] = cAP;


                }
            }
        }

    }

    /// <summary>
    /// holds a DecayAudiogram object
    /// </summary>
    public class DecayAudiogram : AbstractAudiogram
    {
        public DecayAudiogram(short curveCapacity, string description) : base(curveCapacity, description)
        {
        }

        public override void ParseAudioPointCurve(BlobReader br)
        {
            // The try wraps the whole loop, so any exception, not only running out of data, ends
            // parsing silently and keeps the points added before it.
            try
            {
                AudioPoint ap = null;
                for (int i = 0; i < Curve.Capacity; i++)
                {
                    ap = new AudioPoint(this);
                    ap.Freq1 = br.ReadInt16();
                    ap.Intensity1 = br.ReadInt16();
                    ap.Freq2 = br.ReadInt16(); //same as Freq1
                    ap.Intensity2 = br.ReadInt16();
                    // The start and end times are the two extra shorts of a decay record, which
                    // makes six shorts per record.
                    ap.StartTimeSec = br.ReadInt16();
                    ap.EndTimeSec = br.ReadInt16();

                    if (ap.Intensity2 != NOAH_UNDEF_INT)
                        ap.MaskingEnabled = true;

                    if (ap.Enabled)
                        Curve.Add(ap);

                }
            }
            catch (Exception) //we reach the end of the curve (measured), so bye bye
            {
            }
        }

        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            for (int i = 0; i < Curve.Capacity; i++)
            {
                // Pads Curve in place up to its capacity so that the encoded block always has
                // Capacity records of six shorts.
                if (i > Curve.Count - 1)//if undefined => block write; fill up with dummy ap's
                    Curve.Add(new AudioPoint());

                bw.Write(Curve[i].Freq1);
                bw.Write(Curve[i].Intensity1);
                bw.Write(Curve[i].Freq2);
                bw.Write(Curve[i].Intensity2);
                bw.Write(Curve[i].StartTimeSec);
                bw.Write(Curve[i].EndTimeSec);

            }
        }

        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            foreach (XmlNode xNode in audiopointList)
            {
                if (xNode.ChildNodes.Count > 0)
                {
                    // No status element is read, so each point keeps the status the AudioPoint
                    // constructor gives it; as in the difference-limen parser, points overwrite
                    // slots by frequency.
                    AudioPoint cAP = new AudioPoint(aud);

                    for (int j = 0; j < xNode.ChildNodes.Count; j++)
                    {
                        XmlNode pnNode = xNode.ChildNodes[j];
                        switch (pnNode.Name)
                        {
                            case "StimulusFrequency":
                                cAP.Freq1 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "StimulusLevel":
                                cAP.SetdBLevel = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingFrequency":
                                cAP.Freq2 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingLevel":
                                cAP.SetMaskingDBLevel = Convert.ToInt16(pnNode.InnerText);
                                cAP.MaskingEnabled = true;
                                break;
                            case "StartTime":
                                cAP.StartTimeSec = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "EndTime":
                                cAP.EndTimeSec = Convert.ToInt16(pnNode.InnerText);
                                break;
                        }
                    }

                    aud.Curve[GetFreqIndex(cAP.Freq1)] = cAP;


                }
            }
        }

        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
            foreach (AudioPoint ap in Curve)
            {
                // Element names match those that ParseCurveFromXML switches on, so a curve written
                // here can be read back; StartTime and EndTime carry the decay times.
                if (ap.Intensity1 != NOAH_UNDEF_INT && ap.Status != AudioPointStatus.Init)
                {
                    XmlElement decayPointElement = xmlDoc.CreateElement(elementName);

                    XmlElement freqElement = xmlDoc.CreateElement("StimulusFrequency");
                    freqElement.InnerText = ap.Freq1.ToString();
                    decayPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("StimulusLevel");
                    freqElement.InnerText = ap.dBLevel.ToString();
                    decayPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("MaskingFrequency");
                    freqElement.InnerText = ap.Freq2.ToString();
                    decayPointElement.AppendChild(freqElement);

                    if (ap.MaskingEnabled)
                    {
                        freqElement = xmlDoc.CreateElement("MaskingLevel");
                        freqElement.InnerText = ap.MaskingLevel.ToString();
                        decayPointElement.AppendChild(freqElement);
                    }

                    freqElement = xmlDoc.CreateElement("StartTime");
                    freqElement.InnerText = ap.StartTimeSec.ToString();
                    decayPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("EndTime");
                    freqElement.InnerText = ap.EndTimeSec.ToString();
                    decayPointElement.AppendChild(freqElement);

                    audElement.AppendChild(decayPointElement);
                }
            }
        }
    }

    /// <summary>
    /// holds a SISIAudiogram object
    /// </summary>
    public class SISIAudiogram : AbstractAudiogram
    {
        /// <summary>
        /// Sets the slot order of the SISI curve: the constructor builds one point per entry, so a
        /// point's Curve index equals its frequency's index in this array.
        /// </summary>
        public static short[] _freqs = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        public SISIAudiogram(short curveCapacity)  : base(curveCapacity, "SISIAudiogram")
        {
            // Filling every frequency in advance lets the parsers assign Curve[index] directly
            // instead of appending, with both frequencies set to the same value.
            foreach (short aFreq in _freqs)
            {
                AudioPoint ap = new AudioPoint(this);
                ap.Freq1 = aFreq;
                ap.Freq2 = aFreq;
                ap.Type = AudioPointType.SISIPoint;
                Curve.Add(ap);
            }

            // The curve is marked initialized because every frequency slot now exists, and each
            // new instance gets the pure-tone SISI signal conditions.
            IsInitialized = true;

            MeasCond.SignalType1 = SignalType.PureTone;
            MeasCond.PresentType1 = PresentType.SiSiSignal;
        }

        private short GetFreqIndex(short freq)
        {
            // Linear lookup in _freqs: 1000 gives 4 and 900 gives -1; this class's parsers use it
            // to pick a slot.
            for (int i = 0; i < _freqs.Length; i++)
            {
                if (freq == _freqs[i])
                    return (short)i;
            }
            return -1;
        }


        public override bool HasData
        {
            get
            {
                // Masking alone also counts, so a point with MaskingEnabled set but Enabled false
                // still makes HasData true.
                bool hasData = false;
                foreach (AudioPoint ap in Curve)
                {
                    if (ap.Enabled || ap.MaskingEnabled)
                    {
                        hasData = true;
                        break;
                    }
                }
                return hasData;
            }
            set
            {
                // Assignments go to the inherited setter, but the getter above ignores that stored
                // value and scans the curve.
                base.HasData = value;
            }
        }

        public override void ParseAudioPointCurve(BlobReader br)
        {
            AudioPoint ap = null;
            // Each record is seven shorts: both frequencies, both intensities, ModSize, the hit
            // count and the increment count.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                ap = new AudioPoint(this);
                ap.Freq1 = br.ReadInt16();
                ap.Intensity1 = br.ReadInt16();
                ap.Freq2 = br.ReadInt16();
                ap.Intensity2 = br.ReadInt16();
                ap.ModSize = br.ReadInt16();
                ap.NofHits = br.ReadInt16();
                ap.NofIncrements = br.ReadInt16();

                if (ap.Intensity2 != NOAH_UNDEF_INT)
                    ap.MaskingEnabled = true;
               
                if (ap.Enabled)
                {
                    // An enabled point lands in the slot for its stimulus frequency; a frequency
                    // not in _freqs gives -1 and the point is dropped, although HasData is still
                    // set.
                    int ix = GetFreqIndex(ap.Freq1);
                    if (ix != -1)
                    {
                        Curve[ix] = ap;
                    }
                    HasData = true;
                }
            }
        }

        /// <summary>
        /// only send over the enabled points; move all enabled points to the front and add the required amount of 
        /// disabled points to end of the row. The calling method is responsbile for making sure that the SISIAudiogram
        /// is completely populated, i.e. on a table
        /// </summary>
        /// <param name="bw"></param>
        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            List<AudioPoint> lstDisabled = new List<AudioPoint>();

            // count records how many enabled points were written, so that the padding loop can
            // fill the block up to Capacity.
            int count = 0;
            foreach (AudioPoint ap in Curve)
            {
                // Enabled points go out first, in Curve order (which is _freqs order), with no
                // gaps left for disabled slots.
                if (ap.Enabled) //pos OK for write
                {
                    lstDisabled.Add(ap);
                    bw.Write(ap.Freq1);
                    bw.Write(ap.Intensity1);
                    bw.Write(ap.Freq2);

                    // The masking level is written only when masking is on; otherwise the
                    // undefined marker takes its place.
                    if (ap.MaskingEnabled)
                        bw.Write(ap.Intensity2);
                    else                    
                        bw.Write( AbstractAudiogram.NOAH_UNDEF_INT);

                    bw.Write(ap.ModSize);
                    bw.Write(ap.NofHits);
                    bw.Write(ap.NofIncrements);

                    count++;
                }
            }

            // Fills the rest with new default points without touching Curve; for example, a
            // capacity of 11 with 3 enabled points writes 3 real and 8 default records, and if
            // count reaches Capacity no padding is written.
            for (int i = 0; i < Curve.Capacity - count; i++)
            {
                AudioPoint dis = new AudioPoint();
                bw.Write(dis.Freq1);
                bw.Write(dis.Intensity1);
                bw.Write(dis.Freq2);
                bw.Write(dis.Intensity2);
                bw.Write(dis.ModSize);
                bw.Write(dis.NofHits);
                bw.Write(dis.NofIncrements);
            }
        }

        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
            foreach (AudioPoint ap in Curve)
            {
                // Element names are the ones ParseCurveFromXML matches, with NumberOfAnswers
                // carrying NofHits.
                if (ap.Intensity1 != NOAH_UNDEF_INT && ap.Status != AudioPointStatus.Init)
                {
                    XmlElement SISIPointElement = xmlDoc.CreateElement(elementName);

                    XmlElement freqElement = xmlDoc.CreateElement("StimulusFrequency");
                    freqElement.InnerText = ap.Freq1.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("StimulusLevel");
                    freqElement.InnerText = ap.dBLevel.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("MaskingFrequency");
                    freqElement.InnerText = ap.Freq2.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    if (ap.MaskingEnabled)
                    {
                        freqElement = xmlDoc.CreateElement("MaskingLevel");
                        freqElement.InnerText = ap.MaskingLevel.ToString();
                        SISIPointElement.AppendChild(freqElement);
                    }

                    freqElement = xmlDoc.CreateElement("ModulationSize");
                    freqElement.InnerText = ap.ModSize.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("NumberOfAnswers");
                    freqElement.InnerText = ap.NofHits.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("NumberOfIncrements");
                    freqElement.InnerText = ap.NofIncrements.ToString();
                    SISIPointElement.AppendChild(freqElement);

                    audElement.AppendChild(SISIPointElement);
                }
            }
        }


        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            foreach (XmlNode xNode in audiopointList)
            {
                if (xNode.ChildNodes.Count > 0)
                {
                    AudioPoint cAP = new AudioPoint(aud);

                    for (int j = 0; j < xNode.ChildNodes.Count; j++)
                    {
                        XmlNode pnNode = xNode.ChildNodes[j];
                        switch (pnNode.Name)
                        {
                            case "StimulusFrequency":
                                cAP.Freq1 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "StimulusLevel":
                                cAP.SetdBLevel = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingFrequency":
                                cAP.Freq2 = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "MaskingLevel":
                                cAP.SetMaskingDBLevel = Convert.ToInt16(pnNode.InnerText);
                                cAP.MaskingEnabled = true;
                                break;
                            case "ModulationSize":
                                cAP.ModSize = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "NumberOfAnswers":
                                cAP.NofHits = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "NumberOfIncrements":
                                cAP.NofIncrements = Convert.ToInt16(pnNode.InnerText);
                                break;
                        }
                    }

                    // The slot comes from this class's GetFreqIndex; a frequency outside _freqs
                    // gives -1, which the list indexer rejects with ArgumentOutOfRangeException,
                    // and that stops the parse.
                    aud.Curve[GetFreqIndex(cAP.Freq1)] = cAP;


                }
            }
        }

    }

    /// <summary>
    /// a WeberAudiogram wraps around a PureToneAudiogram but maintains
    /// its own curve, i.e. a List of WeberPoint.
    /// </summary>
    public class WeberAudiogram : PureToneAudiogram
    {
        /// <summary>
        /// Weber data lives here rather than in the inherited Curve, and the blob and XML overrides
        /// below read and write only this list.
        /// </summary>
        private List<WeberPoint> _weberCurve;

        /// <summary>
        /// A capacity of 11 matches the fixed 11 records that ParseAudioPointCurve reads.
        /// </summary>
        public WeberAudiogram() : base(11, "Weber audiogram")
        {
            _weberCurve = new List<WeberPoint>();

            // One placeholder per inherited frequency, with intensity and side left undefined, so
            // HasData stays false until some side is set.
            foreach (short aFreq in _freqs)
	        {
                WeberPoint wp = new WeberPoint();
                wp.Frequency = aFreq;
                wp.Intensity = AbstractAudiogram.NOAH_UNDEF_INT;
                wp.Side = AbstractAudiogram.NOAH_UNDEF_INT;
                wp.Type = AudioPointType.WeberPoint;
                _weberCurve.Add(wp);
	        }

            IsInitialized = true;
            // Every new instance uses bone-Weber output.
            MeasCond.SignalOutput1 = SignalOutput.BoneWeber;
        }



        public override void ParseAudioPointCurve(BlobReader br)
        {
            // Reads a fixed 11 records of three shorts each and overwrites _weberCurve by
            // position, so the list must already hold at least 11 entries; assigning by index
            // never grows a list.
            for (int i = 0; i < 11; i++)
            {
                WeberPoint wp = new WeberPoint();
                wp.Frequency = br.ReadInt16();
                wp.Intensity = br.ReadInt16();
                wp.Side = br.ReadInt16();

                // A level with no side is recorded as NoResponse; every other combination keeps
                // the status the WeberPoint constructor gives it.
                if (wp.Intensity != NOAH_UNDEF_INT && wp.Side == NOAH_UNDEF_INT)
                    wp.Status = AudioPointStatus.NoResponse;

                _weberCurve[i] = wp;
            }
        }

        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            // Writes every point in list order, three shorts each, with no padding, so the block
            // length follows the list size.
            foreach (WeberPoint wp in _weberCurve)
            {
                bw.Write(wp.Frequency);
                bw.Write(wp.Intensity);
                bw.Write(wp.Side);
            }
        }

        public override void ExportAudiogramToXML(XmlElement currAction, XmlDocument xmlDoc, string elementName, string audioPointName) 
        {
            // Nothing is emitted, not even the wrapper element, when no point has a side.
            if (HasData)
            {
                XmlElement aElement = xmlDoc.CreateElement(elementName);
                currAction.AppendChild(aElement);
                ExportCurveToXML(xmlDoc, aElement, audioPointName);
            }
        }

        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
            foreach (WeberPoint wp in _weberCurve)
            {
                // Only Enabled points are exported, and StimulusLevel comes from dBLevel.
                if (wp.Enabled)
                {
                    XmlElement weberPointElement = xmlDoc.CreateElement(elementName);

                    XmlElement freqElement = xmlDoc.CreateElement("StimulusFrequency");
                    freqElement.InnerText = wp.Frequency.ToString();
                    weberPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("StimulusLevel");
                    freqElement.InnerText = wp.dBLevel.ToString();
                    weberPointElement.AppendChild(freqElement);

                    string sResponse = "";
                    short t = wp.Side;
                    // Side codes 0, 1 and 2 map to Middle, Left and Right; any other value,
                    // including the undefined marker, writes an empty StimulusResponse.
                    switch (t)
                    {
                        case 0: //both
                            sResponse = "Middle";
                            break;
                        case 1: //left
                            sResponse = "Left";
                            break;
                        case 2: //right
                            sResponse = "Right";
                            break;
                    }

                    freqElement = xmlDoc.CreateElement("StimulusResponse");
                    freqElement.InnerText = sResponse;
                    weberPointElement.AppendChild(freqElement);

                    freqElement = xmlDoc.CreateElement("WeberPointStatus");
                    // The status element always reads "Normal"; the parser only checks that the
                    // element is present.
                    freqElement.InnerText = "Normal";
                    weberPointElement.AppendChild(freqElement);

                    audElement.AppendChild(weberPointElement);

                }
            }
        }


        /// <summary>
        /// populate the placeholder with the weberAudioPoints. the child must be identified
        /// such that the measurement info can be read. this particular can then be used to 
        /// determine the ear index which is an inherited instance variable
        /// </summary>
        /// <param name="audElement"></param>
        /// <param name="placeHolder"></param>
        /// <param name="audioPointsElementName"></param>
        public bool ParseAudiogramFromXML(XmlElement audElement, WeberAudiogram placeHolder, string audioPointsElementName)
        {
            try
            {
                // Finds point elements anywhere beneath audElement, not only among its direct
                // children.
                XmlNodeList wbNodeList = audElement.GetElementsByTagName(audioPointsElementName);
                if (wbNodeList.Count == 0)
                    return false;   //a bit ugly; but let owner now this failed
                else
                {
                    // Fills placeHolder's curve, not this instance's; true tells the caller that
                    // point elements were found and parsed.
                    placeHolder.ParseCurveFromXML(wbNodeList, placeHolder); //populate the curve list
                }
                return true; //successss!
            }
            catch (Exception)
            {
                // Any parse or cast failure is reported as false, and points stored before the
                // failure remain in placeHolder's curve.
                return false;
            }
        }

        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
            foreach (XmlNode xNode in audiopointList)
            {
                if (xNode.ChildNodes.Count > 0)
                {
                    WeberPoint cWP = new WeberPoint(aud);

                    for (int j = 0; j < xNode.ChildNodes.Count; j++)
                    {
                        XmlNode pnNode = xNode.ChildNodes[j];
                        switch (pnNode.Name)
                        {
                            case "StimulusFrequency":
                                cWP.Frequency = Convert.ToInt16(pnNode.InnerText);
                                break;
                            case "StimulusLevel":
                                cWP.SetdBLevel( Convert.ToInt16(pnNode.InnerText) );
                                break;
                            // Response text that is not recognised falls back to 0, the Middle
                            // code.
                            case "StimulusResponse":
                                short resp = 0;
                                if (pnNode.InnerText == "Middle")
                                      resp = 0;
                                if (pnNode.InnerText == "Left")
                                    resp = 1;
                                if (pnNode.InnerText == "Right")
                                    resp = 2;

                                cWP.Side = resp;
                                break;
                            case "WeberPointStatus":
                                // The element's presence sets Heard, whatever its text says.
                                cWP.Status = AudioPointStatus.Heard;
                                break;

                        }
                    }

                    ((WeberAudiogram)aud).WeberCurve[GetFreqIndex(cWP.Frequency)] = cWP;


                }
            }
        }


        /// <summary>
        /// Keeps HasData out of property grids, as System.ComponentModel's Browsable attribute
        /// does.
        /// </summary>
        [Browsable(false)]
        public override bool HasData
        {
            get
            {
                // Returns true as soon as any point has a defined side; an intensity on its own
                // does not count.
                foreach(WeberPoint wp in _weberCurve)
                {
                    if (wp.Side != NOAH_UNDEF_INT)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Replacing the list swaps out the one that every Weber override uses, and the blob parser
        /// then needs at least 11 entries in it.
        /// </summary>
        public List<WeberPoint> WeberCurve
        {
            get 
            {
                return _weberCurve;
            }
            set
            {
                _weberCurve = value;
            }
        }

    }



    //null op audiogram to guarantee non null return types for GetAudiogram(QuickAlt.AUDIOGRAM_TOKEN_UNDEF) call
    public class NullAudiogram : AbstractAudiogram
    {
        public const short NOAH_UNDEF_INT = -32767;
        /// <summary>
        /// With a capacity of 0 and empty overrides, every blob and XML call on this audiogram does
        /// nothing and changes no state.
        /// </summary>
        public NullAudiogram() : base(0, "NullAudiogram")
        {
        }
        public override void ParseAudioPointCurve(BlobReader br)
        {
        }
        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
        }
        public override void ExportCurveToXML(XmlDocument xmlDoc, XmlElement audElement, string elementName)
        {
        }
        public override void ParseCurveFromXML(XmlNodeList audiopointList, AbstractAudiogram aud)
        {
        }
    }


    //holds all information of a quickSINList (a bunch of sentences)
    public class QuickSINTest
    {
        public const short NOAH_UNDEF_INT = -32767;
        public override string ToString()
        {            
            // Returns the friendly name, so anything that displays the test through ToString shows
            // that name.
            return FriendlyName;
        }

        private List<QuickSINList> _quickSINLists = new List<QuickSINList>();
        /// <summary>
        /// Numeric settings start at NOAH_UNDEF_INT, which means they have not been assigned yet.
        /// </summary>
        private short _earIndex = NOAH_UNDEF_INT;
        private short _signalOutput = NOAH_UNDEF_INT;
        private short _presentationLevel = NOAH_UNDEF_INT;
        private string _friendlyName = "";
        private string _note = "";
        
        
        public QuickSINTest(string friendlyName)
        {
            _friendlyName = friendlyName;	
        }

        /// <summary>
        /// return the average snr loss of the quickSINLists, disregarding the list with practice = true
        /// </summary>
        /// <returns></returns>
        public float SNRLoss()
        {
            // Sums the SNRLoss of the non-practice lists, divides by how many there are and rounds
            // to one decimal; for example, 3.0 and 4.4 plus one practice list give 3.7.
            float snr = 0f;
            int practiceCount = 0;
            foreach (QuickSINList ql in _quickSINLists)
            {
                if (!ql.Practice)
                    snr += ql.SNRLoss;
                else
                    practiceCount++;
            }
            
            // With no lists, or only practice lists, the divisor would be zero, so the fixed value
            // 25.5 is returned instead.
            if (_quickSINLists.Count - practiceCount > 0)
                return (float) Math.Round( (double) (snr / (_quickSINLists.Count - practiceCount)), 1);
            else
                return 25.5f;
        }

        /// <summary>
        /// The setter replaces the list that SNRLoss averages over.
        /// </summary>
        public List<QuickSINList> QuickSINLists
        {
            get { return _quickSINLists; }
            set { _quickSINLists = value; }
        }

        public short EarIndex
        {
            get { return _earIndex; }
            set { _earIndex = value; }
        }

        public short SignalOutput
        {
            get { return _signalOutput; }
            set { _signalOutput = value; }
        }


        public short PresentationLevel
        {
            get { return _presentationLevel; }
            set { _presentationLevel = value; }
        }


        public string FriendlyName
        {
            get { return _friendlyName; }
            set { _friendlyName = value; }
        }
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

    }
}
