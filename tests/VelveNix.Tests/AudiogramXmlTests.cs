/*
 * Exports tone, speech and Weber audiograms and the session's tone notes as XML elements under one
 * Action root, then parses them back and compares values. Export appends through
 * ExportAudiogramToXML and returns the element just added. xUnit makes a new instance for each
 * test, so every test starts with an empty document.
 */
using System.Xml;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

public class AudiogramXmlTests
{
    private readonly XmlDocument _doc = new XmlDocument();
    private readonly XmlElement _action;

    public AudiogramXmlTests()
    {
        _action = _doc.CreateElement("Action");
        _doc.AppendChild(_action);
    }

    /// <summary>
    /// Assumes the export appended its element last. An export that appends nothing returns
    /// whatever child was already last.
    /// </summary>
    private XmlElement Export(AbstractAudiogram audiogram, string elementName, string pointName)
    {
        audiogram.ExportAudiogramToXML(_action, _doc, elementName, pointName);
        return (XmlElement)_action.LastChild;
    }

    [Fact]
    public void ToneSpeechAndWeberAudiogramsSurviveTheXml()
    {
        AudioSession session = new AudioSession();
        PureToneAudiogram tone = session.CurrentAudiogram[1];
        tone.Curve[2].SetdBLevel = 15;
        tone.Curve[2].Status = AudioPointStatus.Heard;
        tone.Curve[9].SetdBLevel = 70;
        tone.Curve[9].SetMaskingDBLevel = 50;
        tone.Curve[9].MaskingEnabled = true;
        tone.Curve[9].Status = AudioPointStatus.NoResponse;
        SpeechAudiogram speech = session.CreateSpeechAudiogram(SignalOutput.AirConductorRight, CurveType.WR1_UnAided, 1);
        speech.AddAudioPoint(new AudioPoint(speech, 45, false, 0, 80, 20) { Status = AudioPointStatus.Heard });
        speech.AddAudioPoint(new AudioPoint(speech, 65, true, 25, 90, 20) { Status = AudioPointStatus.Heard });
        session.WeberAudiogram.WeberCurve[2].SetdBLevel(25);
        session.WeberAudiogram.WeberCurve[2].Side = 2;

        // A fresh audiogram is the parse target. The point name passed must match the one used on
        // export, or no points are found.
        PureToneAudiogram toneBack = new PureToneAudiogram(24, "tone");
        Assert.True(toneBack.ParseAudiogramFromXML(Export(tone, "ToneThresholdAudiogram", "TonePoint"), toneBack, "TonePoint"));
        SpeechAudiogram speechBack = new SpeechAudiogram(24, "speech");
        Assert.True(speechBack.ParseAudiogramFromXML(Export(speech, "SpeechDiscriminationAudiogram", "SpeechDiscriminationPoint"), speechBack, "SpeechDiscriminationPoint"));
        WeberAudiogram weberBack = new WeberAudiogram();
        Assert.True(weberBack.ParseAudiogramFromXML(Export(session.WeberAudiogram, "WeberAudiogram", "WeberPoint"), weberBack, "WeberPoint"));

        Assert.Equal(15, toneBack.Curve[2].dBLevel);
        Assert.Equal(AudioPointStatus.Heard, toneBack.Curve[2].Status);
        Assert.Equal(70, toneBack.Curve[9].dBLevel);
        Assert.Equal(AudioPointStatus.NoResponse, toneBack.Curve[9].Status);
        Assert.True(toneBack.Curve[9].MaskingEnabled);
        Assert.Equal(50, toneBack.Curve[9].MaskingLevel);
        // Point 4 was never set and so was not exported; it stays Init after the parse.
        Assert.Equal(AudioPointStatus.Init, toneBack.Curve[4].Status);
        Assert.Equal(SignalOutput.AirConductorRight, toneBack.MeasCond.SignalOutput1);
        // The output and the ear index come back from the XML, with 1 for the right ear.
        Assert.Equal(1, toneBack.MeasCond.EarIndex);
        Assert.Equal(TransType.TDH39, toneBack.MeasCond.TransType1);
        Assert.Equal(TransCalStand.ISO389, toneBack.MeasCond.TransCalStand1);
        Assert.Equal(HiCondition.UnAided, toneBack.MeasCond.Condition1);

        Assert.Equal(2, speechBack.Curve.Count);
        // Points are found by level with Single, so the test does not depend on the order in which
        // points come back.
        AudioPoint word = speechBack.Curve.Single(p => p.dBLevel == 45);
        Assert.Equal((45, 80, 20), (word.dBLevel, word.Score, word.Words));
        Assert.False(word.MaskingEnabled);
        AudioPoint masked = speechBack.Curve.Single(p => p.dBLevel == 65);
        Assert.True(masked.MaskingEnabled);
        Assert.Equal(25, masked.MaskingLevel);
        Assert.Equal(SignalOutput.AirConductorRight, speechBack.MeasCond.SignalOutput1);

        Assert.Equal(2, weberBack.WeberCurve[2].Side);
        Assert.Equal(25, weberBack.WeberCurve[2].dBLevel);
        // An unset Weber slot stays disabled after the parse.
        Assert.False(weberBack.WeberCurve[3].Enabled);
    }

    [Fact]
    public void DescriptionsReadFromTheBlobAreExportedWithoutTheirPadding()
    {
        AudioSession session = new AudioSession();
        PureToneAudiogram tone = session.CurrentAudiogram[0];
        tone.Curve[4].SetdBLevel = 30;
        tone.Curve[4].Status = AudioPointStatus.Heard;
        tone.MeasCond.HIDescr = "HI-1";
        tone.MeasCond.AUXParmDescr = "Aux";
        tone.MeasCond.WordListName = "List 2";
        // The descriptions go through the blob first. ParseData(false) runs on Data alone, and the
        // blob's fixed-width fields come back padded, which the export must remove.
        session.EncodeData();
        AudioSession read = new AudioSession { Data = session.Data };
        Assert.True(read.ParseData(false));

        XmlElement element = Export(read.CurrentAudiogram[0], "ToneThresholdAudiogram", "TonePoint");

        // The exported text must equal the set value exactly, with no padding left.
        Assert.Equal("HI-1", element.GetElementsByTagName("HearingInstrumentDescription")[0].InnerText);
        Assert.Equal("Aux", element.GetElementsByTagName("AuxiliaryParameterDescription")[0].InnerText);
        Assert.Equal("List 2", element.GetElementsByTagName("WordListName")[0].InnerText);
        // XmlDocument.Save throws on characters that XML cannot hold, such as '\0', so saving to
        // TextWriter.Null checks that none remain in the document.
        _doc.Save(TextWriter.Null);
    }

    [Fact]
    public void AnUnknownEnumNameFailsTheParseAndAnEmptyAudiogramWritesNothing()
    {
        PureToneAudiogram empty = new PureToneAudiogram(24, "empty");
        empty.ExportAudiogramToXML(_action, _doc, "ToneThresholdAudiogram", "TonePoint");
        // An audiogram with no points appends no element at all.
        Assert.False(_action.HasChildNodes);

        AudioSession session = new AudioSession();
        session.CurrentAudiogram[0].Curve[4].SetdBLevel = 30;
        session.CurrentAudiogram[0].Curve[4].Status = AudioPointStatus.Heard;
        XmlElement element = Export(session.CurrentAudiogram[0], "ToneThresholdAudiogram", "TonePoint");
        // An enum name that does not exist is enough to make the whole parse return false.
        element.GetElementsByTagName("StimulusSignalOutput")[0].InnerText = "AirConductorSideways";

        Assert.False(empty.ParseAudiogramFromXML(element, empty, "TonePoint"));
    }

    [Fact]
    public void MeasurementNotesSurviveTheXml()
    {
        AudioSession session = new AudioSession
        {
            InstrumentType = "AT64",
            InstrumentSerialNumber = "VX-1001",
            InstrumentCalibrationDate = "2026-03-02",
            TestMethod = "Automatic"
        };
        // The notes are written as one ToneNotes element, which is read back from the first child
        // of the root.
        session.ExportToneNotesToXML(_action, _doc);

        AudioSession back = new AudioSession();
        back.ParseMeasurementNotesFromXML(_action.FirstChild);

        Assert.Equal("ToneNotes", _action.FirstChild.Name);
        Assert.Equal("AT64", back.InstrumentType);
        Assert.Equal("VX-1001", back.InstrumentSerialNumber);
        Assert.Equal("2026-03-02", back.InstrumentCalibrationDate);
        Assert.Equal("Automatic", back.TestMethod);
    }
}
