/*
 * Runs AutoTestClass's automatic threshold search against a scripted listener and checks the
 * audiogram it leaves, the per-ear test table and the wait before a tone. Host wires the class's
 * delegates so that a tone at or above a per-ear, per-frequency threshold queues a button press
 * and a timer request queues a timer tick. Run then drains those two queues until neither is
 * pending. Results are read through SessionManager's shared A1 session, which each Host replaces.
 */
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

/// <summary>
/// xUnit runs the classes of one collection one at a time, so the shared singleton instances are
/// never used by two tests at once.
/// </summary>
[Collection("Singletons")]
public class AutoTestTests
{
    /// <summary>
    /// Plays the host as AutoTestClass's summary describes: it supplies the tone, attenuator and
    /// timer delegates, fires the timer on demand, and a listener presses and releases the button
    /// when a tone at or above their threshold is on (null thresholds: never answers).
    /// </summary>
    private class Host
    {
        public readonly AutoTestClass Test = new AutoTestClass();
        public int EndOfTestCount;
        public int Tones;
        private readonly int[][] _thresholds;
        private int _level, _freq, _ear;
        private bool _timerSet, _press;

        public Host(int needed, int total, int[] left, int[] right)
        {
            // Each Host uses a fresh AudioSession, so Point sees only the curves this run writes
            // and nothing left by an earlier test.
            SessionManager.GetInstance.A1 = new AudioSession();
            AutoTestClass.SettingsClass s = Test.Settings;
            s.StartLevel = 20;
            s.MaxLevel = 70;
            s.MinLevel = -10;
            s.NeededCorrectAnswer = needed;
            s.TotalAnswer = total;
            // Equal bounds fix the wait. Run fires the timer itself, so the length of the wait
            // never matters here.
            s.RandomMinTime = s.RandomMaxTime = 100;
            for (int i = 0; i < 11; i++)
                s.AirFrequencyEnabled[i] = true;
            // Index 0 is the left ear and 1 the right, matching both the ear argument of
            // SetFreqAndAtt and Point's ear index. A null array makes that ear never answer.
            _thresholds = new[] { left, right };

            // Only records the last level, frequency and ear. SetInterupterOn reads them when the
            // tone is switched on.
            Test.SetFreqAndAtt = (dB, freq, ear) => { _level = dB; _freq = freq; _ear = ear; };
            Test.SetInterupterOn = (o, e) =>
            {
                Tones++;
                int[] t = _thresholds[_ear];
                // The frequency's position in AbstractAudiogram._freqs picks the threshold. A
                // frequency missing from that table gives index -1, and the lookup throws.
                _press = t != null && _level >= t[Array.IndexOf(AbstractAudiogram._freqs, (short)_freq)];
            };
            // Only sets a flag, and the interval is ignored, because Run fires the timer once no
            // press is pending.
            Test.SetAndStartTimeEvent = interval => _timerSet = true;
            Test.KillTimer = (o, e) => _timerSet = false;
            Test.EndOfTest = (o, e) => EndOfTestCount++;
        }

        public void Run()
        {
            Test.InitMemoTable();
            Test.InitAutTestTable();
            Test.GoState(ATState.ReadyToStart);
            // The guard caps the loop, so a state machine that never stops ends with failing
            // assertions instead of a hanging test.
            for (int guard = 0; guard < 100000; guard++)
            {
                // A pending press is handled before the timer, so the answer to a tone reaches the
                // class before its next timer step.
                if (_press)
                {
                    _press = false;
                    Test.ResponseButtonDown();
                    Test.ResponseButtonUp();
                }
                else if (_timerSet)
                {
                    // Cleared before StateMachine runs, because that call may set the timer again
                    // through SetAndStartTimeEvent.
                    _timerSet = false;
                    Test.StateMachine(autosender.Timer);
                }
                else
                    return;
            }
        }
    }

    /// <summary>
    /// Reads the stored result for one ear (0 left, 1 right) at one frequency index, the same index
    /// that AirFrequencyEnabled uses.
    /// </summary>
    private static AudioPoint Point(int ear, int freqIndex) =>
        SessionManager.GetInstance.A1.CurrentAudiogram[ear].Curve[freqIndex];

    [Fact]
    public void AutomaticTestFindsTheListenersThresholdsOnBothEars()
    {
        int[] left = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };
        // The last right threshold equals MinLevel (-10), so the search must also reach the bottom
        // of the range.
        int[] right = { 50, 45, 40, 35, 30, 25, 20, 15, 10, 5, -10 };
        Host host = new Host(2, 3, left, right);

        host.Run();

        for (int i = 0; i < 11; i++)
        {
            Assert.Equal(left[i], Point(0, i).dBLevel);
            Assert.Equal(AudioPointStatus.Heard, Point(0, i).Status);
            Assert.Equal(right[i], Point(1, i).dBLevel);
            Assert.Equal(AudioPointStatus.Heard, Point(1, i).Status);
        }
        // EndOfTest fires once for the whole run, after both ears, and the class is left in Ready.
        Assert.Equal(1, host.EndOfTestCount);
        Assert.Equal(AutoTestClass.TestStateEnum.Ready, host.Test.TestState);
    }

    [Fact]
    public void AListenerWhoNeverAnswersGivesNoResponseAtTheLowerOfMaxLevelAndTheDeviceMaximum()
    {
        // With null thresholds on both ears nothing is ever pressed, and one answer is enough to
        // decide a point.
        Host host = new Host(1, 1, null, null);
        host.Test.Settings.MaxLevel = 80;
        Array.Clear(host.Test.Settings.AirFrequencyEnabled);
        host.Test.Settings.AirFrequencyEnabled[0] = true;   // 125 Hz: the device allows 70 dB
        host.Test.Settings.AirFrequencyEnabled[4] = true;   // 1000 Hz: the device allows 110 dB

        host.Run();

        for (int ear = 0; ear < 2; ear++)
        {
            Assert.Equal(AudioPointStatus.NoResponse, Point(ear, 0).Status);
            Assert.Equal(70, Point(ear, 0).dBLevel);
            Assert.Equal(AudioPointStatus.NoResponse, Point(ear, 4).Status);
            Assert.Equal(80, Point(ear, 4).dBLevel);
        }
        // Every table entry ends as FreqInvalid offset by its ear. The next assertion makes sure
        // the two offsets really differ, otherwise the check could not tell the ears apart.
        foreach (AutoTestClass.TestDataSet d in host.Test.AutTestTable)
            Assert.Equal(TestPointStatus.FreqInvalid + d.leftRight, d.Status);
        Assert.NotEqual(TestPointStatus.FreqInvalid, TestPointStatus.FreqInvalid + 1);
        Assert.Equal(1, host.EndOfTestCount);
    }

    [Theory]
    [InlineData(1, 1, 20, 1)]   // the first response ends the point, at the start level
    [InlineData(2, 3, 10, 5)]   // 20 heard, 10 heard, 0 and 5 not, 10 heard again
    public void NeededCorrectAnswerDecidesWhenAPointEnds(int needed, int total, int expectedLevel, int tonesPerPoint)
    {
        int[] listener = Enumerable.Repeat(10, 11).ToArray();
        Host host = new Host(needed, total, listener, listener);
        Array.Clear(host.Test.Settings.AirFrequencyEnabled);
        host.Test.Settings.AirFrequencyEnabled[6] = true;

        host.Run();

        Assert.Equal(expectedLevel, Point(0, 6).dBLevel);
        Assert.Equal(expectedLevel, Point(1, 6).dBLevel);
        // Only one point per ear is tested, so the total is twice the tones of one point.
        Assert.Equal(2 * tonesPerPoint, host.Tones);
    }

    [Fact]
    public void APointThatEndsWithNoResponseLeavesNoStoredAnswersForTheNextPoint()
    {
        int[] left = new int[11];
        // The right ear never answers. Only the left 1000 Hz result is checked, and the second
        // left point overwrites the first at index 4.
        Host host = new Host(2, 3, left, null);
        Array.Clear(host.Test.Settings.AirFrequencyEnabled);
        host.Test.Settings.AirFrequencyEnabled[4] = true;   // left 1000 Hz twice, then right
        // Keeps Host's handler so that the wrapper can change the left threshold before that
        // handler reads it. host.Tones therefore still counts only earlier tones, because Host's
        // handler increments it after the wrapper has run.
        EventHandler tone = host.Test.SetInterupterOn;
        // The first point's first tone (20 dB) is heard, its next 13 (10 to 70 dB) are not; from
        // then on the threshold is 15 dB.
        host.Test.SetInterupterOn = (o, e) => { left[4] = host.Tones == 0 ? 20 : host.Tones < 14 ? 1000 : 15; tone(o, e); };

        host.Run();

        // The first point ran up to 70 dB without a response. A result of 15 dB, Heard, shows that
        // the second point started without answers kept from the first.
        Assert.Equal(15, Point(0, 4).dBLevel);
        Assert.Equal(AudioPointStatus.Heard, Point(0, 4).Status);
    }

    [Fact]
    public void TheTestTableHoldsTheFirstEarBeforeTheSecondWith1000HzTwicePerEar()
    {
        // Built without Host, since filling the table needs no delegates or session.
        AutoTestClass test = new AutoTestClass();
        // Starting at ear 1 puts the right ear's entries first in the table.
        test.Settings.StartEarIndex = 1;
        for (int i = 0; i < 11; i++)
            test.Settings.AirFrequencyEnabled[i] = i != 3;

        test.InitAutTestTable();

        // For each ear the sweep runs up from 1000 Hz, repeats 1000 Hz, then goes down to 125 Hz,
        // and both ears use the same order.
        int[] sweep = { 1000, 1500, 2000, 3000, 4000, 6000, 8000, 1000, 500, 250, 125 };
        List<AutoTestClass.TestDataSet> table = test.AutTestTable.Cast<AutoTestClass.TestDataSet>().ToList();
        Assert.Equal(sweep.Concat(sweep), table.Select(d => d.Freq));
        Assert.All(table.Take(11), d => Assert.Equal(1, d.leftRight));
        Assert.All(table.Skip(11), d => Assert.Equal(0, d.leftRight));
        Assert.All(table, d => Assert.Equal(TestPointStatus.Empty, d.Status));
    }

    [Fact]
    public void GetTimeBeforeToneStaysBetweenTheBoundsInRandomDeltaTimeSteps()
    {
        AutoTestClass test = new AutoTestClass();
        test.Settings.RandomMinTime = 1000;
        test.Settings.RandomMaxTime = 2000;

        HashSet<int> seen = new HashSet<int>();
        // With 500 draws, missing any of the five values is practically impossible, since each
        // value is missed with probability (4/5)^500.
        for (int i = 0; i < 500; i++)
            seen.Add(test.GetTimeBeforeTone());

        // The values are the two bounds and every step of 250 between them.
        Assert.Equal(new[] { 1000, 1250, 1500, 1750, 2000 }, seen.OrderBy(v => v));

        test.Settings.RandomMinTime = test.Settings.RandomMaxTime = 0;
        // Zero bounds give 1 rather than 0.
        Assert.Equal(1, test.GetTimeBeforeTone());
    }
}
