namespace Fdi.Ui.View
{
	using System;
	using System.Reflection;
	using System.Windows;
	using System.Globalization;
	using Fdi.Ui.ViewModel;

	/// <summary>
	/// Provides facilities to create the various UI Presentation and
	/// Interaction View instances.
	/// </summary>
	/// <remarks>
	/// This class is internal. We cannot make it <see langword="internal"/>
	/// because FDI UI Plugin Framework uses <see cref="ViewsFactory"/>. But
	/// FDI UI Plugin Framework cannot be used by applications other than Fdi
	/// approved tools.
	/// </remarks>
	public abstract class ViewsFactory : IDisposable
	{
		/// <summary>
		/// Private instance.
		/// </summary>
		private static readonly ViewsFactory DefaultViewFactory;

		/// <summary>
		/// Static constructor.
		/// </summary>
		static ViewsFactory()
		{
			// Load <see cref="Fdi.Ui.View"/> to load ViewFactory implementation.
			// That is the only global way to have access Implementation.
			DefaultViewFactory = (ViewsFactory)System.Activator.CreateInstance(System.Reflection.Assembly.Load("Fdi.Ui.View").GetType("Fdi.Ui.View.DefaultViewFactory"));
		}

		/// <summary>
		/// Gets the presentation layer implementation.
		/// </summary>
		/// <value>The default.</value>
		internal static ViewsFactory Default
		{
			// Returns the instance created once in the static constructor, so every caller shares
			// the same factory for the life of the process.
			get
            {
                return DefaultViewFactory;
            }
		}

		/// <summary>
		/// Localized resources.
		/// </summary>
		/// <param name="localizesResources">Localized resources.</param>
		/// <param name="currentCulture">Current culture.</param>
		public virtual void SetLocalizedResources(LocalizedResources localizesResources, CultureInfo currentCulture)
        {
			// Each virtual member here forwards to the shared default factory. A derived factory
			// changes how one kind of view is built by overriding that member alone.
			DefaultViewFactory.SetLocalizedResources(localizesResources, currentCulture);
		}


		/// <summary>
		/// Root menu content.
		/// </summary>
		/// <param name="viewModel">Root view model builder.</param>
		public virtual FrameworkElement CreateRootMenuView(IRootMenuViewModel viewModel)
        {
			return DefaultViewFactory.CreateRootMenuView(viewModel);
		}

		/// <summary>
		/// Root menu item content.
		/// </summary>
		/// <param name="viewModel">Menu item view model builder.</param>
		public virtual FrameworkElement CreateRootMenuItemView(IMenuItemViewModel viewModel)
        {
			return DefaultViewFactory.CreateRootMenuItemView(viewModel);
		}

		/// <summary>
		/// UID layout content.
		/// </summary>
		/// <param name="viewModel">Layout view model builder.</param>
		public virtual FrameworkElement CreateUidLayoutView(IMenuLayoutViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidLayoutView(viewModel);
		}

		/// <summary>
		/// Create InLayoutMenuView.
		/// </summary>
		/// <param name="viewModel">IInLayoutMenuViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateInLayoutMenuView(IInLayoutMenuViewModel viewModel)
        {
			return DefaultViewFactory.CreateInLayoutMenuView(viewModel);
		}

		/// <summary>
		/// Create InLayoutMenuItemView.
		/// </summary>
		/// <param name="viewModel">IMenuItemViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateInLayoutMenuItemView(IMenuItemViewModel viewModel)
        {
			return DefaultViewFactory.CreateInLayoutMenuItemView(viewModel);
		}

		/// <summary>
		/// Plugin content.
		/// </summary>
		/// <param name="viewModel">Plugin view model builder.</param>
		public virtual FrameworkElement CreateUidPluginView(IPluginViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidPluginView(viewModel);
		}

		/// <summary>
		/// Image content.
		/// </summary>
		/// <param name="viewModel">Image view model builder.</param>
		public virtual FrameworkElement CreateUidImageView(IImageViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidImageView(viewModel);
		}

		/// <summary>
		/// Text content.
		/// </summary>
		/// <param name="viewModel">Text view model builder.</param>
		public virtual FrameworkElement CreateUidTextView(ITextViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidTextView(viewModel);
		}

		/// <summary>
		/// Create UidTabView.
		/// </summary>
		/// <param name="layoutSettings">Layout settings.</param>
		/// <returns>Framework element.</returns>
		public virtual ITabView CreateUidTabView(UidLayoutSettings layoutSettings)
        {
			return DefaultViewFactory.CreateUidTabView(layoutSettings);
		}

		/// <summary>
		/// Create UidPageView.
		/// </summary>
		/// <param name="viewModel">IPageViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidPageView(IPageViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidPageView(viewModel);
		}

		/// <summary>
		/// Create UidGroupView.
		/// </summary>
		/// <param name="viewModel">IMenuLayoutViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidGroupView(IMenuLayoutViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidGroupView(viewModel);
		}

		/// <summary>
		/// Create UidChartView.
		/// </summary>
		/// <param name="viewModel">IChartViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidChartView(IChartViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidChartView(viewModel);
		}

		/// <summary>
		/// Create UidGraphView.
		/// </summary>
		/// <param name="viewModel">IGraphViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidGraphView(IGraphViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidGraphView(viewModel);
		}

		/// <summary>
		/// Create UidParameterView.
		/// </summary>
		/// <param name="viewModel">IParameterViewModelBase.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidParameterView(IParameterViewModelBase viewModel)
        {
			return DefaultViewFactory.CreateUidParameterView(viewModel);
		}

		/// <summary>
		/// Create UidTableView.
		/// </summary>
		/// <param name="viewModel">ITableViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidTableView(ITableViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidTableView(viewModel);
		}

		/// <summary>
		/// Create UidTableItemView.
		/// </summary>
		/// <param name="viewModel">IViewModelBase.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidTableItemView(IViewModelBase viewModel)
        {
			return DefaultViewFactory.CreateUidTableItemView(viewModel);
		}

		/// <summary>
		/// Create UidGridView.
		/// </summary>
		/// <param name="viewModel">IGridViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidGridView(IGridViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidGridView(viewModel);
		}

		/// <summary>
		/// Create UidActionView.
		/// </summary>
		/// <param name="viewModel">IActionViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidActionView(IActionViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidActionView(viewModel);
		}

		/// <summary>
		/// Create UidWindowButtonView.
		/// </summary>
		/// <param name="viewModel">IWindowButtonViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidWindowButtonView(IWindowButtonViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidWindowButtonView(viewModel);
		}

		/// <summary>
		/// Create UidActionAreaView.
		/// </summary>
		/// <param name="viewModel">IUipActionAreaViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreateUidActionAreaView(IUipActionAreaViewModel viewModel)
        {
			return DefaultViewFactory.CreateUidActionAreaView(viewModel);
		}

		/// <summary>
		/// Create PendingActionView.
		/// </summary>
		/// <param name="viewModel">IPendingActionViewModel.</param>
		/// <returns>FrameworkElement.</returns>
		public virtual FrameworkElement CreatePendingActionView(IPendingActionViewModel viewModel)
        {
			return DefaultViewFactory.CreatePendingActionView(viewModel);
		}

		/// <summary>
		/// Create internal window view for method / method users.
		/// </summary>
		/// <param name="viewModel">ISingleLayoutItemWindowViewModel.</param>
		/// <returns>Return popup window.</returns>
		public virtual FrameworkElement CreateSingleLayoutItemWindowView(ISingleLayoutItemWindowViewModel viewModel)
        {
			return DefaultViewFactory.CreateSingleLayoutItemWindowView(viewModel);
		}

		/// <summary>
		/// Implements <see cref="IDisposable"/> pattern.
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed before any cleanup runs. The disposing path then runs,
			// and Disposed is raised last so listeners only see a factory that has already
			// released its resources.
			GC.SuppressFinalize(this);
			this.Dispose(true);
			// Handlers are optional. With no subscribers, disposal still completes and nothing is
			// raised.
			if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }
		
		/// <summary>
		/// Will be used by only internal classes.
		/// </summary>
		internal event EventHandler Disposed;

		/// <summary>
		/// Dispose internally.
		/// </summary>
		/// <param name="disposing">Bool value.</param>
		protected virtual void Dispose(bool disposing)
        {
		}
	}
}
