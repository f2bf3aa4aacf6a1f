/*
 * Models a pure-tone audiogram as a curve of tone points, one per default frequency, and converts
 * that curve to and from a fixed-count binary record list. ParseAudioPointCurve reads
 * Curve.Capacity records of five 16-bit fields each and places the enabled ones by frequency.
 * EncodeAudioPointCurve writes recorded points in the same field order and pads to the same count,
 * so the two must change together. EarIndex and SignalOutputMatch classify the first signal output
 * by side and by transducer family.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace VelveNix.BusinessLogic.Concepts
{
    using AudiogramCurve = List<AudioPoint>;

    public class PureToneAudiogram : AbstractAudiogram
    {
        /// <summary>
        /// Intensity treated as undefined. Parsing turns masking on only when the second intensity
        /// differs from it, and encoding writes it as the second intensity of an unmasked point.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;

        /// <summary>
        /// Pre-fills the curve so every default frequency has a point before parsing; parsed points
        /// later replace these by frequency index.
        /// </summary>
        public PureToneAudiogram(short curveCapacity, string description) : base(curveCapacity, description)
        {
            // Create a tone point for each default frequency
            foreach (short freq in _freqs)
            {
                AudioPoint newAudioPt = new AudioPoint(this);
                newAudioPt.Freq1 = freq;
                newAudioPt.Freq2 = freq;
                newAudioPt.Type = AudioPointType.TonePoint;
                Curve.Add(newAudioPt);
            }
        }

        /// <summary>
        /// Compares transducer family only and ignores side: AirConductorLeft matches
        /// AirConductorRight or AirConductorBinaural, but not BoneConductorLeft. A SignalOutput1
        /// outside the twelve listed cases yields false.
        /// </summary>
        public bool SignalOutputMatch(SignalOutput otherOutput)
        {
            bool match = false;
            switch (MeasCond.SignalOutput1)
            {
                case SignalOutput.AirConductorLeft:
                case SignalOutput.AirConductorRight:
                case SignalOutput.AirConductorBinaural:
                    if (otherOutput == SignalOutput.AirConductorLeft ||
                        otherOutput == SignalOutput.AirConductorRight ||
                        otherOutput == SignalOutput.AirConductorBinaural) match = true;
                    break;
                case SignalOutput.BoneConductorLeft:
                case SignalOutput.BoneConductorRight:
                case SignalOutput.BoneConductorBinaural:
                    if (otherOutput == SignalOutput.BoneConductorLeft ||
                        otherOutput == SignalOutput.BoneConductorRight ||
                        otherOutput == SignalOutput.BoneConductorBinaural) match = true;
                    break;
                case SignalOutput.FreeFieldLeft:
                case SignalOutput.FreeFieldRight:
                case SignalOutput.FreeFieldBinaural:
                    if (otherOutput == SignalOutput.FreeFieldLeft ||
                        otherOutput == SignalOutput.FreeFieldRight ||
                        otherOutput == SignalOutput.FreeFieldBinaural) match = true;
                    break;
                case SignalOutput.InsertPhoneLeft:
                case SignalOutput.InsertPhoneRight:
                case SignalOutput.InsertPhoneBinaural:
                    if (otherOutput == SignalOutput.InsertPhoneLeft ||
                        otherOutput == SignalOutput.InsertPhoneRight ||
                        otherOutput == SignalOutput.InsertPhoneBinaural) match = true;
                    break;
            }
            return match;
        }

        /// <summary>
        /// Maps SignalOutput1 to 0 for left, 1 for right and 2 for binaural across the four
        /// families. Any other value returns NOAH_UNDEF_INT.
        /// </summary>
        public int EarIndex
        {
            get
            {
                int earInx = NOAH_UNDEF_INT;
                switch (MeasCond.SignalOutput1)
                {
                    case SignalOutput.AirConductorLeft:
                    case SignalOutput.BoneConductorLeft:
                    case SignalOutput.FreeFieldLeft:
                    case SignalOutput.InsertPhoneLeft:
                        earInx = 0;
                        break;
                    case SignalOutput.AirConductorRight:
                    case SignalOutput.BoneConductorRight:
                    case SignalOutput.FreeFieldRight:
                    case SignalOutput.InsertPhoneRight:
                        earInx = 1;
                        break;
                    case SignalOutput.AirConductorBinaural:
                    case SignalOutput.BoneConductorBinaural:
                    case SignalOutput.FreeFieldBinaural:
                    case SignalOutput.InsertPhoneBinaural:
                        earInx = 2;
                        break;
                }
                return earInx;
            }
        }

        // HasData returns true if an AudioPoint in Curve holds a measured or masked value
        public override bool HasData
        {
            // Computed from Curve on every call; it never reads base.HasData. Masking alone counts
            // even when the point is disabled, and an empty curve gives false.
            get
            {
                bool result = false;
                foreach (AudioPoint ap in Curve)
                {
                    if ((ap.Enabled && ap.Status != AudioPointStatus.Init) || ap.MaskingEnabled)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
            // Only forwards to the base and does not change what the getter returns.
            set
            {
                base.HasData = value;
            }
        }



        public override void ParseAudioPointCurve(BlobReader br)
        {
            AudioPoint p = null;
            // Reads exactly Curve.Capacity records whatever their content, so the blob must hold
            // that many.
            for (int i = 0; i < Curve.Capacity; i++)
            {
                p = new AudioPoint(this);
                p.Freq1 = br.ReadInt16();
                p.Intensity1 = br.ReadInt16();
                p.Freq2 = br.ReadInt16();
                p.Intensity2 = br.ReadInt16();
                if (p.Intensity2 != PureToneAudiogram.NOAH_UNDEF_INT) p.MaskingEnabled = true;
                p.Status = (AudioPointStatus)br.ReadInt16();
                // Records that are not enabled are still read, which advances the reader, and are
                // then discarded. An enabled record whose frequency has no index is also dropped,
                // leaving the pre-filled point in place.
                if (p.Enabled)
                {
                    int freqInx = GetFreqIndex(p.Freq1);
                    if (freqInx != -1) Curve[freqInx] = p;
                }
            }
            HandleCurveTypeMap(MeasCond);
        }

        public override void EncodeAudioPointCurve(BlobWriter bw)
        {
            List<AudioPoint> writtenAudioPts = new List<AudioPoint>();

            int numWrittenAudioPts = 0;
            foreach (AudioPoint p in Curve)
            {
                // Only recorded points are written, in curve order, so a record's blob position is
                // not tied to its frequency; parsing relocates records by Freq1.
                if (p.Enabled && p.Status != AudioPointStatus.Init)
                {
                    writtenAudioPts.Add(p);
                    bw.Write(p.Freq1);
                    if (p.Status == AudioPointStatus.Init)
                        bw.Write((short)PureToneAudiogram.NOAH_UNDEF_INT);
                    else
                        bw.Write(p.Intensity1);

                    bw.Write(p.Freq2);

                    if (p.MaskingEnabled)
                        bw.Write(p.Intensity2);
                    else
                        bw.Write((short)PureToneAudiogram.NOAH_UNDEF_INT);
                    bw.Write((short)p.Status);
                    numWrittenAudioPts++;
                }
            }
            // Pads with default points so the record count equals Curve.Capacity. For example, a
            // capacity of 11 with 4 points written gives 7 padding records. If the written count
            // reaches the capacity, the loop does not run.
            for (int i = 0; i < Curve.Capacity - numWrittenAudioPts; i++)
            {
                AudioPoint p = new AudioPoint();
                bw.Write(p.Freq1);
                bw.Write(p.Intensity1);
                bw.Write(p.Freq2);
                bw.Write(p.Intensity2);
                bw.Write((short)p.Status);
            }

        }
    }
}
