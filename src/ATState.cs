namespace VelveNix.BusinessLogic
{
    /// <summary>
    /// The states of AutoTestClass.StateMachine. Plain int constants, since the state is kept in
    /// an int and the values are used as case labels.
    /// </summary>
    public static class ATState
    {
        public const int Cancel = 0;
        public const int ReadyToStart = 1;
        public const int ReadLtestLevel = 2;
        public const int Setattfreq = 3;
        public const int SetRandomTimer = 4;
        public const int TestTone = 5;
        public const int ToneTimer = 6;
        public const int ResponseTimer = 7;
        public const int PreResponseButtonChk = 8;
        public const int RecordResponse = 9;
        public const int RecordNoResponse = 10;
        public const int EndTest = 11;
        public const int EndProper = 12;
    }
}
