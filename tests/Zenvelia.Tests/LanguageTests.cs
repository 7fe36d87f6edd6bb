/*
 * Language.Init picks a translation file from a culture code and fills Language.Translations and
 * Language.AvailableLanguages.
 */
using Xunit;
using Zenvelia.Data;

namespace Zenvelia.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void InitLoadsTheFileForACodeWithARegion()
        {
            // A code with a region still loads the German table by its language part.
            Language.Init("de-AT");

            Assert.Equal("Einstellungen", Language.Translations.btSettings);
        }

        [Fact]
        public void UnknownCodeFallsBackToEnglish()
        {
            Language.Init("fr-FR");

            Assert.Equal("Settings", Language.Translations.btSettings);
        }

        [Fact]
        public void AvailableLanguagesListsBothFiles()
        {
            Language.Init("en-GB");

            Assert.Contains(Language.AvailableLanguages, x => x[0] == "en" && x[1] == "English");
            Assert.Contains(Language.AvailableLanguages, x => x[0] == "de" && x[1] == "Deutsch");
            // Each entry is a code and display-name pair, and the count pins the list to exactly
            // these two files.
            Assert.Equal(2, Language.AvailableLanguages.Count);
        }
    }
}
