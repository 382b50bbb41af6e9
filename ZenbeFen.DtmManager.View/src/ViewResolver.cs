/*
 * Maps a view model to its view by naming convention, resolves the view through the injected
 * factory, and binds the view model as its DataContext. When no matching type is found, the view
 * model itself is returned.
 */
using System;
using System.Windows;

namespace ZenbeFen.DtmManager.View
{
    public class ViewResolver
    {
        private readonly Func<Type, object> _TypeResolver;

        public ViewResolver(Func<Type, object> typeResolver)
        {
            _TypeResolver = typeResolver;
        }

        public object GetView(object viewModel)
        {
            if (viewModel == null) return null;

            var viewType = Type.GetType(GetViewName(viewModel.GetType().FullName));
            if (viewType == null) return viewModel;

            var view = _TypeResolver.Invoke(viewType);
            SetDataContext(view, viewModel);
            return view;
        }

        private static void SetDataContext(object view, object viewModel)
        {
            (view as FrameworkElement).DataContext = viewModel;
        }

        private static string GetViewName(string viewModelName)
        {
            // Example: ZenbeFen.DtmManager.View.ViewModels.LoginViewModel becomes
            // ZenbeFen.DtmManager.View.Views.LoginView. The last five characters are cut without
            // checking them.
            return viewModelName.Substring(0, viewModelName.Length - "Model".Length).Replace(".ViewModels.", ".Views.");
        }
    }
}
