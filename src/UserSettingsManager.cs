/*
 * Holds three adjustable upper limits, one for masking and one each for speech over air and free
 * field, in one shared instance that the program reads and writes. Each starts at 80 and is stored
 * as given, with no range check.
 */
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.BusinessLogic
{
    public class UserSettingsManager
    {

        static readonly UserSettingsManager _instance = new UserSettingsManager();

        /// <summary>
        /// Instance for UserSettingsManager which is a Singleton
        /// </summary>
        public static UserSettingsManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        private int _maxMaskingLevel = 80;
        public int MaxMaskingLevel
        {
            get { return _maxMaskingLevel; }
            set { _maxMaskingLevel = value; }
        }

        private int _maxdBLevelSpeechAir = 80;
        public int MaxdBLevelSpeechAir
        {
            get { return _maxdBLevelSpeechAir; }
            set { _maxdBLevelSpeechAir = value; }
        }

        private int _maxdBLevelSpeechFF = 80;
        public int MaxdBLevelSpeechFF
        {
            get { return _maxdBLevelSpeechFF; }
            set { _maxdBLevelSpeechFF = value; }
        }
    }
}
