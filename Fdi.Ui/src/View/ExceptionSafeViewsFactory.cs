/*
 * Decorates another ViewsFactory. Every Create override forwards to the wrapped factory through
 * Create<T>, which runs the call and, on any exception, writes the method name and the full
 * exception text to System.Diagnostics.Trace and to the optional ITrace, then returns null.
 * Callers therefore get null instead of an exception and must cope with a missing view.
 * SetLocalizedResources is forwarded directly, without this guard.
 */
namespace Fdi.Ui.View
{
	using System;
	using System.Globalization;
	using System.Windows;
	using Fdi.Frame;
	using Fdi.Ui.ViewModel;

	/// <summary>
	/// Wraps a views factory so that a view that fails to build does not break the caller: the
	/// exception is traced and the view comes back as null.
	/// </summary>
	internal sealed class ExceptionSafeViewsFactory : ViewsFactory
	{
		/// <summary>
		/// The factory that actually builds the views. It is required, and the constructor throws
		/// ArgumentNullException when it is null.
		/// </summary>
		private readonly ViewsFactory _viewsFactory;
		/// <summary>
		/// May be null, in which case Create logs only to System.Diagnostics.Trace.
		/// </summary>
		private readonly ITrace _trace;

		public ExceptionSafeViewsFactory(ViewsFactory viewsFactory, ITrace trace)
		{
			_viewsFactory = viewsFactory ?? throw new ArgumentNullException(nameof(viewsFactory));
			_trace = trace;
		}

		public override void SetLocalizedResources(LocalizedResources localizesResources, CultureInfo currentCulture)
		{
			// This call runs outside Create, so an exception from the wrapped factory reaches the
			// caller.
			_viewsFactory.SetLocalizedResources(localizesResources, currentCulture);
		}

		public override FrameworkElement CreateRootMenuView(IRootMenuViewModel viewModel)
		{
			// The lambda delays the call so that Create can run it inside its try block. nameof
			// supplies the label used in the log message.
			return Create(() => _viewsFactory.CreateRootMenuView(viewModel), nameof(CreateRootMenuView));
		}

		public override FrameworkElement CreateRootMenuItemView(IMenuItemViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateRootMenuItemView(viewModel), nameof(CreateRootMenuItemView));
		}

		public override FrameworkElement CreateUidLayoutView(IMenuLayoutViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidLayoutView(viewModel), nameof(CreateUidLayoutView));
		}

		public override FrameworkElement CreateInLayoutMenuView(IInLayoutMenuViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateInLayoutMenuView(viewModel), nameof(CreateInLayoutMenuView));
		}

		public override FrameworkElement CreateInLayoutMenuItemView(IMenuItemViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateInLayoutMenuItemView(viewModel), nameof(CreateInLayoutMenuItemView));
		}

		public override FrameworkElement CreateUidPluginView(IPluginViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidPluginView(viewModel), nameof(CreateUidPluginView));
		}

		public override FrameworkElement CreateUidImageView(IImageViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidImageView(viewModel), nameof(CreateUidImageView));
		}

		public override FrameworkElement CreateUidTextView(ITextViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidTextView(viewModel), nameof(CreateUidTextView));
		}

		public override ITabView CreateUidTabView(UidLayoutSettings layoutSettings)
		{
			// This method returns the ITabView interface, not a FrameworkElement. T is inferred as
			// ITabView, which meets the class constraint because interfaces are reference types.
			return Create(() => _viewsFactory.CreateUidTabView(layoutSettings), nameof(CreateUidTabView));
		}

		public override FrameworkElement CreateUidPageView(IPageViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidPageView(viewModel), nameof(CreateUidPageView));
		}

		public override FrameworkElement CreateUidGroupView(IMenuLayoutViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidGroupView(viewModel), nameof(CreateUidGroupView));
		}

		public override FrameworkElement CreateUidChartView(IChartViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidChartView(viewModel), nameof(CreateUidChartView));
		}

		public override FrameworkElement CreateUidGraphView(IGraphViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidGraphView(viewModel), nameof(CreateUidGraphView));
		}

		public override FrameworkElement CreateUidParameterView(IParameterViewModelBase viewModel)
		{
			return Create(() => _viewsFactory.CreateUidParameterView(viewModel), nameof(CreateUidParameterView));
		}

		public override FrameworkElement CreateUidTableView(ITableViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidTableView(viewModel), nameof(CreateUidTableView));
		}

		public override FrameworkElement CreateUidTableItemView(IViewModelBase viewModel)
		{
			return Create(() => _viewsFactory.CreateUidTableItemView(viewModel), nameof(CreateUidTableItemView));
		}

		public override FrameworkElement CreateUidGridView(IGridViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidGridView(viewModel), nameof(CreateUidGridView));
		}

		public override FrameworkElement CreateUidActionView(IActionViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidActionView(viewModel), nameof(CreateUidActionView));
		}

		public override FrameworkElement CreateUidWindowButtonView(IWindowButtonViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidWindowButtonView(viewModel), nameof(CreateUidWindowButtonView));
		}

		public override FrameworkElement CreateUidActionAreaView(IUipActionAreaViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateUidActionAreaView(viewModel), nameof(CreateUidActionAreaView));
		}

		public override FrameworkElement CreatePendingActionView(IPendingActionViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreatePendingActionView(viewModel), nameof(CreatePendingActionView));
		}

		public override FrameworkElement CreateSingleLayoutItemWindowView(ISingleLayoutItemWindowViewModel viewModel)
		{
			return Create(() => _viewsFactory.CreateSingleLayoutItemWindowView(viewModel), nameof(CreateSingleLayoutItemWindowView));
		}

		/// <summary>
		/// The class constraint lets the method return null for any T. Each call wraps exactly one
		/// call of create.
		/// </summary>
		private T Create<T>(Func<T> create, string factoryMethod) where T : class
		{
			try
			{
				return create();
			}
			catch (Exception e)
			{
				// {0} takes the method name and {1} the exception's ToString, which includes its
				// type, message, inner exceptions and stack trace, for example "CreateUidGraphView
				// failed: System.InvalidOperationException: ...". The invariant culture keeps the
				// text independent of the UI culture.
				string message = string.Format(CultureInfo.InvariantCulture, "{0} failed: {1}", factoryMethod, e);
				System.Diagnostics.Trace.WriteLine(message);
				// The null-conditional call skips this step when no ITrace was given. The event is
				// logged at Error level.
				_trace?.TraceEvent(TraceEventTypes.Error, string.Empty, message);
				// Null is the failure result for every factory method, CreateUidTabView included.
				return null;
			}
		}
	}
}
