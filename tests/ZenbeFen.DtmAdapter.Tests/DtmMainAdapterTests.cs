using System;
using System.Xml;
using Jigfdt.Fdt100;
using LightInject;
using Xunit;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The FDT 1.2 DTM (iDTM.FDICORE) as a frame starts it: the first Environment call reads the product settings, which
/// needs the product's licence key; behind that check the tests give the adapter its paths through its test hooks.
/// </summary>
[Collection("DtmAdapterTestEnvironment")]
public sealed class DtmMainAdapterTests : IDisposable
{
    public void Dispose()
    {
        DtmAdapterTestEnvironment.Cleanup();
    }

    [Fact]
    public void StartIsRefusedWithoutTheProductsLicenceKey()
    {
        using (var folder = new CatalogFolder())
        {
            DtmAdapterTestEnvironment.GetDtmRootPath = id => folder.Path;
            DtmAdapterTestEnvironment.GetDtmDataPath = id => folder.Path;
            var adapter = new DtmMainAdapter();

            var refusal = Assert.ThrowsAny<Exception>(() => adapter.Environment("DTM", null));

            Assert.Contains("license key", (refusal.InnerException ?? refusal).Message);
        }
    }
}
