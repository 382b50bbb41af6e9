// The part of an FDT 1.2 frame application (a stand-in, not a frame): it creates the FDT 1.2 DTM iDTM.FDICORE
// (DtmMainAdapter, part 001) directly - COM activation by ProgId does not exist under Mono - and starts it the way an
// FDT 1.2 frame does: Environment with the DTM's root path, then Environment with the instance's system tag and the
// frame's container, then GetInformation. The first Environment reads the DTM's product settings, which stops at the
// licence check when the product's licence key is missing; the program shows that refusal.
using System;
using Jigfdt.Fdt100;
using ZenbeFen.DtmAdapter;

namespace FrameHost
{
    internal static class Fdt12Frame
    {
        /// <summary>Starts the FDT 1.2 DTM; 0 when it started and answered GetInformation, 2 when it refused.</summary>
        public static int Run(string dtmRootPath)
        {
            Console.WriteLine("FDT 1.2 DTM: iDTM.FDICORE (DtmMainAdapter)");
            var container = new Container();
            var dtm = new DtmMainAdapter();
            try
            {
                dtm.Environment(dtmRootPath, container);
                dtm.Environment("TT101", container);
                Console.WriteLine("  started");
                Console.WriteLine("  information: " + ((IDtmInformation)dtm).GetInformation());
                return 0;
            }
            catch (Exception exception)
            {
                Console.WriteLine("  refused: " + (exception.InnerException ?? exception).Message);
                return 2;
            }
        }

        /// <summary>The frame's side of the DTM: the container and the events it receives (printed).</summary>
        private sealed class Container : IFdtContainer, IDtmEvents
        {
            public bool SaveRequest(string systemTag) => true;
            public bool LockDataSet(string systemTag) => true;
            public bool UnlockDataSet(string systemTag) => true;
            public string GetXmlSchemaPath() => AppDomain.CurrentDomain.BaseDirectory;

            public void OnParameterChanged(string systemTag, string parameter) => Print(nameof(OnParameterChanged), systemTag);
            public void OnErrorMessage(string systemTag, string errorMessage) => Print(nameof(OnErrorMessage), errorMessage);
            public void OnProgress(string systemTag, string title, short percent, bool show) => Print(nameof(OnProgress), title + " " + percent + "%");
            public void OnUploadFinished(string invokeId, bool success) => Print(nameof(OnUploadFinished), invokeId + " " + success);
            public void OnDownloadFinished(string invokeId, bool success) => Print(nameof(OnDownloadFinished), invokeId + " " + success);
            public void OnApplicationClosed(string invokeId) => Print(nameof(OnApplicationClosed), invokeId);
            public void OnFunctionChanged(string systemTag) => Print(nameof(OnFunctionChanged), systemTag);
            public void OnChannelFunctionChanged(string systemTag, string channelPath) => Print(nameof(OnChannelFunctionChanged), channelPath);
            public void OnPrint(string systemTag, string functionCall) => Print(nameof(OnPrint), functionCall);
            public void OnNavigation(string systemTag) => Print(nameof(OnNavigation), systemTag);
            public void OnOnlineStateChanged(string systemTag, bool onlineState) => Print(nameof(OnOnlineStateChanged), onlineState.ToString());
            public void OnPreparedToRelease(string systemTag) => Print(nameof(OnPreparedToRelease), systemTag);
            public void OnPreparedToReleaseCommunication(string systemTag) => Print(nameof(OnPreparedToReleaseCommunication), systemTag);
            public void OnInvokedFunctionFinished(string invokeId, bool success) => Print(nameof(OnInvokedFunctionFinished), invokeId + " " + success);
            public void OnScanResponse(string invokeId, string response) => Print(nameof(OnScanResponse), response);

            private static void Print(string name, string text) => Console.WriteLine("  <- " + name + ": " + text);
        }
    }
}
