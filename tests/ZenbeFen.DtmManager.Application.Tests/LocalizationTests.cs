/*
 * Checks the start that imports a translation file: the bootstrapper's ImportLocalization handler
 * reads a CSV file into the catalog and records an exit code instead of ending the process.
 * WithKeys first puts the needed translation keys into a fresh catalog, because the import refuses
 * keys the catalog lacks.
 */
using System.IO;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Tests;
using Xunit;
using TranslationKey = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.TranslationKey;

namespace ZenbeFen.DtmManager.Application.Tests
{
    /// <summary>
    /// The -l start: the program reads a CSV file (first row the culture, then key,text rows) into the catalog's
    /// translations and ends with 0, or with 1 when the file is missing or names a key the catalog lacks.
    /// </summary>
    public class LocalizationTests
    {
        /// <summary>
        /// Adds each key to the translation key table of a new catalog that has the template
        /// database.
        /// </summary>
        private static Catalog WithKeys(params string[] keys)
        {
            var catalog = new Catalog();
            foreach (var key in keys)
                catalog.Get<IDataAccessService>().DataBaseFacade.TranslationKeyRepository.Add(new TranslationKey.Columns { Key = key });
            return catalog;
        }

        [Fact]
        public void ImportsATranslation()
        {
            using (var catalog = WithKeys("Wrong password", "License file is broken."))
            {
                var csv = Path.Combine(catalog.DataPath, "de.csv");
                // The file has the culture row, a line starting with # that the import must skip,
                // and a quoted text whose backslash-n escape the import expands.
                File.WriteAllText(csv, "de-DE\n\"Wrong password\",\"Falsches Passwort\"\n# comment\n\"License file is broken.\",\"Lizenzdatei\\nbeschädigt\"\n");

                var exitCode = new ExitRecordingBootstrapper(catalog.Container).Start("ImportLocalization", csv);

                Assert.Equal(0, exitCode);
                // Restart composes new services over the same folder, so the lookup below reads
                // what the import stored rather than anything held by the old services.
                catalog.Restart();
                var service = catalog.Get<ILocalizationService>();
                Assert.Equal("Falsches Passwort", service.Localize("Wrong password", "de-DE"));
                // The escaped \n comes back as a CR LF pair.
                Assert.Equal("Lizenzdatei\r\nbeschädigt", service.Localize("License file is broken.", "de-DE"));
            }
        }

        [Fact]
        public void AnUnknownKeyOrAMissingFileEndsWithOne()
        {
            using (var catalog = WithKeys("Wrong password"))
            {
                var csv = Path.Combine(catalog.DataPath, "de.csv");
                // The first row's key exists and the second's does not, so a single unknown key is
                // enough to end with 1.
                File.WriteAllText(csv, "de-DE\n\"Wrong password\",\"Falsches Passwort\"\n\"No such key\",\"Kein Schlüssel\"\n");

                Assert.Equal(1, new ExitRecordingBootstrapper(catalog.Container).Start("ImportLocalization", csv));
                // A path that does not exist also ends with 1.
                Assert.Equal(1, new ExitRecordingBootstrapper(catalog.Container).Start("ImportLocalization", csv + ".missing"));
            }
        }
    }
}
