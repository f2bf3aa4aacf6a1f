namespace VelveNix.BusinessLogic
{
    /// <summary>
    /// Status of one point of AutoTestClass.AutTestTable. The ear index (0 or 1) is added to
    /// FreqInvalid for a "no response" on that ear, so FreqInvalid + 1 must stay free.
    /// </summary>
    public static class TestPointStatus
    {
        public const int Empty = 0;
        public const int TestingStart = 1;
        public const int Tone = 2;
        public const int Testing1 = 3;
        public const int FreqInvalid = 4;
    }
}
