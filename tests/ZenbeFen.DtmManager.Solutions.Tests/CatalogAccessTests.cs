/*
 * Checks catalog access through the composed services: the catalog opens writable at version
 * "1.3", queries on options match, a missing database is rebuilt from the template, the licence
 * service is refused without product settings, and a cleared password opens the catalog without a
 * login. Each test uses its own Catalog folder, disposed at the end.
 */
using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Tables = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Opening the catalog, the licence check before the licence services, and clearing the protection password.
    /// </summary>
    public class CatalogAccessTests
    {
        [Fact]
        public void OpensTheCatalogForWriting()
        {
            using (var catalog = new Catalog())
            {
                var dataAccess = catalog.Get<IDataAccessService>();

                Assert.NotNull(dataAccess.DataBaseFacade);
                Assert.False(catalog.Get<IDataModeService>().IsReadOnly);
                // The template's VERSION option must be "1.3", the same value the upgrade start
                // migrates to.
                Assert.Equal("1.3", dataAccess.DataBaseFacade.OptionRepository.Find(o => o.OptionName == "VERSION").Single().OptionValue);
            }
        }

        [Fact]
        public void FindsEachValueOfAPropertyUsedTwice()
        {
            using (var catalog = new Catalog())
            {
                var options = catalog.Get<IDataAccessService>().DataBaseFacade.OptionRepository;
                options.Add(new Tables.Option.Columns { OptionName = "A", OptionValue = "1" });
                options.Add(new Tables.Option.Columns { OptionName = "B", OptionValue = "2" });

                // The predicate tests OptionName twice, and both rows must be found; sorting the
                // values makes the order of results irrelevant.
                Assert.Equal(new[] { "1", "2" }, options.Find(o => o.OptionName == "A" || o.OptionName == "B").Select(o => o.OptionValue).OrderBy(v => v));
            }
        }

        [Fact]
        public void RepairsAMissingCatalogFromTheTemplate()
        {
            // No template copy is placed, so obtaining the data access service has to create the
            // file at DatabasePath.
            using (var catalog = new Catalog(withDatabase: false))
            {
                Assert.NotNull(catalog.Get<IDataAccessService>().DataBaseFacade);
                Assert.True(File.Exists(catalog.DatabasePath));
            }
        }

        [Fact]
        public void TheLicenceCheckStandsBeforeTheLicenceServices()
        {
            // Without ProductSettings registered, the licence service must not be built.
            using (var catalog = new Catalog(behindLicenseCheck: false))
            {
                var refusal = Assert.ThrowsAny<Exception>(() => catalog.Get<ILicenseService>());
                // GetBaseException reaches past any wrapping by the container to the message that
                // names the missing licence key.
                Assert.Contains("license key", refusal.GetBaseException().Message);
            }
        }

        [Fact]
        public void ClearingThePasswordOpensTheCatalogWithoutLogin()
        {
            using (var catalog = new Catalog())
            {
                var authorization = catalog.Get<IAuthorizationService>();
                authorization.SetPassword(Secure.Text("s3cret"));
                authorization.ClearPassword();

                // Restarting shows that clearing the password persists rather than only changing
                // the running service.
                catalog.Restart();
                var login = catalog.Get<IAuthorizationService>();
                Assert.False(login.IsPasswordUsed());
                // With no password in use, authorization holds without a login.
                Assert.True(login.IsAuthorized);
            }
        }
    }
}
