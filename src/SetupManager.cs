/*
 * Keeps identity strings (brand name, version numbers, build number, release date parts, label id
 * and a UDI_DI code) in one shared instance that the rest of the program reads. Every value has a
 * default in its field initializer and a public setter with no checks, so a change made anywhere
 * is seen by every later reader.
 */
namespace VelveNix.BusinessLogic
{
    public class SetupManager
    {
        /// <summary>
        /// Equals -short.MaxValue, one above short.MinValue, so it fits the short type it is
        /// declared with.
        /// </summary>
        public const short NOAH_UNDEF_INT = -32767;


        static readonly SetupManager _instance = new SetupManager();

        /// <summary>
        /// Instance for the SetupManager which is a Singleton
        /// </summary>
        public static SetupManager GetInstance
        {
            get
            {
                return _instance;
            }
        }


        // the brand string is set in one place, and used everywhere else in the program
        // changing this here, change it everywhere else automatically
        private string _brandString = "Quadetor®";
        public string BrandString
        {
            get { return _brandString; }
            set { _brandString = value; }
        }

        /// <summary>
        /// The full version string, the short version and the build number are stored separately.
        /// Setting one leaves the others unchanged, so callers must keep them consistent.
        /// </summary>
        private string _audioconsoleVersionNumber = "4.4.0.603 BETA";
        public string AudioconsoleVersionNumber
        {
            get { return _audioconsoleVersionNumber; }
            set { _audioconsoleVersionNumber = value; }
        }

        private string _audioConsoleVersionNumberNoah = "4.4.0";
        public string AudioConsoleVersionNumberNoah
        {
            get
            {
                return _audioConsoleVersionNumberNoah;
            }
            set
            {
                _audioConsoleVersionNumberNoah = value;
            }
        }

        private string _audioConsoleBuild = "603";
        public string AudioConsoleBuild
        {
            get
            {
                return _audioConsoleBuild;
            }
            set
            {
                _audioConsoleBuild = value;
            }
        }

        /// <summary>
        /// The release date is split into three strings for year, month and day with no parsing or
        /// validation, so any text is accepted.
        /// </summary>
        private string _audioconsoleReleaseYear = "2023";
        public string AudioConsoleReleaseYear
        {
            get { return _audioconsoleReleaseYear; }
            set { _audioconsoleReleaseYear = value; }
        }

        private string _audioconsoleReleaseMonth = "09";
        public string AudioconsoleReleaseMonth
        {
            get { return _audioconsoleReleaseMonth; }
            set { _audioconsoleReleaseMonth = value; }
        }

        private string _audioconsoleReleaseDay = "19";
        public string AudioconsoleReleaseDay
        {
            get { return _audioconsoleReleaseDay; }
            set { _audioconsoleReleaseDay = value; }
        }

        private string _audioconsoleLabelIdVersion = "Id-0591 rev.02";
        public string AudioconsoleLabelIdVersion
        {
            get { return _audioconsoleLabelIdVersion; }
            set { _audioconsoleLabelIdVersion = value; }
        }

        private string _audioconsoleUDI_DI = "05745000311033";
        public string AudioconsoleUDI_DI
        {
            get { return _audioconsoleUDI_DI; }
            set { _audioconsoleUDI_DI = value; }
        }
    }
}
