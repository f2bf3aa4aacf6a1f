namespace VelveNix.BusinessLogic
{
    /// <summary>
    /// Fixed values of the automatic test.
    /// </summary>
    public static class TestConstants
    {
        /// <summary>
        /// 1000 Hz among the eleven AirFrequencyEnabled slots; each ear's sweep starts there.
        /// </summary>
        public const int FreqIndex1000Hz = 4;

        /// <summary>
        /// Level steps in dB: up 5 after no response, down 10 after a response (Hughson-Westlake).
        /// </summary>
        public const int StepUp = 5;
        public const int StepDown = 10;

        /// <summary>
        /// Step in ms between the possible random delays before a tone.
        /// </summary>
        public const int RandomDeltaTime = 250;

        /// <summary>
        /// Number of random pair swaps made when MixUpFrequencies is set.
        /// </summary>
        public const int NumberOfMixUpTrialsMov = 20;
    }
}
