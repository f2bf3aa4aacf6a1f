/*
 * Runs an automatic hearing test as a state machine over a list of test points built from the
 * enabled frequencies of both ears, and writes each result into the session audiogram.
 * InitAutTestTable and InitMemoTable must run after Settings are filled and before the test
 * starts, and the host wires the delegate fields to the tone output, a timer and the display.
 * Moving to ATState.ReadyToStart starts the test. GoState then chains states synchronously until
 * one of them waits, and the host resumes the machine with StateMachine(autosender.Timer) when the
 * timer expires, or through ResponseButtonDown and ResponseButtonUp. The level rises by StepUp
 * after a miss and falls by StepDown after a hit, until enough identical hits collect or a ceiling
 * is passed.
 */
using System;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.BusinessLogic
{
    public class AutoTestClass
    {
        /// <summary>
        /// StateMachine does nothing unless this is Running or the state is ATState.ReadyToStart,
        /// so Pause holds the test where it stands.
        /// </summary>
        public TestStateEnum TestState;

        public enum TestStateEnum : int
        {
            Ready = 0,
            Running = 1,
            Pause = 2
        }
        /// <summary>
        /// Private Variables
        /// </summary>
        private int _NumbersOfTotalAnswers = 0;
        private int _NumbersOfCorrectAnswers = 0;
        /// <summary>
        /// History of the levels at which the current point was heard, with the newest at index 0
        /// and -99 marking an empty slot; InitMemoTable sizes it to Settings.TotalAnswer.
        /// </summary>
        public int[] MemoAutTable;
        /// <summary>
        /// Boxed TestDataSet values in test order; because the element type is a struct, a change
        /// must read a copy, modify it and store it back.
        /// </summary>
        public System.Collections.ArrayList AutTestTable = null;
        /// <summary>
        /// Index of the point under test; only EndTest advances it and Cancel resets it to 0.
        /// </summary>
        private int AutTesTableIndexState = 0;

        public int GetTotalNumbersOfProgressState { get { return AutTestTable.Count; } }
        public int GetProgressIndex { get { return AutTesTableIndexState; } }

        public SettingsClass Settings;

        private int dBlevel;
        private int LastdBlevel;
        private int frequency;
        private TestDataSet CurrentTpoint;

        /// <summary>
        /// One test point: the frequency in Hz, the ear index taken from the settings, a
        /// TestPointStatus value for the display and the colour string of that ear.
        /// </summary>
        public struct TestDataSet
        {
            public int Freq;
            public int leftRight;
            public int Status;
            public string color;
        }
        /// <summary>
        /// Maps indexes 0 to 17 to frequencies in Hz, for example 4 to 1000 and 10 to 8000; any
        /// other index gives 1000.
        /// </summary>
        private int GetFreqHzfromIndex(int index)
        {
            int tmp = 0;
            switch (index)
            {
                case 0:
                    tmp = 125;
                    break;
                case 1:
                    tmp = 250;
                    break;
                case 2:
                    tmp = 500;
                    break;
                case 3:
                    tmp = 750;
                    break;
                case 4:
                    tmp = 1000;
                    break;
                case 5:
                    tmp = 1500;
                    break;
                case 6:
                    tmp = 2000;
                    break;
                case 7:
                    tmp = 3000;
                    break;
                case 8:
                    tmp = 4000;
                    break;
                case 9:
                    tmp = 6000;
                    break;
                case 10:
                    tmp = 8000;
                    break;
                case 11:
                    tmp = 9000;
                    break;
                case 12:
                    tmp = 10000;
                    break;
                case 13:
                    tmp = 11200;
                    break;
                case 14:
                    tmp = 12500;
                    break;
                case 15:
                    tmp = 14000;
                    break;
                case 16:
                    tmp = 18000;
                    break;
                case 17:
                    tmp = 20000;
                    break;
                default:
                    tmp = 1000;
                    break;
            }

            return tmp;
        }

        /// <summary>
        /// Inverse of GetFreqHzfromIndex for 125 to 8000 Hz only, giving 0 to 10; any other
        /// frequency, 9000 and above included, gives -1. The result indexes the audiogram curve and
        /// the instrument's maximum-level array.
        /// </summary>
        private int GetIndexFromFreqHz(int freq)
        {
            int i = -1;
            switch (freq)
            {
                case 125:
                    i = 0;
                    break;
                case 250:
                    i = 1;
                    break;
                case 500:
                    i = 2;
                    break;
                case 750:
                    i = 3;
                    break;
                case 1000:
                    i = 4;
                    break;
                case 1500:
                    i = 5;
                    break;
                case 2000:
                    i = 6;
                    break;
                case 3000:
                    i = 7;
                    break;
                case 4000:
                    i = 8;
                    break;
                case 6000:
                    i = 9;
                    break;
                case 8000:
                    i = 10;
                    break;
            }
            return i;
        }


        private int GetSecondEarIndex()
        {
            if (Settings.StartEarIndex == 0)
                return 1;
            else
                return 0;
        }

        private int GetFirstEarIndex()
        {
            return Settings.StartEarIndex;
        }

        private System.Timers.Timer T1 = new System.Timers.Timer();

        public class SettingsClass
        {
            public int StartLevel;
            public int MaxLevel;
            public int MinLevel;
            public int ToneOnTime;
            public int ResponseTime;
            public int RandomMinTime;
            public int RandomMaxTime;
            public bool[] AirFrequencyEnabled = new bool[11];
            public int StartEarIndex;
            public int NeededCorrectAnswer;
            public bool MixUpFrequencies;
            public bool PatientResponseCheaterAlarm;
            /// <summary>
            /// Length of the response history; it must be at least 1, because index 0 is always
            /// written, and at least NeededCorrectAnswer for a point to end on agreement.
            /// </summary>
            public int TotalAnswer;
            public bool StartTestOnLastTreshold;
        }

        private void T1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            T1.Enabled = false;
        }

        private string leftEarColor = "#95c1ff";
        private string rightEarColor = "#fc9898";

        public AutoTestClass()
        {
            Settings = new SettingsClass();
            T1.Interval = 100;
            T1.Elapsed += T1_Elapsed;
            T1.Enabled = false;
        }

        /// <summary>
        /// Shifts every entry one place toward the end, dropping the oldest, and puts val at index
        /// 0; with [40, 45, -99], adding 35 gives [35, 40, 45].
        /// </summary>
        public void AddValueToMemoTable(int val)
        {
            for (int i = MemoAutTable.Length - 2; i >= 0; i--)
            {
                MemoAutTable[i + 1] = MemoAutTable[i];
            }

            MemoAutTable[0] = val;
        }

        public string GetFreindlyValueFromMemoTable(int index)
        {
            if (MemoAutTable[index] == -99)
                return "--";
            else
                return MemoAutTable[index].ToString() + " dB";
        }


        /// <summary>
        /// Counts the entries equal to the newest one, itself included, and returns 0 while the
        /// newest slot is empty. The matches need not be adjacent: [40, 45, 40] gives 2.
        /// </summary>
        public int CheckForCorrectAnswers()
        {
            int val = 0;
            if (MemoAutTable[0] != -99)
            {
                for (int i = 0; i < MemoAutTable.Length; i++)
                {
                    if (MemoAutTable[i] == MemoAutTable[0])
                        val++;
                }
            }
            return val;
        }

        private void ClearMemoTable()
        {
            for (int i = 0; i < MemoAutTable.Length; i++)
                MemoAutTable[i] = -99;
        }
        /// <summary>
        /// Allocates a fresh history of Settings.TotalAnswer entries, all -99, so it must run after
        /// the settings are filled.
        /// </summary>
        public void InitMemoTable()
        {
            MemoAutTable = new int[Settings.TotalAnswer];
            ClearMemoTable();
        }

        /// <summary>
        /// Resets every point's status to TestPointStatus.Empty and keeps order, frequency and ear,
        /// so a cancelled test can restart on the same table.
        /// </summary>
        public void ClearAutTestTable()
        {
            {
                TestDataSet d;
                for (int i = 0; i < AutTestTable.Count; i++)
                {
                    // Unboxing yields a copy, so the change only takes effect because the copy is
                    // stored back.
                    d = (TestDataSet)AutTestTable[i];
                    d.Status = TestPointStatus.Empty;
                    AutTestTable[i] = d;
                }
            }
        }

        public string GetColorBasedOnEar(int _ear)
        {
            if (_ear == 0)
                return leftEarColor;
            else
                return rightEarColor;

        }


        /// <summary>
        /// First ear: adds the enabled indexes from TestConstants.FreqIndex1000Hz up to 10, then
        /// from that index down to 0; the second ear follows in the same way. The starting index is
        /// visited by both scans, so when it is enabled it appears twice per ear. With every index
        /// enabled and a start index s, each ear gets (11 - s) + (s + 1) = 12 points, 24 in all.
        /// </summary>
        public void InitAutTestTable()
        {
            AutTestTable = new System.Collections.ArrayList();
            TestDataSet d;

            // First Ear
            for (int i = TestConstants.FreqIndex1000Hz; i <= 10; i++)
            {
                if (Settings.AirFrequencyEnabled[i])
                {
                    d.Freq = GetFreqHzfromIndex(i);
                    d.leftRight = GetFirstEarIndex();
                    d.Status = TestPointStatus.Empty;
                    d.color = GetColorBasedOnEar(d.leftRight);
                    AutTestTable.Add(d);
                }
            }

            for (int i = TestConstants.FreqIndex1000Hz; i >= 0; i--)
            {
                if (Settings.AirFrequencyEnabled[i])
                {

                    d.Freq = GetFreqHzfromIndex(i);
                    d.leftRight = GetFirstEarIndex();
                    d.Status = TestPointStatus.Empty;
                    d.color = GetColorBasedOnEar(d.leftRight);
                    AutTestTable.Add(d);
                }
            }

            // Second Ear
            for (int i = TestConstants.FreqIndex1000Hz; i <= 10; i++)
            {
                if (Settings.AirFrequencyEnabled[i])
                {
                    d.Freq = GetFreqHzfromIndex(i);
                    d.leftRight = GetSecondEarIndex();
                    d.Status = TestPointStatus.Empty;
                    d.color = GetColorBasedOnEar(d.leftRight);
                    AutTestTable.Add(d);
                }
            }

            for (int i = TestConstants.FreqIndex1000Hz; i >= 0; i--)
            {
                if (Settings.AirFrequencyEnabled[i])
                {

                    d.Freq = GetFreqHzfromIndex(i);
                    d.leftRight = GetSecondEarIndex();
                    d.Status = TestPointStatus.Empty;
                    d.color = GetColorBasedOnEar(d.leftRight);
                    AutTestTable.Add(d);
                }
            }

            // Shuffles by a fixed number of random pair swaps and skips any pair in which either
            // entry is 1000 Hz, so 1000 Hz points keep their positions; a pair with a equal to b
            // changes nothing.
            if (Settings.MixUpFrequencies)
            {
                System.Random rnd = new System.Random();

                int p = 0;
                while (p < TestConstants.NumberOfMixUpTrialsMov)
                {
                    int a = rnd.Next(AutTestTable.Count);
                    int b = rnd.Next(AutTestTable.Count);
                    TestDataSet x, y;
                    x = (TestDataSet)AutTestTable[a];
                    y = (TestDataSet)AutTestTable[b];
                    if ((x.Freq != 1000) && (y.Freq != 1000))
                    {
                        AutTestTable[a] = y;
                        AutTestTable[b] = x;
                    }

                    p++;
                }
            }

        }

        System.Random rnd = new System.Random();
        /// <summary>
        /// Picks a wait in steps of TestConstants.RandomDeltaTime from RandomMinTime to
        /// RandomMaxTime, both ends included. For example, min 1000, max 2000 and a step of 500
        /// give tmp = 3 and a wait of 1000, 1500 or 2000; equal bounds give the minimum.
        /// </summary>
        public int GetTimeBeforeTone()
        {
            int val;
            val = Settings.RandomMinTime;

            if (Settings.RandomMinTime != Settings.RandomMaxTime)
            {
                int tmp = (Settings.RandomMaxTime - Settings.RandomMinTime) / TestConstants.RandomDeltaTime + 1;
                val = (rnd.Next(0, tmp) * TestConstants.RandomDeltaTime) + Settings.RandomMinTime;
            }

            // A zero wait is raised to 1, so the timer is not given a zero interval.
            if (val == 0) val = 1;

            return val;
        }

        /// <summary>
        /// ResponseButtonFlag latches the press until TestTone clears it, while
        /// ResponseButtonIsDown follows the button; both methods re-run the machine so that a
        /// waiting state can continue.
        /// </summary>
        public void ResponseButtonDown()
        {

            ResponseButtonFlag = true;
            ResponseButtonIsDown = true;
            StateMachine();
        }

        public void ResponseButtonUp()
        {
            ResponseButtonIsDown = false;
            StateMachine();
        }

        public EventHandler OnStateChange;

        private int _state;

        /// <summary>
        /// OnStateChange fires before the new value is stored, so handlers that read State see the
        /// previous state.
        /// </summary>
        public int State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                    if (OnStateChange != null)
                        OnStateChange(this, EventArgs.Empty);

                _state = value;
            }

        }

        public delegate void EventHandlerTimer(int timeinterval);
        public EventHandlerTimer SetAndStartTimeEvent;

        private void SetAndStartTime(int interval)
        {
            if (SetAndStartTimeEvent != null)
                SetAndStartTimeEvent(interval);
        }

        public void StateMachine()
        {
            StateMachine(autosender.Control);
        }

        /// <summary>
        /// Sets the state and runs it at once, so a chain of GoState calls executes nested inside
        /// the first call until a state waits for the timer or the button.
        /// </summary>
        public void GoState(int _state)
        {
            State = _state;
            StateMachine();
        }

        private void ChangeAndDrawStatus(int _status)
        {
            CurrentTpoint.Status = _status;
            AutTestTable[AutTesTableIndexState] = CurrentTpoint;
            if (UpdateGraphics != null)
            {
                UpdateGraphics(this, EventArgs.Empty);
            }
        }

        public EventHandler SetInterupterOn;
        public EventHandler SetInterupterOff;

        public delegate void EventHandlerAttFreq(int dB, int freq, int ear);
        public EventHandlerAttFreq SetFreqAndAtt;

        public EventHandler KillTimer;

        public EventHandler UpdateGraphics;


        public EventHandler AlarmForResponseButton;
        public EventHandler EndOfTest;
        public EventHandler CancelTest;

        public void RaiseEvent(EventHandler _event)

        {
            if (_event != null)
            {
                _event(this, EventArgs.Empty);
            }
        }

        private bool ResponseButtonFlag = false;
        private bool ResponseButtonIsDown = false;

        private int earIndex;
        private int freqIndex;

        /// <summary>
        /// Each case does its work and then either waits or moves on through GoState; Sender tells
        /// a timer expiry apart from button and control calls, and only the waiting states check
        /// it.
        /// </summary>
        public void StateMachine(autosender Sender)
        {

            if ((TestState != TestStateEnum.Running) && (_state != ATState.ReadyToStart))
                return;
            switch (_state)
            {
                // Silences the output, stops the timer, reports the cancel, then rewinds to the
                // first point with every status cleared and redraws.
                case ATState.Cancel:
                    RaiseEvent(SetInterupterOff);
                    RaiseEvent(KillTimer);
                    ResponseButtonIsDown = false;
                    RaiseEvent(CancelTest);
                    AutTesTableIndexState = 0;
                    ClearAutTestTable();
                    if (UpdateGraphics != null)
                        UpdateGraphics(this, EventArgs.Empty);

                    break;
                case ATState.ReadyToStart:
                    TestState = TestStateEnum.Running;
                    LastdBlevel = 0;
                    if (UpdateGraphics != null)
                        UpdateGraphics(this, EventArgs.Empty);

                    // A held button keeps the machine in this state; ResponseButtonUp re-runs it,
                    // and the test starts then.
                    if (!ResponseButtonIsDown)
                    {
                        GoState(ATState.ReadLtestLevel);
                    }
                    break;
                case ATState.ReadLtestLevel:
                    // The first point always starts at StartLevel because ReadyToStart has just
                    // reset LastdBlevel to 0; later points may start at the previous threshold.
                    if ((Settings.StartTestOnLastTreshold) && (LastdBlevel != 0))
                        dBlevel = LastdBlevel;
                    else
                        dBlevel = Settings.StartLevel;

                    if (!ResponseButtonIsDown)
                    {
                        GoState(ATState.Setattfreq);
                    }
                    break;
                case ATState.Setattfreq:
                    // Each visit presents the current point again at dBlevel, marks it as under
                    // test and starts the random pre-tone timer, for which SetRandomTimer then
                    // waits.
                    CurrentTpoint = (TestDataSet)AutTestTable[AutTesTableIndexState];
                    frequency = CurrentTpoint.Freq;
                    if (SetFreqAndAtt != null)
                        SetFreqAndAtt(dBlevel, frequency, CurrentTpoint.leftRight);


                    ChangeAndDrawStatus(TestPointStatus.TestingStart);

                    SetAndStartTime(GetTimeBeforeTone());
                    GoState(ATState.SetRandomTimer);
                    break;
                case ATState.SetRandomTimer:

                    if (Sender == autosender.Timer)
                    {
                        GoState(ATState.TestTone);
                    }
                    break;

                case ATState.TestTone:
                    // No tone starts while the button is held, and ResponseButtonUp re-enters this
                    // state; the flag is then cleared so that only presses after tone onset count
                    // as responses.
                    if (ResponseButtonIsDown)
                        break;

                    ResponseButtonFlag = false;
                    RaiseEvent(SetInterupterOn);
                    ChangeAndDrawStatus(TestPointStatus.Tone);
                    SetAndStartTime(Settings.ToneOnTime);

                    GoState(ATState.ToneTimer);
                    break;

                case ATState.ToneTimer:
                    if (Sender == autosender.Timer)
                    {
                        RaiseEvent(SetInterupterOff);
                        ChangeAndDrawStatus(TestPointStatus.TestingStart);
                        SetAndStartTime(Settings.ResponseTime);
                        GoState(ATState.ResponseTimer);
                    }

                    if (ResponseButtonFlag)
                    {
                        RaiseEvent(SetInterupterOff);
                        ChangeAndDrawStatus(TestPointStatus.Testing1);
                        GoState(ATState.RecordResponse);
                    }
                    break;

                case ATState.ResponseTimer:
                    if (Sender == autosender.Timer)
                    {
                        GoState(ATState.PreResponseButtonChk);
                    }

                    if (ResponseButtonFlag)
                    {
                        ChangeAndDrawStatus(TestPointStatus.Testing1);
                        GoState(ATState.RecordResponse);
                    }
                    break;
                case ATState.PreResponseButtonChk:

                    int[] maxdB = VelveNix.BusinessLogic.InstrumentManager.GetInstance.
                        CurrentMaxdBLevelPuretone(VelveNix.BusinessLogic.SessionManager.GetInstance.
                        A1.SignalOutputPureTone);

                    // After a miss the level rises by StepUp. Going past MaxLevel or the
                    // instrument maximum for this frequency ends the point as no response;
                    // otherwise the same point is presented again.
                    dBlevel = dBlevel + TestConstants.StepUp;
                    if ((dBlevel > Settings.MaxLevel) || (dBlevel > maxdB[GetIndexFromFreqHz(frequency)]))
                    {
                        GoState(ATState.RecordNoResponse);
                    }
                    else
                    {
                        GoState(ATState.Setattfreq);
                    }
                    break;
                case ATState.RecordResponse:
                    earIndex = ((TestDataSet)AutTestTable[AutTesTableIndexState]).leftRight;
                    freqIndex = GetIndexFromFreqHz(((TestDataSet)AutTestTable[AutTesTableIndexState]).Freq);
                    // Writes the heard level into the session audiogram point for this ear and
                    // frequency, and keeps it as LastdBlevel for the next point's start.
                    AudioPoint p = SessionManager.GetInstance.A1.CurrentAudiogram[earIndex].Curve[freqIndex];
                    p.SetdBLevel = dBlevel;
                    p.Status = AudioPointStatus.Heard;
                    LastdBlevel = dBlevel;

                    if (Settings.NeededCorrectAnswer == 1)
                    {
                        GoState(ATState.EndTest);
                        break;
                    }

                    // The level is pushed into the history. If enough entries match it, the point
                    // ends; otherwise the level drops by StepDown, no lower than MinLevel, and the
                    // point is presented again. Example with NeededCorrectAnswer 2: a hit at 40,
                    // then after later misses another hit at 40, leaves two entries of 40, and the
                    // point ends.
                    if (Settings.NeededCorrectAnswer > 1)
                    {
                        AddValueToMemoTable(dBlevel);

                        if (CheckForCorrectAnswers() == Settings.NeededCorrectAnswer)
                        {
                            ClearMemoTable();
                            GoState(ATState.EndTest);
                            break;
                        }
                        else
                            dBlevel = dBlevel - TestConstants.StepDown;

                        if (dBlevel < Settings.MinLevel)
                            dBlevel = Settings.MinLevel;
                        GoState(ATState.Setattfreq);
                    }
                    break;
                case ATState.RecordNoResponse:
                    // Status values are offset by the ear index, so each ear shows its own
                    // no-response status.
                    ChangeAndDrawStatus(TestPointStatus.FreqInvalid + CurrentTpoint.leftRight);
                    earIndex = ((TestDataSet)AutTestTable[AutTesTableIndexState]).leftRight;
                    freqIndex = GetIndexFromFreqHz(((TestDataSet)AutTestTable[AutTesTableIndexState]).Freq);
                    AudioPoint q = SessionManager.GetInstance.A1.CurrentAudiogram[earIndex].Curve[freqIndex];
                    // PreResponseButtonChk already raised dBlevel past the limit, so subtracting
                    // StepUp stores the last level actually presented; with MaxLevel 70 and a step
                    // of 5, the 75 that failed the check is stored as 70.
                    q.SetdBLevel = dBlevel - TestConstants.StepUp;
                    q.Status = AudioPointStatus.NoResponse;
                    // The next point counts only its own responses.
                    if (Settings.NeededCorrectAnswer > 1)
                        ClearMemoTable();
                    GoState(ATState.EndTest);
                    break;
                case ATState.EndTest:

                    // Moves to the next point by setting State and re-running the machine, which
                    // then reads the new point's start level; after the last point the test goes
                    // on to EndProper.
                    if (AutTesTableIndexState < (AutTestTable.Count - 1))
                    {
                        AutTesTableIndexState++;
                        State = ATState.ReadLtestLevel;
                        StateMachine();
                    }
                    else
                    {
                        if(_state != ATState.EndProper)
                            GoState(ATState.EndProper);
                    }
                    break;
                
                // Stops the tone and the timer; while the button is held, the end waits for its
                // release. EndOfTest fires only for a running test, and TestState then returns to
                // Ready, so later calls return at once unless the state is ReadyToStart.
                case ATState.EndProper:
                    RaiseEvent(SetInterupterOff);
                    RaiseEvent(KillTimer);
                    if (!ResponseButtonIsDown)
                    {
                        if (TestState == TestStateEnum.Running)
                            RaiseEvent(EndOfTest);
                        TestState = TestStateEnum.Ready;
                    }
                    break;
            }
        }


    }

}
