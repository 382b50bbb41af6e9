using System;
using System.IO;
using System.Linq;
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using Xunit;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Opening the catalog, the login with the protection password, and the reset of a forgotten password.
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
                Assert.Equal("1.3", dataAccess.DataBaseFacade.OptionRepository.Find(o => o.OptionName == "VERSION").Single().OptionValue);
            }
        }

        [Fact]
        public void RepairsAMissingCatalogFromTheTemplate()
        {
            using (var catalog = new Catalog(withDatabase: false))
            {
                Assert.NotNull(catalog.Get<IDataAccessService>().DataBaseFacade);
                Assert.True(File.Exists(catalog.DatabasePath));
            }
        }

        [Fact]
        public void TheLicenceCheckStandsBeforeTheLicenceServices()
        {
            using (var catalog = new Catalog(behindLicenseCheck: false))
            {
                var refusal = Assert.ThrowsAny<Exception>(() => catalog.Get<ILicenseService>());
                Assert.Contains("license key", refusal.GetBaseException().Message);
            }
        }

        [Fact]
        public void LoginWithTheProtectionPassword()
        {
            using (var catalog = new Catalog())
            {
                var authorization = catalog.Get<IAuthorizationService>();
                Assert.False(authorization.IsPasswordUsed());

                authorization.SetPassword(Secure.Text("s3cret"));

                catalog.Restart();
                var login = catalog.Get<IAuthorizationService>();
                Assert.True(login.IsPasswordUsed());
                login.AuthorizeAsync(Secure.Text("s3cret")).Wait();
                Assert.True(login.IsAuthorized);
            }
        }

        [Fact]
        public void ThreeWrongPasswordsDenyTheLogin()
        {
            using (var catalog = new Catalog())
            {
                catalog.Get<IAuthorizationService>().SetPassword(Secure.Text("s3cret"));
                catalog.Restart();
                var login = catalog.Get<IAuthorizationService>();

                var first = Assert.Throws<AggregateException>(() => login.AuthorizeAsync(Secure.Text("wrong")).Wait());
                Assert.IsType<DtmSecurityException>(first.InnerException);
                Assert.IsType<DtmSecurityException>(Assert.Throws<AggregateException>(() => login.AuthorizeAsync(Secure.Text("wrong")).Wait()).InnerException);
                Assert.IsType<DtmAuthorizeDenyException>(Assert.Throws<AggregateException>(() => login.AuthorizeAsync(Secure.Text("wrong")).Wait()).InnerException);
                Assert.IsType<DtmAuthorizeDenyException>(Assert.Throws<AggregateException>(() => login.AuthorizeAsync(Secure.Text("s3cret")).Wait()).InnerException);
                Assert.False(login.IsAuthorized);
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

                catalog.Restart();
                var login = catalog.Get<IAuthorizationService>();
                Assert.False(login.IsPasswordUsed());
                Assert.True(login.IsAuthorized);
            }
        }

        [Fact]
        public void ResetRemovesTheProtectedCatalog()
        {
            using (var catalog = new Catalog())
            {
                catalog.Get<IAuthorizationService>().SetPassword(Secure.Text("forgotten"));
                Directory.CreateDirectory(Path.Combine(catalog.DataPath, "Catalog", "ABC"));

                catalog.Restart();
                catalog.Get<IResetService>().ResetAsync().Wait();

                Assert.False(Directory.Exists(Path.Combine(catalog.DataPath, "Catalog", "ABC")));
                catalog.Restart();
                var login = catalog.Get<IAuthorizationService>();
                Assert.False(login.IsPasswordUsed());
            }
        }
    }
}
