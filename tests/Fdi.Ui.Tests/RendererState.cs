/*
 * Gives the view models under test a renderer state with fixed answers: online context, invariant
 * culture, specialist mode, input validation on, and a trace that records messages. Members that
 * would need a dispatcher, a view factory, localized resources or layout settings return null.
 * Members that would open windows or message boxes, or create menu controllers, throw
 * NotSupportedException, so a test that reaches them fails at once. Status and progress calls do
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.Tests;

/// <summary>
/// The renderer's state as the view models see it (context, trace, settings). UidSettings is
/// made without its layout settings, whose canvas settings use WPF types Mono lacks.
/// </summary>
internal sealed class RendererState : IUidRendererState
{
    public Context Context { get; set; } = Context.Online;
    /// <summary>
    /// Declared as ITrace but made a RecordingTrace, so a test can cast it back and read what the
    /// view models traced.
    /// </summary>
    public ITrace Trace { get; } = new RecordingTrace();
    /// <summary>
    /// GetUninitializedObject builds the settings without running any constructor, so every field
    /// keeps its default value.
    /// </summary>
    public UidSettings UidSettings { get; } = (UidSettings)FormatterServices.GetUninitializedObject(typeof(UidSettings));
    public Dispatcher Dispatcher => null;
    public RegionInfo CurrentCountry => RegionInfo.CurrentRegion;
    public CultureInfo CurrentCulture => CultureInfo.InvariantCulture;
    public LocalizedResources LocalizedResources => null;
    public ViewsFactory ViewFactory => null;
    public bool Specialist => true;
    public bool ValidateUidInput => true;
    public UidLayoutSettings LayoutSettings => null;
    public DeviceInstanceUiManager DeviceInstanceUiManager => null;
    /// <summary>
    /// It is settable and false by default, so each test decides whether the UI counts as enabled.
    /// </summary>
    public bool IsUiEnabled { get; set; }
    public TraceEventTypes TraceLevel => TraceEventTypes.Verbose;
    /// <summary>
    /// Both events exist only to satisfy the interface; nothing here ever raises them.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler ProgressCancelRequested;
    public void DisplayWindow(MenuReferenceT menuReference, MenuLayoutViewModelBase parentMenuLayoutViewModel) => throw new NotSupportedException();
    public void OpenDetailsWindow(DeviceContext callerDeviceContext, MenuLayoutViewModelBase parentViewModel, MenuReferenceT menuReference, bool isModal) => throw new NotSupportedException();
    public void OpenSingleLayoutItemWindow(SingleLayoutItemViewModel singleLayoutItemViewModel, DeviceContext deviceContext, MenuLayoutViewModelBase parentViewModel) => throw new NotSupportedException();
    public void ShowMessageBox(MessageBoxKind kind, params object[] args) => throw new NotSupportedException();
    public void RaiseUnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs) => throw new NotSupportedException();
    public MenuActionController GetMenuActionController(MenuLayoutViewModelBase menuLayoutViewModel, DeviceContext deviceContext) => throw new NotSupportedException();
    public bool RemoveMenuActionController(string nodepath, DeviceContext deviceContext) => throw new NotSupportedException();
    public void ShowStatus(Fdi.Ui.StatusCode statusCode, params string[] arguments) { }
    public void ShowStatus(string statusText) { }
    public void UpdateProgress(bool isIndeteminante, int percentage) { }
}
