/*
 * Starts the application in one of three ways, chosen by the command-line arguments: a normal
 * start with the main window, a windowless database upgrade, or a localization import. Run parses
 * the arguments into _AppArguments and registers them before base.Run. CreateShell and
 * ConfigureAggregateCatalog read that field, so Run must set it first. Upgrade and import each end
 * the process with exit code 0 on success and 1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZenbeFen.DtmManager.Application.Infrastructure;
using ZenbeFen.DtmManager.Application.Views;
using ZenbeFen.DtmManager.Environment.ArgumentsParser;
using ZenbeFen.DtmManager.Environment.Modularity;
using ZenbeFen.DtmManager.Interfaces.Services;
using Microsoft.VisualBasic.FileIO;
using ApplicationContext = ZenbeFen.DtmManager.Environment.Modularity.ApplicationContext;

namespace ZenbeFen.DtmManager.Application
{
    internal class Bootstrapper : BaseBootstrapper
    {
        AppArguments _AppArguments;
        /// <summary>
        /// In upgrade mode there is no shell, so ShowDiagnostic has no ShellView to report to.
        /// </summary>
        protected override object CreateShell()
        {
            if (_AppArguments.Upgrade)
            {
                return null;
            }
            else
            {
                return new ShellView();
            }
        }
        public override void Run()
        {
            // Skip(1) drops the executable path, which GetCommandLineArgs puts first.
            string[] args = System.Environment.GetCommandLineArgs().Skip(1).ToArray();
            _AppArguments = new AppArguments();
            ArgumentsParser.Parse(args, ref _AppArguments);
            // CompositionRoot.Compose looks the arguments up among the registered services and
            // throws if they are absent.
            Container.RegisterInstance(_AppArguments);
            base.Run();
            ApplicationContext.Instance.LoggerFacade = LoggerFacade;
            if (_AppArguments.Upgrade)
            {
                Upgrade();
            }
            if (!string.IsNullOrEmpty(_AppArguments.LocalizationFile))
            {
                ImportLocalization(_AppArguments.LocalizationFile);
            }
        }

        /// <summary>
        /// Reads a comma-separated file whose first row gives the language and whose further rows
        /// are key,value pairs, then passes them to ILocalizationService. It shuts down with 0, or
        /// with 1 if the file is missing or anything throws.
        /// </summary>
        private void ImportLocalization(string localizationFile)
        {
            var result = false;
            try
            {
                if (System.IO.File.Exists(localizationFile))
                {
                    string language;
                    var localization = new Dictionary<string, string>();
                    using (var parser = new TextFieldParser(localizationFile))
                    {
                        // Configure the parser.
                        parser.TextFieldType = FieldType.Delimited;
                        parser.SetDelimiters(",");
                        parser.HasFieldsEnclosedInQuotes = true;
                        parser.CommentTokens = new[] {"#"};
                        parser.TrimWhiteSpace = false;

                        // Configure parser to read delimited values from the
                        // file.
                        parser.TextFieldType = FieldType.Delimited;
                        // Only the first field of the first row is used. In an empty file
                        // ReadFields returns null, so this index throws and the catch exits with
                        // 1.
                        var currentRow = parser.ReadFields();
                        language = currentRow[0];
                        // While not at the end of the file
                        while (!parser.EndOfData)
                        {
                            var newLine = parser.ReadFields();
                            // Rows with fewer than two fields are skipped, and fields after the
                            // second are ignored.
                            if (newLine.Length >= 2)
                            {
                                // A literal \n in the key or value becomes a CRLF line break, and
                                // a repeated key keeps the last row's value.
                                localization[newLine[0].Replace("\\n", "\r\n")] =
                                    newLine[1].Replace("\\n", "\r\n");
                            }
                        }
                    }

                    var localizationService = Container.GetInstance<ILocalizationService>();
                    localizationService.AddLocalization(language, localization);
                    result = true;
                }
                else
                {
                    LoggerFacade.Error("File or folder was not found: " + localizationFile);
                }
            }
            catch (Exception ex)
            {
                LoggerFacade.Error("Exception during import of localization", ex);
                result = false;
            }

            Shutdown(result ? 0 : 1);
        }

        protected override void ConfigureAggregateCatalog()
        {
            AddCatalog(new AssemblyCatalog("ZenbeFen.DtmManager.Solutions.dll"));
            AddCatalog(new AssemblyCatalog("ZenbeFen.DtmManager.DataAccess.dll"));
            if (_AppArguments.Upgrade)
            {
                var fileName = System.IO.Path.GetFileName(GetType().Assembly.GetName().CodeBase);
                AddCatalog(new AssemblyCatalog(fileName));
            }
            else
            {
                AddCatalog(new AssemblyCatalog("ZenbeFen.DtmManager.View.dll"));
            }
        }
        public override void ShowDiagnostic(Exception exception)
        {
            base.ShowDiagnostic(exception);
            (Shell as ShellView)?.ShowBulletHole(exception);
        }

        /// <summary>
        /// Runs the migration synchronously. A fault makes Wait throw, and the catch logs it and
        /// exits with 1.
        /// </summary>
        private void Upgrade()
        {
            var service = Container.GetInstance<IMigrationService>();
            bool result;
            try
            {
                var task = service.MigrateAsync(MigrationActions.Migrate);
                task.Wait();
                result = !task.IsFaulted;
            }
            catch (Exception ex)
            {
                LoggerFacade.Error("Error migration", ex);
                result = false;
            }
            Shutdown(result ? 0 : 1);
        }
    }
}
