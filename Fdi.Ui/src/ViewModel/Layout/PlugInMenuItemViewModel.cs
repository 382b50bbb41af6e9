/*
 * Represents a plugin layout item as an action entry in a menu; selecting it opens the plugin's UI
 * asynchronously through the UIP manager. Label, help and visibility are copied from the PluginT
 * at construction and on each Update that carries a PluginT. Enablement combines the access
 * restriction with the DisableUi display option. Usage initialization and uninitialization have
 * empty bodies.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

using AsyncCallback = System.AsyncCallback;

namespace Fdi.Ui.ViewModel.Layout
{
  /// <summary>
  /// Provides commands on a UI plugin menu.
  /// </summary>
  internal class PlugInMenuItemViewModel : ViewModelBase, IMenuItemViewModel
  {
    private readonly IUidRendererState _rendererState;

    private readonly IUipManager _uipManager;

    private readonly ICommand _itemSelectedCommand;

    // Properties.
    private PluginT _plugin;
    private bool _isVisible;
    private DisplayOptions _displayOptions;

    public PlugInMenuItemViewModel(IUidRendererState rendererState,
                                   PluginT plugin)
      : base(rendererState)
    {
      _rendererState = rendererState;
      _uipManager = rendererState.DeviceInstanceUiManager.UipManager;

      // The command ignores its parameter and always calls ItemSelected.
      _itemSelectedCommand = new DelegateCommand((parameter) => ItemSelected());

      Update(plugin);
    }

    internal override void Update(object updatedLayout)
    {
      // Only PluginT layouts refresh the copied fields; the base update runs for every layout.
      if (updatedLayout is PluginT updatedPlugin)
      {
        Update(updatedPlugin);
      }
      base.Update(updatedLayout);
    }

    private void Update(PluginT plugIn)
    {
      _plugin = plugIn;

      Label = plugIn.Label;
      Help = plugIn.Help;
      // Visible unless visibility is explicitly specified as false. For example,
      // VisibilitySpecified false gives visible; VisibilitySpecified true with Visibility false
      // gives hidden.
      IsVisible = !plugIn.VisibilitySpecified || plugIn.Visibility;
    }

    public MenuItemKind MenuItemKind => MenuItemKind.Action;

    public ICommand ItemSelectedCommand => _itemSelectedCommand;

    /// <summary>
    /// Enabled when access is not restricted, or when DisableUi is not set; disabled only when both
    /// apply.
    /// </summary>
    public bool IsEnabled => !IsAccessRestricted || !_displayOptions.HasFlag(DisplayOptions.DisableUi);

    // Notification whether the menu is visible or not.
    public bool IsVisible
    {
      get => _isVisible;
      private set
      {
        _isVisible = value;
        OnPropertyChanged(nameof(IsVisible));
        OnPropertyChanged(nameof(Visibility));
      }
    }

    /// <summary>
    /// Hidden rather than Collapsed, so a hidden entry still takes up its layout space in WPF.
    /// </summary>
    public Visibility Visibility => IsVisible
      ? Visibility.Visible
      : Visibility.Hidden;

    public DisplayOptions DisplayOptions
    {
      get => _displayOptions;
      set
      {
        OwnerThread.VerifyAccess();

        _displayOptions = value;
        OnPropertyChanged(nameof(DisplayOptions));
        // IsEnabled depends on the display options, so its change is raised alongside.
        OnPropertyChanged(nameof(IsEnabled));
      }
    }

    public void InitializeUsage(Action<bool> continuation)
    {
      // Do nothing.
    }

    public void UninitializeUsage(Action continuation)
    {
      // Do nothing.
    }

    // Launches the invocation of a VMD UIP.
    public void ItemSelected()
    {
      try
      {
        // The plugin identifier must parse as a GUID; a malformed value throws here, and the
        // exception is reported through the unhandled-exception event rather than propagated.
        Guid uipGuid = new Guid(_plugin.Identifier);

        // The asynchronous Begin call hands its result to LaunchUipFinished, which completes it
        // with the matching End call.
        _uipManager.BeginOpenDtmUi(uipGuid,
                                   _plugin.Label,
                                   _plugin.Help,
                                    _rendererState.Context,
                                   _rendererState.TraceLevel,
                                   _rendererState.CurrentCountry,
                                   _rendererState.CurrentCulture,
                                   LaunchUipFinished,
                                   null);
      }
      catch (Exception ex)
      {
        _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
      }
    }

    private void LaunchUipFinished(IAsyncResult asyncResult)
    {
      try
      {
        // Failures from the asynchronous open show up at the End call and are reported the same
        // way as launch failures.
        _uipManager.EndOpenDtmUi(asyncResult);
      }
      catch (Exception ex)
      {
        _rendererState.RaiseUnhandledExceptionEvent(this, new UnhandledExceptionEventArgs(ex, false));
      }
    }
  }
}
