/*
 * Checks LanguageManager: switching languages, the Err texts it returns for missing ids, filling
 * gaps with English and writing the result to a file, and Patient's title strings in the loaded
 * language. The manager is a singleton, so the tests load English again when they are done.
 */
using System.Xml.Linq;
using VelveNix.BusinessLogic;
using VelveNix.BusinessLogic.Concepts;

namespace VelveNix.Tests;

[Collection("Singletons")]
public class LanguageTests
{
    private readonly LanguageManager _languages = LanguageManager.GetInstance;

    [Fact]
    public void LoadCurrentLanguageServesTheChosenLanguageAndKeepsItForAnUnlistedCode()
    {
        _languages.LoadCurrentLanguage("da");
        Assert.Equal("Navn", _languages.GetItem(42));

        // An unlisted code is stored as CurrentLanguage while the Danish texts stay loaded.
        _languages.LoadCurrentLanguage("xx");
        Assert.Equal("xx", _languages.CurrentLanguage);
        Assert.Equal("Navn", _languages.GetItem(42));

        _languages.LoadCurrentLanguage("en");
        Assert.Equal("Name", _languages.GetItem(42));
        // An unknown id gives Err: followed by the id.
        Assert.Equal("Err:4242", _languages.GetItem(4242));
    }

    [Fact]
    public void EveryListedLanguageIsEmbeddedWithTheTextsTheLibraryAsksFor()
    {
        string[] codes = { "da", "en", "zh", "cs", "nl", "fi", "fr", "de", "it", "no", "pl", "pt", "ru", "es", "sv" };
        try
        {
            foreach (string code in codes)
            {
                Assert.True(_languages.FriendlyNames.ContainsKey(code), code);
                _languages.LoadCurrentLanguage(code);
                // The three ids read by the library must resolve in every listed language, and a
                // missing one would contain Err.
                foreach (int id in new[] { 38, 42, 1661 })
                    Assert.DoesNotContain("Err", _languages.GetItem(id));
            }
        }
        finally
        {
            _languages.LoadCurrentLanguage("en");
        }
    }

    [Fact]
    public void CheckLoadedLanguageMarksTheGapsWithEnglishAndWritesTheFileOnlyWhenSomethingIsMissing()
    {
        string workingDirectory = Directory.GetCurrentDirectory();
        string dir = Directory.CreateTempSubdirectory().FullName;
        // The file is written to the current directory, so a temporary one keeps it out of the
        // test output and lets finally delete it. The process-wide directory is restored before
        // the delete.
        Directory.SetCurrentDirectory(dir);
        try
        {
            _languages.SetLanguageFile = "Danish.xml";
            Assert.False(File.Exists("Danish.xml"));

            // Blanking id 42 makes GetItem return Err, the id and the English text.
            _languages.LoadedLanguage[42] = null;
            Assert.Equal("Err:42 Name", _languages.GetItem(42));

            _languages.CheckLoadedLanguage();

            // After the check the gap is stored as Err:42: plus the English text, and the file
            // holds that entry together with the untouched ones.
            Assert.Equal("Err:42:Name", _languages.GetItem(42));
            Dictionary<int, string> written = XDocument.Load("Danish.xml").Root.Elements("li")
                .ToDictionary(li => (int)li.Attribute("id"), li => li.Value);
            Assert.Equal("Err:42:Name", written[42]);
            Assert.Equal("Alder", written[38]);
            Assert.Equal(3, written.Count);

            // A name with no embedded file leaves the loaded texts unchanged.
            _languages.SetLanguageFile = "Missing.xml";   // no such embedded file
            Assert.Equal("Err:42:Name", _languages.GetItem(42));
        }
        finally
        {
            Directory.SetCurrentDirectory(workingDirectory);
            Directory.Delete(dir, true);
            _languages.LoadCurrentLanguage("en");
        }
    }

    [Fact]
    public void PatientTitleStringsUseTheLoadedLanguage()
    {
        // A birth date exactly 30 years before today gives age 30 on any day.
        Patient patient = new Patient(1, "P-7", "F", DateTime.Today.AddYears(-30), new Name("Dr", "Karen", " ", "Blixen"),
            new Address(), "", "", "", "", "", "");
        try
        {
            _languages.LoadCurrentLanguage("da");
            Assert.Equal("ID: P-7  -  Navn: Karen Blixen - Alder: 30", Patient.GetFormattedPatientNameStringForFormTitle(patient));
            Assert.Equal("Navn: Karen Blixen - Alder: 30", Patient.GetFormatted_SAFE_PatientNameStringForFormTitle(patient));
            Assert.Equal("", Patient.GetFormattedPatientNameStringForFormTitle(null));
            // A null middle name is left out as the whitespace one is, and the title is not part
            // of the name.
            Assert.Equal("Karen Blixen", new Name("Dr", "Karen", null, "Blixen").ToString());
        }
        finally
        {
            _languages.LoadCurrentLanguage("en");
        }
    }
}
