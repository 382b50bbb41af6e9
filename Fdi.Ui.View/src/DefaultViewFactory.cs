/*
 * Supplies the WPF implementation of ViewsFactory. It fills a LocalizedResources table with icons
 * and culture-specific strings, and turns each kind of view model into a newly built view element.
 * SetLocalizedResources stores images loaded from pack URIs into the Fdi.Ui.View assembly, and
 * strings read through a ResourceManager for the given culture, each under a ResourceKey value.
 * The Create methods each construct one new view around the view model passed in. Chart and graph
 * views are built instead by reflection from the Fdi.Ui.View.SyncFusion assembly, so those types
 * are looked up by name at run time.
 */
using System;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Fdi.Ui.View.LayoutViews;
using Fdi.Ui.View.ContentViews;
using Fdi.Ui.ViewModel;
using Fdi.Ui.View.LayoutViews.Table;
using Fdi.Ui.View.PendingAction;
using System.Reflection;
using Fdi.Ui.View.ContentViews.Grid;

namespace Fdi.Ui.View
{
  /// <summary>
  /// Declares no fields of its own. Every method either writes into the table it is given or
  /// returns a view built from its argument.
  /// </summary>
  public class DefaultViewFactory : ViewsFactory
  {
    /// <summary>
    /// Only the string lookups use currentCulture. The images are the same whatever culture is
    /// passed, so calling this again for another culture changes only the texts it stores.
    /// </summary>
    public override void SetLocalizedResources(LocalizedResources localizedResources, System.Globalization.CultureInfo currentCulture)
    {
      // Pack URIs of the form application:,,,/Fdi.Ui.View;component/... address files compiled as
      // WPF resources into the Fdi.Ui.View assembly. These PNG files must stay at that path inside
      // the assembly for the images to load.
      localizedResources[ResourceKey.ModifiedIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Modified.png"));
      localizedResources[ResourceKey.WarningIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Warning.png"));
      localizedResources[ResourceKey.ErrorIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Error.png"));
      localizedResources[ResourceKey.InformationIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Information.png"));

      // Icons for method and plugin items and for the pending action help button.
      localizedResources[ResourceKey.MethodIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Method.png"));
      localizedResources[ResourceKey.PluginIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Plugin.png"));
      localizedResources[ResourceKey.PendingActionHelpIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/PendingActionHelp.png"));

      // Icon used where dependencies between values are shown.
      localizedResources[ResourceKey.DependenciesIconKey] = new BitmapImage(new Uri("pack://application:,,,/Fdi.Ui.View;component/Resources/Dependencies.png"));

      // Reads the string table compiled into this assembly under the manifest base name
      // Fdi.Ui.View.Resources.Resources. If no table with that base name exists, the GetString
      // calls below throw MissingManifestResourceException.
      var resx = new ResourceManager("Fdi.Ui.View.Resources.Resources", typeof(DefaultViewFactory).Assembly);

      // GetString falls back from currentCulture through its parent cultures to the neutral
      // resources. It yields null when a name exists in none of them, so a missing resource name
      // stores null under its key rather than throwing.
      localizedResources[ResourceKey.OkTextKey]= resx.GetString("RES_OK", currentCulture);
      localizedResources[ResourceKey.ApplyTextKey] = resx.GetString("RES_APPLY", currentCulture);
      localizedResources[ResourceKey.CancelTextKey] = resx.GetString("RES_CANCEL", currentCulture);
      localizedResources[ResourceKey.HelpTextKey] = resx.GetString("RES_HELP", currentCulture);
      localizedResources[ResourceKey.AbortTextKey] = resx.GetString("RES_ABORT", currentCulture);
      localizedResources[ResourceKey.NextTextKey] = resx.GetString("RES_NEXT", currentCulture);

      // Column header captions for the parameter table: label, value, unit and status.
      localizedResources[ResourceKey.LabelTextKey] = resx.GetString("RES_TABLE_HEADER_LABEL", currentCulture);
      localizedResources[ResourceKey.ValueTextKey] = resx.GetString("RES_TABLE_HEADER_VALUE", currentCulture);
      localizedResources[ResourceKey.UnitTextKey] = resx.GetString("RES_TABLE_HEADER_UNITS", currentCulture);
      localizedResources[ResourceKey.StatusTextKey] = resx.GetString("RES_TABLE_HEADER_STATUS", currentCulture);

      // On and off captions shown for the entries of a bit enumeration.
      localizedResources[ResourceKey.BitEnumerationOnTextKey] = resx.GetString("RES_BITENUMERATION_ON", currentCulture);
      localizedResources[ResourceKey.BitEnumerationOffTextKey] = resx.GetString("RES_BITENUMERATION_OFF", currentCulture);

      // Texts used when showing the allowed value ranges and the edit format of a parameter.
      localizedResources[ResourceKey.ValidRangesTextKey] = resx.GetString("RES_VALID_RANGES", currentCulture);

      localizedResources[ResourceKey.EditFormatTextKey] = resx.GetString("RES_EDITFORMAT", currentCulture);

      // Text shown for an enumeration value that has no matching entry.
      localizedResources[ResourceKey.UnknownEnumerationTextKey] = resx.GetString("RES_UNKOWN_ENUMERATION_HELP", currentCulture);

      // Texts for entry validation: an invalid character and an exceeded maximum length.
      localizedResources[ResourceKey.InvalidCharacterTextKey] = resx.GetString("RES_INVALID_CHARACTER", currentCulture);
      localizedResources[ResourceKey.MaximumLengthTextKey] = resx.GetString("RES_MAXIMUM_LENGTH", currentCulture);

      // Captions for the error and warning change states.
      localizedResources[ResourceKey.ChangeStateText_ErrorKey] = resx.GetString("RES_ERROR", currentCulture);
      localizedResources[ResourceKey.ChangeStateText_WarningKey] = resx.GetString("RES_WARNING", currentCulture);


      // Status texts, one entry per status code or combination of codes. The resource names follow
      // RES_FDISTATUSCODE_ plus the quality and then the reason. The key and the resource name on
      // each line must be kept in step when a status code is added or renamed.
      localizedResources[ResourceKey.StatusText_GoodKey] = resx.GetString("RES_FDISTATUSCODE_GOOD", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_LocalOverrideKey] = resx.GetString("RES_FDISTATUSCODE_GOOD_LOCALOVERRIDE", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_EditedKey] = resx.GetString("RES_FDISTATUSCODE_GOOD_EDITED", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_PostActionFailedKey] = resx.GetString("RES_FDISTATUSCODE_GOOD_POSTACTIONFAILED", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_DependentValueChangedKey] = resx.GetString("RES_FDISTATUSCODE_GOOD_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_BadKey] = resx.GetString("RES_FDISTATUSCODE_BAD", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_AlreadyLockedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_ALREADYLOCKED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_AttributeInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_ATTRIBUTEINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_ConfigurationErrorKey] = resx.GetString("RES_FDISTATUSCODE_BAD_CONFIGURATIONERROR", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_DeviceFailureKey] = resx.GetString("RES_FDISTATUSCODE_BAD_DEVICEFAILURE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_IndexRangeInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_INDEXRANGEINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_InvalidStateKey] = resx.GetString("RES_FDISTATUSCODE_BAD_INVALIDSTATE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_MaxAgeInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_MAXAGEINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NodeInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NODEINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NotConnectedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NOTCONNECTED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NothingToDoKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NOTHINGTODO", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NotReadableKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NOTREADABLE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NotSupportedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NOTSUPPORTED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_RequestCancelledKey] = resx.GetString("RES_FDISTATUSCODE_BAD_REQUESTCANCELLED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_NotWritableKey] = resx.GetString("RES_FDISTATUSCODE_BAD_NOTWRITABLE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_OutOfRangeKey] = resx.GetString("RES_FDISTATUSCODE_BAD_OUTOFRANGE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_OutOfServiceKey] = resx.GetString("RES_FDISTATUSCODE_BAD_OUTOFSERVICE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_SensorFailureKey] = resx.GetString("RES_FDISTATUSCODE_BAD_SENSORFAILURE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_SubscriptionIdInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_SUBSCRIPTIONIDINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_TimeoutKey] = resx.GetString("RES_FDISTATUSCODE_BAD_TIMEOUT", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_TooManyOperationsKey] = resx.GetString("RES_FDISTATUSCODE_BAD_TOOMANYOPERATIONS", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_TooManySubscriptionsKey] = resx.GetString("RES_FDISTATUSCODE_BAD_TOOMANYSUBSCRIPTIONS", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_TypeMismatchKey] = resx.GetString("RES_FDISTATUSCODE_BAD_TYPEMISMATCH", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_UIPHandleInvalidKey] = resx.GetString("RES_FDISTATUSCODE_BAD_UIPHANDLEINVALID", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_UnexpectedErrorKey] = resx.GetString("RES_FDISTATUSCODE_BAD_UNEXPECTEDERROR", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_UserAccessDeniedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_USERACCESSDENIED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_WaitingForInitialDataKey] = resx.GetString("RES_FDISTATUSCODE_BAD_WAITINGFORINITIALDATA", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_DominantValueChangedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_DOMINANTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_DependentValueChangedKey] = resx.GetString("RES_FDISTATUSCODE_BAD_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_UncertainKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_NoCommunicationLastValueKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_NOCOMMUNICATIONLASTVALUE", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_LastUsableValueKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_LASTUSABLEVALUE", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_SubstituteValueKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_SUBSTITUTEVALUE", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_InitialValueKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_INITIALVALUE", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_SensorNotAccurateKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_SENSORNOTACCURATE", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_EngineeringUnitsExceededKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_ENGINEERINGUNITSEXCEEDED", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_SubnormalKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_SUBNORMAL", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_DominantValueChangedKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_DOMINANTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Uncertain_DependentValueChangedKey] = resx.GetString("RES_FDISTATUSCODE_UNCERTAIN_DEPENDENTVALUECHANGED", currentCulture);
      // Offline variants read their own RES_FDI_OFFLINE_ resource names, so an offline status can
      // be worded differently from the online status with the same reason.
      localizedResources[ResourceKey.StatusText_Offline_Good_DependentValueChangedKey] = resx.GetString("RES_FDI_OFFLINE_STATUSCODE_GOOD_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Offline_Good_EditedKey] = resx.GetString("RES_FDI_OFFLINE_STATUSCODE_GOOD_EDITED", currentCulture);
      localizedResources[ResourceKey.StatusText_Offline_Bad_DominantValueChangedKey] = resx.GetString("RES_FDI_OFFLINE_STATUSCODE_BAD_DOMINANTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Offline_Bad_DependentValueChangedKey] = resx.GetString("RES_FDI_OFFLINE_STATUSCODE_BAD_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Offline_Uncertain_DependentValueChangedKey] = resx.GetString("RES_FDI_OFFLINE_STATUSCODE_UNCERTAIN_DEPENDENTVALUECHANGED", currentCulture);
      // Combined keys cover several conditions at once, such as edited together with dominant and
      // dependent value changed. Each maps to a single prewritten text rather than one assembled
      // from the separate texts.
      localizedResources[ResourceKey.StatusText_Good_Edited_DependentValueChanged] = resx.GetString("RES_FDISTATUSCODE_GOOD_EDITED_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_Edited_DominantValueChanged] = resx.GetString("RES_FDISTATUSCODE_GOOD_EDITED_DOMINANTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Good_Edited_DominantValueChanged_DependentValueChanged] = resx.GetString("RES_FDISTATUSCODE_GOOD_EDITED_DOMINANTVALUECHANGED_DEPENDENTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_Edited_OutOfRange] = resx.GetString("RES_FDISTATUSCODE_BAD_EDITED_OUTOFRANGE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_InitialValue_OutOfRange] = resx.GetString("RES_FDISTATUSCODE_BAD_INITIALVALUE_OUTOFRANGE", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_OutOfRange_DominantValueChanged] = resx.GetString("RES_FDISTATUSCODE_BAD_OUTOFRANGE_DOMINANTVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_OutOfRange_DominantValueChanged_DependenValueChanged] = resx.GetString("RES_FDISTATUSCODE_BAD_OUTOFRANGE_DOMINANTVALUECHANGED_DEPENDENVALUECHANGED", currentCulture);
      localizedResources[ResourceKey.StatusText_Bad_Edited_OutOfRange_DominantValueChanged_DependenValueChanged] = resx.GetString("RES_FDISTATUSCODE_BAD_EDITED_OUTOFRANGE_DOMINANTVALUECHANGED_DEPENDENVALUECHANGED", currentCulture);


      // Captions for the chart and graph views: zoom commands, time, X and Y labels, key point
      // fields, and the waveform selection and graph editing prompts.
      localizedResources[ResourceKey.ZoomInTextkey] = resx.GetString("RES_ZOOM_IN_TEXT", currentCulture);
      localizedResources[ResourceKey.ZoomOutTextKey] = resx.GetString("RES_ZOOM_OUT_TEXT", currentCulture);
      localizedResources[ResourceKey.ResetZoomTextKey] = resx.GetString("RES_ZOOM_RESET", currentCulture);
      localizedResources[ResourceKey.TimeTextKey]= resx.GetString("RES_TIME", currentCulture);
      localizedResources[ResourceKey.XTextKey]= resx.GetString("RES_X", currentCulture);
      localizedResources[ResourceKey.YTextKey]= resx.GetString("RES_Y", currentCulture);
      localizedResources[ResourceKey.KeyPointXTextKey]= resx.GetString("RES_KEYPOINT_X", currentCulture);
      localizedResources[ResourceKey.KeyPointYTextKey]= resx.GetString("RES_KEYPOINT_Y", currentCulture);
      localizedResources[ResourceKey.KeyPointsTextKey]= resx.GetString("RES_KEYPOINTS_TEXT", currentCulture);
      localizedResources[ResourceKey.SelectWaveformTextKey]= resx.GetString("RES_SELECT_WAVEFORM", currentCulture);
      localizedResources[ResourceKey.EditGraphTextKey]= resx.GetString("RES_EDIT_GRAPH_TEXT", currentCulture);
    }

    /// <summary>
    /// This and the Create methods that follow build a new view on each call by passing the view
    /// model to the view's constructor. The factory does not cache or reuse views.
    /// </summary>
    public override FrameworkElement CreateRootMenuView(IRootMenuViewModel viewModel)
    {
      var navItemView = new RootMenuView(viewModel);
      return navItemView;
    }

    /// <summary>
    /// Root menu items and in-layout menu items share IMenuItemViewModel. The caller picks which
    /// view a given item gets by choosing the method.
    /// </summary>
    public override FrameworkElement CreateRootMenuItemView(IMenuItemViewModel viewModel)
    {
      return new RootMenuItemView(viewModel);
    }

    /// <summary>
    /// Both this and CreateUidGroupView accept an IMenuLayoutViewModel. The caller decides whether
    /// the same kind of model is shown as a whole layout or as a group.
    /// </summary>
    public override FrameworkElement CreateUidLayoutView(IMenuLayoutViewModel viewModel)
    {
      var layoutView = new UidLayoutView(viewModel);
      return layoutView;
    }

    public override FrameworkElement CreateInLayoutMenuView(IInLayoutMenuViewModel viewModel)
    {
      var navItemView = new InLayoutMenuView(viewModel);
      return navItemView;
    }

    public override FrameworkElement CreateInLayoutMenuItemView(IMenuItemViewModel viewModel)
    {
      return new InLayoutMenuItemView(viewModel);
    }

    /// <summary>
    /// Plugin, image and text content each get their own view type wrapping the matching view
    /// model.
    /// </summary>
    public override FrameworkElement CreateUidPluginView(IPluginViewModel viewModel)
    {
      var view = new PluginView(viewModel);
      return view;
    }

    public override FrameworkElement CreateUidImageView(IImageViewModel viewModel)
    {
      var navImageView = new ImageView(viewModel);
      return navImageView;
    }

    public override FrameworkElement CreateUidTextView(ITextViewModel viewModel)
    {
      var textView = new TextView(viewModel);
      return textView;
    }

    /// <summary>
    /// Unlike the other methods, this builds the tab view from layout settings rather than a view
    /// model and returns it through ITabView instead of FrameworkElement.
    /// </summary>
    public override ITabView CreateUidTabView(UidLayoutSettings layoutSettings)
    {
      return new TabView(layoutSettings);
    }

    public override FrameworkElement CreateUidPageView(IPageViewModel viewModel)
    {
      var pageView = new PageView(viewModel);
      return pageView;
    }

    public override FrameworkElement CreateUidGroupView(IMenuLayoutViewModel viewModel)
    {
      var groupView = new GroupView(viewModel);
      return groupView;
    }

    /// <summary>
    /// Chart views are created by reflection: the assembly is loaded by name, the view type is
    /// looked up by its full name, and it is constructed through a constructor that accepts the
    /// view model.
    /// </summary>
    public override FrameworkElement CreateUidChartView(IChartViewModel viewModel)
    {
      // Assembly.Load throws FileNotFoundException when the named assembly cannot be found. Once
      // it is loaded, later calls return the same loaded assembly.
      var executingAssembly = Assembly.Load("Fdi.Ui.View.SyncFusion");

      // Several chart types share a view. For example, Strip, Scope and Sweep all get ChartView,
      // HorizontalBar and VerticalBar both get BarChartView, and Gauge alone gets GaugeView.
      switch (viewModel.Type)
      {
        case Fdi.Ui.DataModel.ChartTypeT.Strip:
        case Fdi.Ui.DataModel.ChartTypeT.Scope:
        case Fdi.Ui.DataModel.ChartTypeT.Sweep:
          // GetType returns null for a type name the assembly lacks, which makes CreateInstance
          // throw ArgumentNullException. The as cast yields null if the created object is not a
          // FrameworkElement.
          return Activator.CreateInstance(executingAssembly.GetType("Fdi.Ui.View.SyncFusion.Chart.ChartView"), viewModel) as FrameworkElement;
        case Fdi.Ui.DataModel.ChartTypeT.Gauge:
          return Activator.CreateInstance(executingAssembly.GetType("Fdi.Ui.View.SyncFusion.Chart.GaugeView"), viewModel) as FrameworkElement;
        case Fdi.Ui.DataModel.ChartTypeT.HorizontalBar:
        case Fdi.Ui.DataModel.ChartTypeT.VerticalBar:
          return Activator.CreateInstance(executingAssembly.GetType("Fdi.Ui.View.SyncFusion.Chart.BarChartView"), viewModel) as FrameworkElement;
        // Any other chart type produces no view, so callers of this method must handle a null
        // result.
        default:
          return null;
      }
    }

    /// <summary>
    /// The graph view comes from the same assembly by the same reflection path, with a single view
    /// type for every graph.
    /// </summary>
    public override FrameworkElement CreateUidGraphView(IGraphViewModel viewModel)
    {
      var executingAssembly = Assembly.Load("Fdi.Ui.View.SyncFusion");
      return Activator.CreateInstance(executingAssembly.GetType("Fdi.Ui.View.SyncFusion.Graph.GraphView"), viewModel) as FrameworkElement;
    }

    /// <summary>
    /// Parameter view models of every kind go to one ParameterView through the shared
    /// IParameterViewModelBase interface.
    /// </summary>
    public override FrameworkElement CreateUidParameterView(IParameterViewModelBase viewModel)
    {
      var parameterView = new ParameterView(viewModel);
      return parameterView;
    }

    public override FrameworkElement CreateUidTableView(ITableViewModel viewModel)
    {
      var tableView = new TableView(viewModel);
      return tableView;
    }
    /// <summary>
    /// Table items accept any IViewModelBase, so a table row can hold content other than
    /// parameters.
    /// </summary>
    public override FrameworkElement CreateUidTableItemView(IViewModelBase viewModel)
    {
      var tableItemView = new TableItemView(viewModel);
      return tableItemView;
    }

    public override FrameworkElement CreateUidGridView(IGridViewModel viewModel)
    {
      var gridView = new GridView(viewModel);
      return gridView;
    }

    /// <summary>
    /// Action buttons, window buttons and the action area each wrap their own view model type.
    /// </summary>
    public override FrameworkElement CreateUidActionView(IActionViewModel viewModel)
    {
      var actionView = new ActionButtonView(viewModel);
      return actionView;
    }

    public override FrameworkElement CreateUidWindowButtonView(IWindowButtonViewModel viewModel)
    {
      var windowButtonView = new WindowButtonView(viewModel);
      return windowButtonView;
    }

    public override FrameworkElement CreateUidActionAreaView(IUipActionAreaViewModel viewModel)
    {
      var actionAreaView = new UipActionAreaView(viewModel);
      return actionAreaView;
    }

    /// <summary>
    /// View for a pending action, built around its view model like the content views above.
    /// </summary>
    public override FrameworkElement CreatePendingActionView(IPendingActionViewModel viewModel)
    {
      var pendingActionView = new PendingActionView(viewModel);
      return pendingActionView;
    }

    /// <summary>
    /// Hosts one layout item in its own window view.
    /// </summary>
    public override FrameworkElement CreateSingleLayoutItemWindowView(ISingleLayoutItemWindowViewModel viewModel)
    {
      var singleLayoutItemWindowView = new SingleLayoutItemWindowView(viewModel);
      return singleLayoutItemWindowView;
    }
  }
}
