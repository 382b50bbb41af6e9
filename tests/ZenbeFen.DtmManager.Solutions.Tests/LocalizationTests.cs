using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;
using TranslationKey = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.TranslationKey;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// The -l start: a CSV file (first row the culture, then key,text rows) goes into the catalog's translations.
    /// </summary>
    public class LocalizationTests
    {
        /// <summary>
        /// Reads the CSV the way the program's -l start does.
        /// </summary>
        private static Dictionary<string, string> ReadCsv(string path, out string language)
        {
            var localization = new Dictionary<string, string>();
            using (var parser = new TextFieldParser(path) { TextFieldType = FieldType.Delimited, HasFieldsEnclosedInQuotes = true, CommentTokens = new[] { "#" } })
            {
                parser.SetDelimiters(",");
                language = parser.ReadFields()[0];
                while (!parser.EndOfData)
                {
                    var row = parser.ReadFields();
                    if (row.Length >= 2)
                        localization[row[0].Replace("\\n", "\r\n")] = row[1].Replace("\\n", "\r\n");
                }
            }
            return localization;
        }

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
                File.WriteAllText(csv, "de-DE\n\"Wrong password\",\"Falsches Passwort\"\n# comment\n\"License file is broken.\",\"Lizenzdatei\\nbeschädigt\"\n");
                var translations = ReadCsv(csv, out var language);

                catalog.Get<ILocalizationService>().AddLocalization(language, translations);

                catalog.Restart();
                var service = catalog.Get<ILocalizationService>();
                Assert.Equal("Falsches Passwort", service.Localize("Wrong password", "de-DE"));
                Assert.Equal("Lizenzdatei\r\nbeschädigt", service.Localize("License file is broken.", "de-DE"));
            }
        }

        [Fact]
        public void AnUnknownKeyIsRefused()
        {
            using (var catalog = WithKeys("Wrong password"))
            {
                var translations = new Dictionary<string, string> { ["Wrong password"] = "Falsches Passwort", ["No such key"] = "Kein Schlüssel" };

                var refusal = Assert.ThrowsAny<Exception>(() => catalog.Get<ILocalizationService>().AddLocalization("de-DE", translations));

                Assert.Contains("[No such key]", refusal.Message);
            }
        }
    }
}
