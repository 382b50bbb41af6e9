/*
 * Starts the DTM adapter the way a frame would and checks two paths: a start that is refused
 * without the licence key, and a release of a DTM that never started. The tests share the static
 * hooks of DtmAdapterTestEnvironment, so they belong to one collection and xUnit does not run them
 * in parallel. Dispose clears the hooks after every test. Frame records the release notification
 * so the test can wait for it across threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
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
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so hooks set by one
    /// test never reach the next.
    /// </summary>
    public void Dispose()
    {
        DtmAdapterTestEnvironment.Cleanup();
    }

    [Fact]
    public void StartIsRefusedWithoutTheProductsLicenceKey()
    {
        using (var folder = new CatalogFolder())
        {
            // Both paths point at a temporary folder that is removed when the using block ends.
            DtmAdapterTestEnvironment.GetDtmRootPath = id => folder.Path;
            DtmAdapterTestEnvironment.GetDtmDataPath = id => folder.Path;
            var adapter = new DtmMainAdapter();

            // ThrowsAny also accepts derived types. The message is looked for on the inner
            // exception when the refusal arrives wrapped.
            var refusal = Assert.ThrowsAny<Exception>(() => adapter.Environment("DTM", null));

            Assert.Contains("license key", (refusal.InnerException ?? refusal).Message);
        }
    }

    [Fact]
    public void ReleaseOfANeverStartedDtmTellsTheFrameItIsPrepared()
    {
        using (var folder = new CatalogFolder())
        {
            var container = DtmAdapterServiceContainer.CreateNew();
            // The hook hands the adapter this container, so the environment resolved below is the
            // same instance the adapter uses, and the paths set on it afterwards take effect.
            DtmAdapterTestEnvironment.GetIoC = id => container;
            var adapter = new DtmMainAdapter();
            var env = container.GetInstance<IDtmAdapterEnvironment>();
            env.DtmRootPath = folder.Path;
            env.DtmDataPath = folder.Path;
            var frame = new Frame();

            // The step behind the first Environment call (which reads the product settings): the frame's system tag
            // and container.
            Assert.True(adapter.EnvironmentFdtFrame("TT101", frame));
            Assert.True(((IDtm)adapter).PrepareToRelease());

            // The notification may arrive on another thread, so the test waits up to 20 seconds on
            // the event instead of checking right away.
            Assert.True(frame.Prepared.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal("TT101", frame.PreparedTag);
        }
    }

    /// <summary>The frame's container as an FDT 1.2 frame hands it in.</summary>
    private sealed class Frame : IFdtContainer, IDtmEvents
    {
        public readonly ManualResetEventSlim Prepared = new ManualResetEventSlim();
        /// <summary>
        /// Written before Prepared is set, so it is visible once the wait returns.
        /// </summary>
        public string PreparedTag;

        /// <summary>
        /// Agrees to every save, lock and unlock request.
        /// </summary>
        public bool SaveRequest(string systemTag) => true;
        public bool LockDataSet(string systemTag) => true;
        public bool UnlockDataSet(string systemTag) => true;
        /// <summary>
        /// Points the adapter's schema lookups at the test output directory.
        /// </summary>
        public string GetXmlSchemaPath() => AppDomain.CurrentDomain.BaseDirectory;

        public void OnPreparedToRelease(string systemTag)
        {
            PreparedTag = systemTag;
            Prepared.Set();
        }

        public void OnParameterChanged(string systemTag, string parameter) { }
        public void OnErrorMessage(string systemTag, string errorMessage) { }
        public void OnProgress(string systemTag, string title, short percent, bool show) { }
        public void OnUploadFinished(string invokeId, bool success) { }
        public void OnDownloadFinished(string invokeId, bool success) { }
        public void OnApplicationClosed(string invokeId) { }
        public void OnFunctionChanged(string systemTag) { }
        public void OnChannelFunctionChanged(string systemTag, string channelPath) { }
        public void OnPrint(string systemTag, string functionCall) { }
        public void OnNavigation(string systemTag) { }
        public void OnOnlineStateChanged(string systemTag, bool onlineState) { }
        public void OnPreparedToReleaseCommunication(string systemTag) { }
        public void OnInvokedFunctionFinished(string invokeId, bool success) { }
        public void OnScanResponse(string invokeId, string response) { }
    }
}
