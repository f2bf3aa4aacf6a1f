/*
 * Exercises the speech-audiogram calculations on AudioSession and the point rules of
 * SpeechAudiogram and AudioPoint. A helper builds a curve from dB and score pairs, with each point
 * marked Heard. The tests then check the 50 percent hearing and SRT values, the optimal
 * discrimination point, merging, the loss percentage, replacement and capping of points, and the
 * SISI share.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

public class SpeechTests
{
    private readonly AudioSession _session = new AudioSession();

    /// <summary>
    /// Adds the pairs in the given order through AddAudioPoint, so a later pair at an already used
    /// level replaces the earlier one.
    /// </summary>
    private static SpeechAudiogram Curve(params (short dB, short score)[] points)
    {
        SpeechAudiogram speech = new SpeechAudiogram(24, "speech");
        foreach ((short dB, short score) in points)
            speech.AddAudioPoint(new AudioPoint(speech, dB, false, 0, score, 25) { Status = AudioPointStatus.Heard });
        return speech;
    }

    [Fact]
    public void HV50ComesFromOnePointOrFromTheCrossingOf50Percent()
    {
        // A lone point at 40 dB and 50 percent gives 21, while a lone point at 20 percent gives
        // 999.
        Assert.Equal(21, _session.CalculateHV_50_from_SpeechAudiogram(Curve((40, 50))));
        Assert.Equal(23, _session.CalculateHV_50_from_SpeechAudiogram(Curve((40, 40))));   // 40 - floor(40 * 0.1167 + 12.67)
        Assert.Equal(999, _session.CalculateHV_50_from_SpeechAudiogram(Curve((40, 20))));

        // Linear interpolation between 30 dB at 40 percent and 50 dB at 60 percent puts 50 percent
        // at 40 dB, matching the expected 40dB text and the HV50 of 21 from the lone 40 dB point.
        SpeechAudiogram crossing = Curve((30, 40), (50, 60), (60, 90));
        Assert.Equal(21, _session.CalculateHV_50_from_SpeechAudiogram(crossing));
        Assert.Equal("40dB", _session.CalculateSRT_50_from_SpeechAudiogram_FriendlyString(crossing));
        // An audiogram without points gives -- instead of a level.
        Assert.Equal("--", _session.CalculateSRT_50_from_SpeechAudiogram_FriendlyString(new SpeechAudiogram(24, "empty")));
    }

    [Fact]
    public void SRT50AndDSOptimalPickTheirPoints()
    {
        SpeechAudiogram speech = Curve((30, 40), (40, 60), (50, 95), (60, 80));

        // 40 dB is where this curve first scores above 50 percent; the optimal point is the
        // highest score, 95 at 50 dB, not the loudest level, 60 dB.
        Assert.Equal(40, _session.GetSRT50(speech).dBLevel);
        AudioPoint optimal = _session.GetDSOptimal(speech);
        Assert.Equal((50, 95), ((int)optimal.dBLevel, (int)optimal.Score));
        // With no points, the optimal point comes back disabled rather than null.
        Assert.False(_session.GetDSOptimal(new SpeechAudiogram(24, "empty")).Enabled);
    }

    [Fact]
    public void MergingPutsEveryPointIntoTheFirstAudiogram()
    {
        SpeechAudiogram first = Curve((30, 40), (40, 60));
        SpeechAudiogram second = Curve((50, 90));

        SpeechAudiogram merged = _session.MergeSpeechAudiograms(new List<SpeechAudiogram> { first, second });

        // Merging moves the points into the first audiogram itself and returns it; an empty list
        // returns null.
        Assert.Same(first, merged);
        Assert.Equal(new short[] { 30, 40, 50 }, merged.Curve.Select(p => p.dBLevel));
        Assert.Null(_session.MergeSpeechAudiograms(new List<SpeechAudiogram>()));
    }

    [Fact]
    public void DVPercentIsTheLossFromTheScore()
    {
        SpeechAudiogram speech = Curve((40, 80), (50, 0));

        // Loss is 100 minus the score: 80 gives 20%, a zero score gives a dash, and a default
        // point gives empty text.
        Assert.Equal("20%", _session.Get_DV_procent(speech.Curve[0]));
        Assert.Equal("-", _session.Get_DV_procent(speech.Curve[1]));
        Assert.Equal("", _session.Get_DV_procent(new AudioPoint()));
    }

    [Fact]
    public void AddAudioPointReplacesAPointAtTheSameLevelAndStopsAtTwelve()
    {
        SpeechAudiogram speech = Curve((40, 60), (40, 70));
        // The second point at 40 dB replaced the first, leaving one point with score 70.
        Assert.Equal(70, Assert.Single(speech.Curve).Score);

        // Levels 0 to 65 in 5 dB steps make 14 levels, one of them the 40 dB already present, yet
        // only 12 enabled points remain.
        for (short dB = 0; dB < 70; dB += 5)
            speech.AddAudioPoint(new AudioPoint(speech, dB, false, 0, 50, 25));
        Assert.Equal(12, speech.GetNumberofEnabledSpeechPoints());
    }

    [Fact]
    public void SISIPercentIsTheShareOfHits()
    {
        // 3 hits out of 20 increments is 15 percent; zero increments give 0 rather than a division
        // error.
        Assert.Equal(15, new AudioPoint { NofHits = 3, NofIncrements = 20 }.SISIPercent);
        Assert.Equal(0, new AudioPoint { NofHits = 0, NofIncrements = 0 }.SISIPercent);
    }
}
