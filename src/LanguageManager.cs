/*
 * Loads user-interface strings, by numeric id, from XML resources embedded in the assembly into
 * 10000-slot tables, and serves them through one shared instance. The constructor loads English
 * first as the fallback, then the table for the system culture's two-letter code, then a separate
 * id-to-name dictionary. GetItem reads the current table and falls back to English with an "Err:"
 * prefix. SetLanguageFile swaps in a new table, fills its gaps from English with "Err:" markers
 * and saves the result as XML. Load failures are logged to the console and leave empty or partial
 * tables instead of throwing.
 */
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace VelveNix.BusinessLogic
{
    public class LanguageManager
    {
        /// <summary>
        /// Read once per instance from the culture in effect when the instance is built, for
        /// example "da". A later culture change does not reload anything.
        /// </summary>
        private string _systemLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        //Language File and the strings loaded from the file which are valid as current
        private string _languageFile = "";
        /// <summary>
        /// Indexed by string id; a slot with no entry holds null.
        /// </summary>
        private string[] _loadedLanguage;
        //English Language data as backup for untranslated languages
        private string[] _englishLanguage;

        /// <summary>
        /// Holds the last code given to LoadCurrentLanguage or to the setter, even a code with no
        /// file that loaded nothing.
        /// </summary>
        private string _currentLanguage = "";

        /// <summary>
        /// The setter only stores the code and loads no file; call LoadCurrentLanguage to actually
        /// switch the strings.
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            set
            {
                _currentLanguage = value;
            }
        }

        private Dictionary<string, string> _friendlyNames = new Dictionary<string, string>();

        public event Action refreshRequest;

        /// <summary>
        /// Writes the number of refreshRequest handlers and each handler's method name to the
        /// console; with no subscribers it prints 0.
        /// </summary>
        public void GetSubs()
        {
            Delegate[] dels = refreshRequest?.GetInvocationList() ?? new Delegate[0];
            Console.WriteLine("Language refresh lengh: " + dels.Length);
            foreach (Delegate del in dels)
            {
                Console.WriteLine(del.Method.Name);
            }
        }

        /// <summary>
        /// Invokes the refreshRequest handlers and does nothing when there are none. Loading a
        /// language does not call it, so the caller must.
        /// </summary>
        public void CallRefresh()
        {
            refreshRequest?.Invoke();
        }

        public LanguageManager()
        {
            _loadedLanguage = new string[10000];
            _englishLanguage = new string[10000];

            string languageFile = "";

            languageFile = "English.xml";

            // English must load before the current language because GetItem and
            // CheckLoadedLanguage use it as the fallback.
            _englishLanguage = LoadLanguage(languageFile);

            // A code with no case, such as "ja", leaves _loadedLanguage as the empty array created
            // above, so every GetItem call falls back to English with an "Err:" prefix.
            LoadCurrentLanguage(_systemLanguage);

            LoadFriendlyNames();
        }

        /// <summary>
        /// Walks the slots; where English has non-empty text and the current slot is null or empty,
        /// writes "Err:", the id, a colon and the English text, e.g. "Err:12:Save" for id 12. Slots
        /// empty in English are left alone.
        /// </summary>
        public void CheckLoadedLanguage()
        {
            bool somethingMissing = false;

            for (int i = 0; i < _englishLanguage.Length; i++)
            {
                if (_englishLanguage[i] != null)
                {
                    if (!_englishLanguage[i].ToString().Equals(""))
                    {
                        if (_loadedLanguage[i] == null || _loadedLanguage[i].ToString().Equals(""))
                        {
                            _loadedLanguage[i] = "Err:" + i.ToString() + ":" + _englishLanguage[i];
                            somethingMissing = true;
                        }
                    }
                }
            }

            // The file is rewritten only if at least one slot was filled. It goes to
            // _languageFile, which SetLanguageFile assigns before calling this method.
            if (somethingMissing)
                WriteUpdatedLanguageFile();
        }

        /// <summary>
        /// Stores the code first, then picks the embedded file. An unknown code keeps the previous
        /// table. LoadLanguage never returns null, so a missing or broken resource replaces the
        /// table with an empty one.
        /// </summary>
        public void LoadCurrentLanguage(string input)
        {
            _currentLanguage = input;
            switch (input)
            {
                case "da":
                    _loadedLanguage = LoadLanguage("Danish.xml");
                    break;
                case "en":
                    _loadedLanguage = LoadLanguage("English.xml");
                    break;
                case "zh":
                    _loadedLanguage = LoadLanguage("Chinese.xml");
                    break;
                case "cs":
                    _loadedLanguage = LoadLanguage("Czech.xml");
                    break;
                case "nl":
                    _loadedLanguage = LoadLanguage("Dutch.xml");
                    break;
                case "fi":
                    _loadedLanguage = LoadLanguage("Finnish.xml");
                    break;
                case "fr":
                    _loadedLanguage = LoadLanguage("French.xml");
                    break;
                case "de":
                    _loadedLanguage = LoadLanguage("German.xml");
                    break;
                case "it":
                    _loadedLanguage = LoadLanguage("Italian.xml");
                    break;
                case "no":
                    _loadedLanguage = LoadLanguage("Norwegian.xml");
                    break;
                case "pl":
                    _loadedLanguage = LoadLanguage("Polish.xml");
                    break;
                case "pt":
                    _loadedLanguage = LoadLanguage("Portuguese.xml");
                    break;
                case "ru":
                    _loadedLanguage = LoadLanguage("Russian.xml");
                    break;
                case "es":
                    _loadedLanguage = LoadLanguage("Spanish.xml");
                    break;
                case "sv":
                    _loadedLanguage = LoadLanguage("Swedish.xml");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the loaded language, "Err:" markers included, to the file GetLanguageFile names in
        /// the working directory, in the layout LoadLanguage reads, so the gaps can be translated.
        /// </summary>
        public bool WriteUpdatedLanguageFile()
        {
            try
            {
                XElement root = new XElement("Language");
                // Null slots are skipped, but empty strings become empty li elements. Ids keep
                // their slot numbers, so the file loads back into the same slots.
                for (int i = 0; i < _loadedLanguage.Length; i++)
                {
                    if (_loadedLanguage[i] != null)
                        root.Add(new XElement("li", new XAttribute("id", i), _loadedLanguage[i]));
                }
                new XDocument(root).Save(_languageFile);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Fejl: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Example: GetItem(7) returns slot 7 if it is not null, even when it is an empty string.
        /// Otherwise it returns "Err:7 " plus English slot 7. If that English slot is null, or the
        /// index is negative or 10000 or more, the fallback line throws and the catch returns just
        /// "Err:7".
        /// </summary>
        public string GetItem(int index)
        {
            try
            {
                if (index < _loadedLanguage.Length && index >= 0 && _loadedLanguage[index] != null)
                    return _loadedLanguage[index].ToString();
                else
                    return "Err:" + index.ToString() + " " + _englishLanguage[index].ToString();
            }
            catch (Exception)
            {
                return "Err:" + index.ToString();
            }
        }

        /// <summary>
        /// Returns the name last given to SetLanguageFile, or "" before that.
        /// </summary>
        public override string ToString()
        {
            return _languageFile;
        }

        /// <summary>
        /// Built during static initialization, so the constructor's resource loading runs when the
        /// class is first used.
        /// </summary>
        static LanguageManager _instance = new LanguageManager();

        /// <summary>
        /// Instance for LanguageManager which is a Singleton
        /// </summary>
        public static LanguageManager GetInstance
        {
            get
            {
                return _instance;
            }
        }

        public string SetLanguageFile
        {
            // The name is stored before loading so that CheckLoadedLanguage saves under the same
            // name it was loaded from.
            set
            {
                _languageFile = value;
                _loadedLanguage = LoadLanguage(_languageFile);
                CheckLoadedLanguage();
            }
        }

        //loaded files
        public string[] LoadedLanguage
        {
            // Returns the live array, so writes by a caller change what GetItem returns. A shorter
            // array set here makes higher ids fall back to English.
            get { return _loadedLanguage; }
            set { _loadedLanguage = value; }
        }

        public string GetLanguageFile
        {
            get { return _languageFile; }
        }

        public string[] LoadLanguage(string languageFile)
        {
            // Ids must lie in the range 0 to 9999. A larger id throws, and the method then returns
            // the table empty for the whole file, so GetItem falls back to English.
            string[] returnList = new string[10000];
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource name is this fixed prefix plus the file name, so each language file
                // must be embedded under exactly that name.
                string embeddedResourcePath = @"VelveNix.Ressources.Languages." + languageFile;

                using (Stream stream = assembly.GetManifestResourceStream(embeddedResourcePath))
                {
                    // A missing resource becomes an exception so it takes the same
                    // log-and-empty-table path as a parse error.
                    if (stream == null)
                    {
                        throw new InvalidOperationException("Kunne ikke finde den indlejrede ressource.");
                    }

                    XDocument xmlDoc = XDocument.Load(stream);

                    XElement root = xmlDoc.Root;

                    // ToDictionary throws on a duplicate id or an id attribute that is missing,
                    // and the whole load then returns the empty table.
                    var keyValuePairs = root.Elements("li")
                                            .ToDictionary(x => (int)x.Attribute("id"), x => x.Value);


                    // A negative id fails here, and id text that is not a whole number fails the
                    // int cast above; both return the empty table.
                    foreach (var kv in keyValuePairs)
                    {
                        returnList[kv.Key] = kv.Value;
                    }

                    return returnList;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Fejl: " + e.Message);
                Console.WriteLine("Stak spor: " + e.StackTrace);
                // A fresh empty array, not null, so callers can index it without a null check.
                return new string[10000];
            }
        }
        public Dictionary<string, string> FriendlyNames
        {
            get { return _friendlyNames; }
            set { _friendlyNames = value; }
        }

        public void LoadFriendlyNames()
        {
            // Cleared first, so a failed load leaves the dictionary empty or holding only the
            // entries read before the failure. A duplicate id makes Add throw and loses every
            // later entry.
            _friendlyNames.Clear();

            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string embeddedResourcePath = @"VelveNix.Ressources.Languages.FriendlyNames.xml";

                using (Stream stream = assembly.GetManifestResourceStream(embeddedResourcePath))
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException("Kunne ikke finde den indlejrede ressource.");
                    }

                    XDocument xmlDoc = XDocument.Load(stream);

                    XElement root = xmlDoc.Root;

                    foreach (XElement item in root.Elements("li"))
                    {
                        string id = item.Attribute("id")?.Value;
                        string value = item.Value;

                        // Entries with a missing or empty id, or with empty text, are skipped
                        // silently.
                        if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(value))
                        {
                            _friendlyNames.Add(id, value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
