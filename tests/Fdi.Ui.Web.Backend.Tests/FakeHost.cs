/*
 * Implements, for the backend tests, the host services that the web backend calls: each service
 * method appends a text entry to Calls and returns an answer built from its own arguments.
 * Asynchronous Begin methods wrap that answer in an already finished Task, and the matching End
 * method casts it back. Tests share four pieces of state with the server: Calls to assert on,
 * Callbacks to fire data changes, Failure to make every service call throw, and ProgressCancel to
 * simulate a cancel click. Window and dispatcher members run their work at once on the calling
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.ImportExport;
using Fdi.Frame.Ui;
using Fdi.Ui.DefaultUipManager;
using Fdi.Ui.DefaultUipManager.UipHost;

namespace Fdi.Ui.Web.Backend.Tests
{
    // 019 (namespace Fdi.Ui) has a StatusCode of its own.
    using StatusCode = Fdi.DeviceAccess.StatusCode;

    /// <summary>
    /// Test helper: what the UIP host hands 019's web server factory: the UI engine's UIP service (where WCF
    /// would carry the calls), the data-change callback source, the UIP window (message boxes and progress,
    /// run at once) and the trace. Records each service call as "Name(args)" and answers from its inputs;
    /// Failure, when set, is thrown by the service calls as the service's fault.
    /// </summary>
    internal class FakeHost : IUipServiceContract, IDataChangeCallbackSource, IUipHostWindow, IProgressUi, ITrace
    {
        /// <summary>
        /// Entries are added in call order under a lock on the list itself. Tests compare the exact
        /// strings, so changing a format string below breaks their assertions.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Filled by AddDataChangeCallback and keyed by subscription id; a test fires a data change
        /// by invoking the stored delegate directly.
        /// </summary>
        public readonly Dictionary<SubscriptionId, DataChangeCallback> Callbacks = new Dictionary<SubscriptionId, DataChangeCallback>();
        /// <summary>
        /// Read at each call after the call is recorded, so a failing call still shows up in Calls.
        /// </summary>
        public Exception Failure;
        /// <summary>
        /// Holds the handler from the most recent ShowProgress; invoking it acts as the user
        /// cancelling the progress bar.
        /// </summary>
        public CancelEventHandler ProgressCancel;

        /// <summary>
        /// Records first and only then throws, so Calls holds every attempt, including failed ones.
        /// </summary>
        private T Call<T>(T result, string call)
        {
            lock (Calls) Calls.Add(call);
            if (Failure != null) throw Failure;
            return result;
        }

        /// <summary>
        /// Call runs before Task.FromResult, so when Failure is set the exception comes out of the
        /// Begin method itself and not out of End. Otherwise the returned IAsyncResult is already
        /// complete.
        /// </summary>
        private IAsyncResult Begin<T>(T result, string call) => Task.FromResult(Call(result, call));
        /// <summary>
        /// Void operations store a dummy 0; their End methods never read it.
        /// </summary>
        private IAsyncResult Begin(string call) => Begin(0, call);
        /// <summary>
        /// T must match the type that Begin stored, or the cast throws InvalidCastException. Result
        /// does not block because the task is already finished.
        /// </summary>
        private static T End<T>(IAsyncResult asyncResult) => ((Task<T>)asyncResult).Result;
        /// <summary>
        /// Copies the items in order into a new FdiList; an empty sequence gives an empty list.
        /// </summary>
        private static FdiList<T> List<T>(IEnumerable<T> items) where T : FdiDataType<T> { var l = new FdiList<T>(); foreach (var i in items) l.Add(i); return l; }

        /// <summary>
        /// Answers with one child whose path is the node path plus "/child", so "p" gives
        /// "p/child". It records, for example, "Browse(p,False)".
        /// </summary>
        public IAsyncResult BeginBrowse(ulong transactionId, NodeSpecifier node, AsyncCallback callback, object state) =>
            Begin(List(new[] { new BrowseResult(node.NodePath + "/child", "child", "Child") }), $"Browse({node.NodePath},{node.UseOnline})");
        public FdiList<BrowseResult> EndBrowse(IAsyncResult r) => End<FdiList<BrowseResult>>(r);
        /// <summary>
        /// Gives one Good result per specifier, echoing that specifier's node path as a string
        /// value. The record joins path:attribute pairs with ';' and ends with maxAge.
        /// </summary>
        public IAsyncResult BeginRead(ulong transactionId, FdiList<ReadSpecifier> specifiers, bool innerErrorInfo, uint maxAge, AsyncCallback callback, object state) =>
            Begin(List(specifiers.Select(s => new ReadResult(new StringValue(s.Node.NodePath), StatusCode.Good, DateTime.MinValue, DateTime.MinValue, new InnerErrorInfo("none", new LocalizedText("", "en"))))),
                $"Read({string.Join(";", specifiers.Select(s => s.Node.NodePath + ":" + s.Attribute))},{maxAge})");
        public FdiList<ReadResult> EndRead(IAsyncResult r) => End<FdiList<ReadResult>>(r);
        /// <summary>
        /// Every write gets a Good result with no error info. The record joins path=value pairs
        /// with ';'.
        /// </summary>
        public IAsyncResult BeginWrite(ulong transactionId, FdiList<WriteSpecifier> specifiers, bool innerErrorInfo, AsyncCallback callback, object state) =>
            Begin(List(specifiers.Select(s => new WriteResult(StatusCode.Good, null))), $"Write({string.Join(";", specifiers.Select(s => s.Node.NodePath + "=" + s.Value.Value))})");
        public FdiList<WriteResult> EndWrite(IAsyncResult r) => End<FdiList<WriteResult>>(r);
        /// <summary>
        /// The three cancel calls record no transaction id, so tests can only see that a cancel
        /// happened.
        /// </summary>
        public void CancelBrowse(ulong transactionId) => Call(0, "CancelBrowse()");
        public void CancelRead(ulong transactionId) => Call(0, "CancelRead()");
        public void CancelWrite(ulong transactionId) => Call(0, "CancelWrite()");
        /// <summary>
        /// EndInitialize ignores the stored result, so only Failure can make initialization fail.
        /// </summary>
        public IAsyncResult BeginInitialize(AsyncCallback callback, object state) => Begin("Initialize()");
        public void EndInitialize(IAsyncResult r) { }
        public void Uninitialize() => Call(0, "Uninitialize()");
        public void MessageBoxOpened(IntPtr handle) => Call(0, $"MessageBoxOpened({handle})");
        public void MessageBoxClosed(IntPtr handle) => Call(0, $"MessageBoxClosed({handle})");
        public void Notify(FdiList<AuditTrailNotification> notifications, string description, bool online) =>
            Call(0, $"Notify({string.Join(";", notifications.Select(n => n.Descriptor))},{description},{online})");
        /// <summary>
        /// Each open returns a fresh InvokeId; only the function id is recorded.
        /// </summary>
        public IAsyncResult BeginOpenDtmUi(Guid functionId, string label, string help, AsyncCallback callback, object state) => Begin(new InvokeId(), $"OpenDtmUi({functionId})");
        public InvokeId EndOpenDtmUi(IAsyncResult r) => End<InvokeId>(r);
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, string label, string help, AsyncCallback callback, object state) => Begin($"OpenDtmUiModal({functionId})");
        public void EndOpenDtmUiModal(IAsyncResult r) { }
        /// <summary>
        /// Records only whether an id was passed, as "CloseDtmUi(True)" or "CloseDtmUi(False)".
        /// </summary>
        public IAsyncResult BeginCloseDtmUi(InvokeId id, AsyncCallback callback, object state) => Begin($"CloseDtmUi({id != null})");
        public void EndCloseDtmUi(IAsyncResult r) { }
        /// <summary>
        /// The path is "/in/" plus the name, the filter index is echoed and the handle is always 7.
        /// Tests therefore expect 7 in the later ReadImport and FinishImport entries.
        /// </summary>
        public IAsyncResult BeginInitImport(string name, string filter, int index, AsyncCallback callback, object state) =>
            Begin(new InitImportResponse { FullyQualifiedFileName = "/in/" + name, SelectedFilterIndex = index, FileHandle = 7 }, $"InitImport({name},{filter},{index})");
        public InitImportResponse EndInitImport(IAsyncResult r) => End<InitImportResponse>(r);
        /// <summary>
        /// Returns exactly maxLength bytes counting up from 1, so 3 gives {1,2,3}; the byte cast
        /// wraps 256 to 0. A maxLength of 0 gives an empty array. A negative maxLength makes
        /// Enumerable.Range throw before Call runs, so nothing is recorded.
        /// </summary>
        public IAsyncResult BeginReadImport(uint handle, int maxLength, AsyncCallback callback, object state) =>
            Begin(Enumerable.Range(1, maxLength).Select(i => (byte)i).ToArray(), $"ReadImport({handle},{maxLength})");
        public byte[] EndReadImport(IAsyncResult r) => End<byte[]>(r);
        public IAsyncResult BeginFinishImport(uint handle, AsyncCallback callback, object state) => Begin($"FinishImport({handle})");
        public void EndFinishImport(IAsyncResult r) { }
        /// <summary>
        /// Mirrors InitImport with "/out/" and the fixed handle 8.
        /// </summary>
        public IAsyncResult BeginInitExport(string name, string filter, int index, AsyncCallback callback, object state) =>
            Begin(new InitExportResponse { FullyQualifiedFileName = "/out/" + name, SelectedFilterIndex = index, FileHandle = 8 }, $"InitExport({name},{filter},{index})");
        public InitExportResponse EndInitExport(IAsyncResult r) => End<InitExportResponse>(r);
        /// <summary>
        /// Bytes are recorded in decimal and separated by spaces, so {1,2} on handle 8 gives
        /// "WriteExport(8,1 2)".
        /// </summary>
        public IAsyncResult BeginWriteExport(uint handle, byte[] data, AsyncCallback callback, object state) => Begin($"WriteExport({handle},{string.Join(" ", data)})");
        public void EndWriteExport(IAsyncResult r) { }
        public IAsyncResult BeginFinishExport(uint handle, bool save, AsyncCallback callback, object state) => Begin($"FinishExport({handle},{save})");
        public void EndFinishExport(IAsyncResult r) { }
        /// <summary>
        /// The handle is the name's length, so "a.txt" gives 5.
        /// </summary>
        public IAsyncResult BeginInitOpenDefaultApplication(string name, AsyncCallback callback, object state) => Begin((uint)name.Length, $"InitOpen({name})");
        public uint EndInitOpenDefaultApplication(IAsyncResult r) => End<uint>(r);
        public IAsyncResult BeginWriteOpenDefaultApplication(uint handle, byte[] data, AsyncCallback callback, object state) => Begin($"WriteOpen({handle},{string.Join(" ", data)})");
        public void EndWriteOpenDefaultApplication(IAsyncResult r) { }
        public IAsyncResult BeginFinishOpenDefaultApplication(uint handle, bool open, AsyncCallback callback, object state) => Begin($"FinishOpen({handle},{open})");
        public void EndFinishOpenDefaultApplication(IAsyncResult r) { }
        /// <summary>
        /// Synchronous, so a set Failure is thrown straight to the caller. Otherwise it returns the
        /// single property k=v.
        /// </summary>
        public FdiList<HostProperty> GetHostingProperties() => Call(List(new[] { new HostProperty { Key = "k", Value = "v" } }), "GetHostingProperties()");
        /// <summary>
        /// Only type and message are recorded; classification and data are dropped.
        /// </summary>
        public void TraceData(TraceEventTypes type, string classification, string message, string[] data) => Call(0, $"TraceData({type},{message})");
        public void TraceEvent(TraceEventTypes type, string classification, string message) => Call(0, $"TraceEvent({type},{classification},{message})");
        /// <summary>
        /// Public so tests can replace it; LoadUserSettings reads it again on each call.
        /// </summary>
        public UserSetting[] UserSettings = { new UserSetting("0", "a") };
        public FdiList<UserSetting> LoadUserSettings() => Call(List(UserSettings), "LoadUserSettings()");
        /// <summary>
        /// Records name=value pairs joined by ';' in the order given.
        /// </summary>
        public void SaveUserSettings(FdiList<UserSetting> settings) => Call(0, $"SaveUserSettings({string.Join(";", settings.Select(s => s.Name + "=" + s.Value))})");
        public IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object state) => Begin($"InitLock({node.NodePath},{context})");
        public void EndInitLock(IAsyncResult r) { }
        public IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object state) => Begin($"ExitLock({node.NodePath})");
        public void EndExitLock(IAsyncResult r) { }
        /// <summary>
        /// The new id is twice the requested rate, so rate 10 gives 20. The uint product wraps
        /// above half of uint.MaxValue in the default unchecked context.
        /// </summary>
        public IAsyncResult BeginCreateSubscription(uint rate, AsyncCallback callback, object state) => Begin(new SubscriptionId(rate * 2), $"CreateSubscription({rate})");
        public SubscriptionId EndCreateSubscription(IAsyncResult r) => End<SubscriptionId>(r);
        /// <summary>
        /// Each item gets Good, a new MonitoredItemId and a revised interval one above the
        /// requested one, so 100 gives 101. Only the node paths are recorded.
        /// </summary>
        public IAsyncResult BeginSubscribe(SubscriptionId id, FdiList<MonitoredItemSpecifier> items, bool innerErrorInfo, AsyncCallback callback, object state) =>
            Begin(List(items.Select(i => new SubscribeResult(StatusCode.Good, new MonitoredItemId(), i.SamplingInterval + 1))), $"Subscribe({string.Join(";", items.Select(i => i.Node.NodePath))})");
        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult r) => End<FdiList<SubscribeResult>>(r);
        /// <summary>
        /// One Good result per id; only the count is recorded.
        /// </summary>
        public IAsyncResult BeginUnsubscribe(SubscriptionId id, FdiList<MonitoredItemId> ids, AsyncCallback callback, object state) =>
            Begin(List(ids.Select(i => new UnsubscribeResult(StatusCode.Good))), $"Unsubscribe({ids.Count})");
        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult r) => End<FdiList<UnsubscribeResult>>(r);
        /// <summary>
        /// Does not touch Callbacks; a callback leaves only through RemoveDataChangeCallback.
        /// </summary>
        public IAsyncResult BeginDeleteSubscription(SubscriptionId id, AsyncCallback callback, object state) => Begin("DeleteSubscription()");
        public void EndDeleteSubscription(IAsyncResult r) { }
        public IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object state) => Begin($"InitDirectAccess({context})");
        public void EndInitDirectAccess(IAsyncResult r) { }
        /// <summary>
        /// Answers with the data reversed, so "abc" gives "cba".
        /// </summary>
        public IAsyncResult BeginTransfer(string data, AsyncCallback callback, object state) => Begin(new string(data.Reverse().ToArray()), $"Transfer({data})");
        public string EndTransfer(IAsyncResult r) => End<string>(r);
        public IAsyncResult BeginExitDirectAccess(bool invalidateCache, AsyncCallback callback, object state) => Begin($"ExitDirectAccess({invalidateCache})");
        public void EndExitDirectAccess(IAsyncResult r) { }

        /// <summary>
        /// Neither method writes to Calls. Adding under an existing id replaces its callback, and
        /// removing an unknown id does nothing.
        /// </summary>
        public void AddDataChangeCallback(SubscriptionId id, DataChangeCallback callback) { lock (Callbacks) Callbacks[id] = callback; }
        public void RemoveDataChangeCallback(SubscriptionId id) { lock (Callbacks) Callbacks.Remove(id); }

        // The UIP window: the message box answers No to a yes/no question, else its default; progress is recorded.
        public IMessageBox CreateMessageBox(string text, string caption, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon, System.Windows.MessageBoxResult defaultResult) =>
            Call(new MessageBox(button == System.Windows.MessageBoxButton.YesNo ? System.Windows.MessageBoxResult.No : defaultResult), $"MessageBox({text},{caption},{button},{icon},{defaultResult})");
        /// <summary>
        /// The handler is stored before Call, so it is kept even when Failure throws. Returning
        /// this routes the later UpdateProgress and EndProgress calls into Calls.
        /// </summary>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancel) { ProgressCancel = cancel; return Call(this, $"ShowProgress({message})"); }
        /// <summary>
        /// Records the percentage and message of each update.
        /// </summary>
        public void UpdateProgress(ProgressInfo info) => Call(0, $"UpdateProgress({info.PercentComplete},{info.Message})");
        public void EndProgress(ProgressInfo info) => Call(0, $"EndProgress({info.PercentComplete})");
        public void Dispose() { }
        /// <summary>
        /// Both methods run the action at once on the caller's thread; PostAction does not defer
        /// it.
        /// </summary>
        public void InvokeAction(Action action) => action();
        public void PostAction(Action action) => action();
        /// <summary>
        /// Always true, so callers never need to marshal to another thread.
        /// </summary>
        public bool CheckAccess() => true;
        public string Title => "uip";
        public IntPtr UipWindowHandle => IntPtr.Zero;
        public bool IsModal => false;
        public bool IsUipEnabled { get; set; }
        public TraceEventTypes TraceLevel { get; set; }
        /// <summary>
        /// These window lifecycle members throw NotSupportedException, so any test path that
        /// reaches them fails.
        /// </summary>
        public void InitializeAndShow(Type uipType, string title, bool isModal, CultureInfo culture, RegionInfo country, Action<Exception> continuation) => throw new NotSupportedException();
        public void CreateAndShowUip(string systemLabel, Dtm.Ui.Context context, TraceEventTypes traceLevel, Action<Exception> continuation) => throw new NotSupportedException();
        public void RequestClose(Action<Exception> continuation) => throw new NotSupportedException();
        public void Shutdown(Action continuation) => throw new NotSupportedException();
        public void Activate() => throw new NotSupportedException();
        public void SetWindowOwner(IntPtr child, IntPtr owner) => throw new NotSupportedException();

        /// <summary>
        /// Always gives the answer fixed at construction. It reports the constant handle 9 and
        /// calls the continuation synchronously inside ShowDialog.
        /// </summary>
        private sealed class MessageBox : IMessageBox
        {
            private readonly System.Windows.MessageBoxResult _answer;
            public MessageBox(System.Windows.MessageBoxResult answer) { _answer = answer; }
            public IntPtr Handle => new IntPtr(9);
            public void ShowDialog(Action<System.Windows.MessageBoxResult> continuation) => continuation(_answer);
        }

        // ITrace (the server's trace sink): not recorded.
        void ITrace.TraceData(TraceEventTypes type, string classification, string message, params object[] data) { }
        /// <summary>
        /// This signature matches the public TraceEvent, so calls made through ITrace land here and
        /// are dropped, while calls through the other interface reach the recording method.
        /// </summary>
        void ITrace.TraceEvent(TraceEventTypes type, string classification, string message) { }
    }
}
