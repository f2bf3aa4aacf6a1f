/*
 * Checks that an AudioSession keeps its audiograms, Weber points and notes through EncodeData and
 * ParseData. Other tests cover creating and finding audiograms by output and curve type, what
 * counts as session data, an ABLB curve's own encode and parse, and the mapping of old type names
 * and status codes. FilledSession builds the shared input, and Reread parses its blobs into a
 * fresh session. Each test builds its own sessions, so no state passes between tests.
 */
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

public class AudioSessionTests
{
    /// <summary>
    /// Argument order, as the XML test's assertions show: parent, dB level, masking enabled,
    /// masking level, score, words. This point is unmasked, with 25 words.
    /// </summary>
    private static AudioPoint SpeechPoint(SpeechAudiogram parent, short dB, short score) =>
        new AudioPoint(parent, dB, false, 0, score, 25) { Status = AudioPointStatus.Heard };

    /// <summary>
    /// Left air 35 dB heard at 1000 Hz, right air 60 dB masked at 40 dB with no response at 2000
    /// Hz, a left WR1 speech curve, a Weber point heard on the left at 1000 Hz, and notes.
    /// </summary>
    private static AudioSession FilledSession()
    {
        // A new session already holds a pure-tone curve per ear in CurrentAudiogram, so points are
        // set in place rather than added.
        AudioSession session = new AudioSession();
        AudioPoint heard = session.CurrentAudiogram[0].Curve[4];
        heard.SetdBLevel = 35;
        heard.Status = AudioPointStatus.Heard;
        AudioPoint masked = session.CurrentAudiogram[1].Curve[6];
        masked.SetdBLevel = 60;
        masked.SetMaskingDBLevel = 40;
        masked.MaskingEnabled = true;
        masked.Status = AudioPointStatus.NoResponse;

        // The last argument is the channel count, so this is a one-channel speech curve.
        SpeechAudiogram speech = session.CreateSpeechAudiogram(SignalOutput.AirConductorLeft, CurveType.WR1_UnAided, 1);
        speech.AddAudioPoint(SpeechPoint(speech, 40, 60));
        speech.AddAudioPoint(SpeechPoint(speech, 50, 90));

        // On a Weber point SetdBLevel is a method, whereas on an AudioPoint it is a property.
        session.WeberAudiogram.WeberCurve[4].SetdBLevel(30);
        session.WeberAudiogram.WeberCurve[4].Side = 1;
        session.Notes = "Calm patient";
        session.TestMethod = "Automatic";
        return session;
    }

    private static AudioSession Reread(AudioSession session)
    {
        // Both blobs are copied and ParseData is called with true. The tests that copy only Data
        // pass false, and ParseData reports failure through its return value.
        AudioSession read = new AudioSession { Data = session.Data, PrivateData = session.PrivateData };
        Assert.True(read.ParseData(true));
        return read;
    }

    [Fact]
    public void ASessionSurvivesEncodeDataAndParseData()
    {
        AudioSession session = FilledSession();
        session.EncodeData();

        AudioSession read = Reread(session);

        PureToneAudiogram left = read.GetPureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_UnAided);
        // FilledSession never sets the measurement conditions, so these checks show that the
        // defaults (TDH39, ISO389, continuous, ear index 0) are written and read back.
        Assert.Equal(35, left.Curve[4].dBLevel);
        Assert.Equal(AudioPointStatus.Heard, left.Curve[4].Status);
        Assert.False(left.Curve[4].MaskingEnabled);
        Assert.Equal(TransType.TDH39, left.MeasCond.TransType1);
        Assert.Equal(TransCalStand.ISO389, left.MeasCond.TransCalStand1);
        Assert.Equal(PresentType.Continuous, left.MeasCond.PresentType1);
        Assert.Equal(0, left.MeasCond.EarIndex);

        AudioPoint masked = read.GetPureToneAudiogram(SignalOutput.AirConductorRight, CurveType.HL_UnAided).Curve[6];
        Assert.Equal(60, masked.dBLevel);
        Assert.Equal(AudioPointStatus.NoResponse, masked.Status);
        Assert.True(masked.MaskingEnabled);
        // The masking level comes back along with the flag and the no-response status.
        Assert.Equal(40, masked.MaskingLevel);

        SpeechAudiogram speech = read.GetSpeechAudiogram(SignalOutput.AirConductorLeft, CurveType.WR1_UnAided, 1);
        // Only enabled points are compared, since the curve can hold disabled slots; the two
        // points keep their order, 40 before 50.
        Assert.Equal(new[] { (40, 60), (50, 90) }, speech.Curve.Where(p => p.Enabled).Select(p => ((int)p.dBLevel, (int)p.Score)));
        Assert.True(read.HasSpeechDataProp);

        Assert.Equal(1, read.WeberAudiogram.WeberCurve[4].Side);
        Assert.Equal(30, read.WeberAudiogram.WeberCurve[4].dBLevel);
        Assert.Equal("Calm patient", read.Notes);
        Assert.Equal("Automatic", read.TestMethod);
    }

    [Fact]
    public void TheNoahFormWritesTheSpeechSlotsEmptyAndATruncatedBlobDoesNotParse()
    {
        AudioSession session = FilledSession();
        // With true, speech curves are written as empty slots, so the reread session has no speech
        // audiogram while the pure-tone level of 35 survives.
        session.EncodeData(true);

        AudioSession read = Reread(session);
        Assert.Null(read.GetSpeechAudiogram(SignalOutput.AirConductorLeft, CurveType.WR1_UnAided, 1));
        Assert.False(read.HasSpeechDataProp);
        Assert.Equal(35, read.CurrentAudiogram[0].Curve[4].dBLevel);

        // Cutting Data to its first 10000 elements stops it mid-blob, and ParseData returns false
        // instead of throwing.
        AudioSession truncated = new AudioSession { Data = session.Data[..10000] };
        Assert.False(truncated.ParseData(false));
    }

    [Fact]
    public void CreatedAudiogramsAreFoundByOutputAndCurveType()
    {
        AudioSession session = new AudioSession();
        Assert.False(session.PureToneAudiogramExist(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided));

        // Create returns the same instance that Get later finds. Bone conduction gets B71 as its
        // transducer and the opposite bone output as its second output.
        PureToneAudiogram bone = session.CreatePureToneAudiogram(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided);
        Assert.Same(bone, session.GetPureToneAudiogram(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided));
        Assert.True(session.PureToneAudiogramExist(SignalOutput.BoneConductorLeft, CurveType.HL_UnAided));
        Assert.Equal(SignalOutput.BoneConductorRight, bone.MeasCond.SignalOutput2);
        Assert.Equal(TransType.B71, bone.MeasCond.TransType1);

        PureToneAudiogram aided = session.CreatePureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_Aided);
        // An aided curve type sets Aided1 as the condition and flags every point as aided.
        Assert.Equal(HiCondition.Aided1, aided.MeasCond.Condition1);
        Assert.All(aided.Curve, p => Assert.True(p.Aided));

        // The empty current left audiogram keeps its slot when another curve type is created.
        PureToneAudiogram protection = session.CreatePureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.User1);
        // A User1 curve is new and does not take CurrentAudiogram[0], which stays the unaided left
        // curve although it holds no levels.
        Assert.NotSame(session.CurrentAudiogram[0], protection);
        Assert.NotSame(session.CurrentAudiogram[0], aided);
        Assert.Same(session.CurrentAudiogram[0], session.GetPureToneAudiogram(SignalOutput.AirConductorLeft, CurveType.HL_UnAided));
    }

    [Fact]
    public void TwoChannelSpeechAloneCountsAsSessionData()
    {
        AudioSession session = new AudioSession();
        Assert.False(session.HasData());

        // Two channels and a single point are enough for HasData to turn true.
        SpeechAudiogram speech = session.CreateSpeechAudiogram(SignalOutput.AirConductorLeft, CurveType.WR1_UnAided, 2);
        speech.AddAudioPoint(SpeechPoint(speech, 40, 60));

        Assert.True(session.HasData());
    }

    [Fact]
    public void AnABLBCurveSurvivesItsEncodeAndParse()
    {
        ABLBAudiogram ablb = new ABLBAudiogram(3);
        ablb.Curve.Add(new AudioPoint(ablb) { Freq1 = 1000, Intensity1 = 400, Freq2 = 2000, Intensity2 = 450, Status = AudioPointStatus.Heard });
        ablb.Curve.Add(new AudioPoint(ablb) { Freq1 = 500, Intensity1 = 300, Freq2 = 4000, Intensity2 = 550, Status = AudioPointStatus.NoResponse });
        MemoryStream stream = new MemoryStream();
        ablb.EncodeAudioPointCurve(new BlobWriter(stream));

        // The stream is rewound before reading; otherwise the reader would start at the end of
        // what was written.
        stream.Position = 0;
        ABLBAudiogram back = new ABLBAudiogram(3);
        back.ParseAudioPointCurve(new BlobReader(stream));

        Assert.Equal(new[] { (1000, 400, 2000, 450, AudioPointStatus.Heard), (500, 300, 4000, 550, AudioPointStatus.NoResponse) },
            back.Curve.Select(p => ((int)p.Freq1, (int)p.Intensity1, (int)p.Freq2, (int)p.Intensity2, p.Status)));
    }

    [Fact]
    public void OldTypesAndStatusesMapToTheNewOnes()
    {
        AudioSession session = new AudioSession();
        // The masked and unmasked names map to one audiogram per output, and the bone curve is
        // created by the first call. Codes 1 and 3 map to Heard, 2 and 4 to NoResponse, 0 to
        // DidNotTest, and 9 to Init.
        Assert.Same(session.CurrentAudiogram[0], session.GetAudiogramFromOldACType("AIR_L"));
        Assert.Same(session.CurrentAudiogram[0], session.GetAudiogramFromOldACType("AIR_MASK_L"));
        PureToneAudiogram bone = session.GetAudiogramFromOldACType("BONE_MASK_R");
        Assert.Same(bone, session.GetAudiogramFromOldACType("BONE_R"));
        Assert.Equal(SignalOutput.BoneConductorRight, bone.MeasCond.SignalOutput1);
        Assert.Null(session.GetAudiogramFromOldACType("SPEECH"));

        Assert.Equal(AudioPointStatus.DidNotTest, session.MapAC_OldStatusToNew(0));
        Assert.Equal(AudioPointStatus.Heard, session.MapAC_OldStatusToNew(1));
        Assert.Equal(AudioPointStatus.Heard, session.MapAC_OldStatusToNew(3));
        Assert.Equal(AudioPointStatus.NoResponse, session.MapAC_OldStatusToNew(2));
        Assert.Equal(AudioPointStatus.NoResponse, session.MapAC_OldStatusToNew(4));
        Assert.Equal(AudioPointStatus.Init, session.MapAC_OldStatusToNew(9));
    }
}
