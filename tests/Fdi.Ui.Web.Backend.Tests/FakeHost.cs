using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.ImportExport;
using Fdi.Frame.Ui;

namespace Fdi.Ui.Web.Backend.Tests
{
    /// <summary>
    /// Test helper: the host side the web server is handed (the UIP host's services). Records each
    /// call as "Name(args)" and answers from its inputs; Failure, when set, is thrown by the device calls.
    /// </summary>
    internal class FakeHost : IUipTasks, IDataChangeCallbackSource, IMessageBoxService, IProgressBarService, IBasePropertyServices, ITrace
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<SubscriptionId, DataChangeCallback> Callbacks = new Dictionary<SubscriptionId, DataChangeCallback>();
        public Exception Failure;
        public CancelEventHandler ProgressCancel;

        private T Call<T>(T result, string call)
        {
            lock (Calls) Calls.Add(call);
            if (Failure != null) throw Failure;
            return result;
        }

        private Task<T> CallAsync<T>(T result, string call) => Task.FromResult(Call(result, call));
        private Task CallAsync(string call) => CallAsync(0, call);
        private static FdiList<T> List<T>(IEnumerable<T> items) where T : FdiDataType<T> { var l = new FdiList<T>(); foreach (var i in items) l.Add(i); return l; }

        public Task<FdiList<BrowseResult>> BrowseAsync(NodeSpecifier node, CancellationToken token) =>
            CallAsync(List(new[] { new BrowseResult(node.NodePath + "/child", "child", "Child") }), $"Browse({node.NodePath},{node.UseOnline})");
        public Task<FdiList<ReadResult>> ReadAsync(FdiList<ReadSpecifier> specifiers, bool innerErrorInfo, uint maxAge, CancellationToken token) =>
            CallAsync(List(specifiers.Select(s => new ReadResult(new StringValue(s.Node.NodePath), StatusCode.Good, DateTime.MinValue, DateTime.MinValue, new InnerErrorInfo("none", new LocalizedText("", "en"))))),
                $"Read({string.Join(";", specifiers.Select(s => s.Node.NodePath + ":" + s.Attribute))},{maxAge})");
        public Task<FdiList<WriteResult>> WriteAsync(FdiList<WriteSpecifier> specifiers, bool innerErrorInfo, CancellationToken token) =>
            CallAsync(List(specifiers.Select(s => new WriteResult(StatusCode.Good, null))), $"Write({string.Join(";", specifiers.Select(s => s.Node.NodePath + "=" + s.Value.Value))})");
        public Task InitializeAsync() => CallAsync("Initialize()");
        public void LogAuditTrailMessage(FdiList<AuditTrailNotification> notifications, string description, bool online) =>
            Call(0, $"LogAuditTrail({string.Join(";", notifications.Select(n => n.Descriptor))},{description},{online})");
        public Task<InvokeId> OpenUserInterface(string uipId, bool modal) => CallAsync(new InvokeId(), $"OpenUserInterface({uipId},{modal})");
        public Task CloseUserInterface(InvokeId id) => CallAsync($"CloseUserInterface({id != null})");
        public Task<InitImportResponse> InitImportAsync(string name, string filter, int index) =>
            CallAsync(new InitImportResponse { FullyQualifiedFileName = "/in/" + name, SelectedFilterIndex = index, FileHandle = 7 }, $"InitImport({name},{filter},{index})");
        public Task<byte[]> ReadImportAsync(uint handle, int maxLength) => CallAsync(Enumerable.Range(1, maxLength).Select(i => (byte)i).ToArray(), $"ReadImport({handle},{maxLength})");
        public Task FinishImportAsync(uint handle) => CallAsync($"FinishImport({handle})");
        public Task<InitExportResponse> InitExportAsync(string name, string filter, int index) =>
            CallAsync(new InitExportResponse { FullyQualifiedFileName = "/out/" + name, SelectedFilterIndex = index, FileHandle = 8 }, $"InitExport({name},{filter},{index})");
        public Task WriteExportAsync(uint handle, byte[] data) => CallAsync($"WriteExport({handle},{string.Join(" ", data)})");
        public Task FinishExportAsync(uint handle, bool save) => CallAsync($"FinishExport({handle},{save})");
        public Task<uint> InitOpenDefaultApplicationAsync(string name) => CallAsync((uint)name.Length, $"InitOpen({name})");
        public Task WriteOpenDefaultApplicationAsync(uint handle, byte[] data) => CallAsync($"WriteOpen({handle},{string.Join(" ", data)})");
        public Task FinishOpenDefaultApplicationAsync(uint handle, bool open) => CallAsync($"FinishOpen({handle},{open})");
        public Task<FdiList<HostProperty>> GetHostingPropertiesAsync() => CallAsync(List(new[] { new HostProperty { Key = "k", Value = "v" } }), "GetHostingProperties()");
        public void TraceData(TraceEventTypes type, string classification, string message, string[] data) => Call(0, $"TraceData({type},{message})");
        public void TraceEvent(TraceEventTypes type, string classification, string message) => Call(0, $"TraceEvent({type},{classification},{message})");
        public Task<FdiList<UserSetting>> LoadUserSettingsAsync() => CallAsync(List(new[] { new UserSetting("0", "a") }), "LoadUserSettings()");
        public void SaveUserSettings(FdiList<UserSetting> settings) => Call(0, $"SaveUserSettings({string.Join(";", settings.Select(s => s.Name + "=" + s.Value))})");
        public Task InitLockAsync(NodeSpecifier node, string context) => CallAsync($"InitLock({node.NodePath},{context})");
        public Task ExitLockAsync(NodeSpecifier node) => CallAsync($"ExitLock({node.NodePath})");
        public Task<SubscriptionId> CreateSubscriptionAsync(uint rate) => CallAsync(new SubscriptionId(rate * 2), $"CreateSubscription({rate})");
        public Task<FdiList<SubscribeResult>> SubscribeAsync(SubscriptionId id, FdiList<MonitoredItemSpecifier> items, bool innerErrorInfo) =>
            CallAsync(List(items.Select(i => new SubscribeResult(StatusCode.Good, new MonitoredItemId(), i.SamplingInterval + 1))), $"Subscribe({string.Join(";", items.Select(i => i.Node.NodePath))})");
        public Task<FdiList<UnsubscribeResult>> UnsubscribeAsync(SubscriptionId id, FdiList<MonitoredItemId> ids) =>
            CallAsync(List(ids.Select(i => new UnsubscribeResult(StatusCode.Good))), $"Unsubscribe({ids.Count})");
        public Task DeleteSubscriptionAsync(SubscriptionId id) => CallAsync("DeleteSubscription()");
        public Task InitDirectAccessAsync(string context) => CallAsync($"InitDirectAccess({context})");
        public Task<string> TransferAsync(string data) => CallAsync(new string(data.Reverse().ToArray()), $"Transfer({data})");
        public Task ExitDirectAccessAsync(bool invalidateCache) => CallAsync($"ExitDirectAccess({invalidateCache})");

        public void AddDataChangeCallback(SubscriptionId id, DataChangeCallback callback) { lock (Callbacks) Callbacks[id] = callback; }
        public void RemoveDataChangeCallback(SubscriptionId id) { lock (Callbacks) Callbacks.Remove(id); }

        public MessageBoxResult ShowMessageBox(string text) => ShowMessageBox(text, null);
        public MessageBoxResult ShowMessageBox(string text, string caption) => ShowMessageBox(text, caption, MessageBoxButton.OK);
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button) => ShowMessageBox(text, caption, button, MessageBoxImage.None);
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon) => ShowMessageBox(text, caption, button, icon, MessageBoxResult.None);
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) =>
            Call(button == MessageBoxButton.YesNo ? MessageBoxResult.No : defaultResult, $"MessageBox({text},{caption},{button},{icon},{defaultResult})");

        public void ShowProgress(string message, CancelEventHandler cancel) { ProgressCancel = cancel; Call(0, $"ShowProgress({message})"); }
        public void UpdateProgress(ProgressInfo info) => Call(0, $"UpdateProgress({info.PercentComplete},{info.Message})");
        public void EndProgress(ProgressInfo info) => Call(0, $"EndProgress({info.PercentComplete})");
        public void Dispose() { }

        public Version Version => new Version(1, 2, 3);
        public bool OnlineAccessAvailable => true;

        // ITrace (the server's trace sink): not recorded.
        void ITrace.TraceData(TraceEventTypes type, string classification, string message, params object[] data) { }
        void ITrace.TraceEvent(TraceEventTypes type, string classification, string message) { }
    }
}
