/*
 * The constructor builds an image bound to the view model's animated source, with the static
 * ImageSource used when that source is null or cannot be bound. It also binds alignment,
 * visibility and a tooltip that shows the view model. Releasing the left button runs
 * ExecuteLinkCommand, and Dispose detaches the content and the data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Fdi.Ui.View.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews
{
    /// <summary>
    /// An image of the layout, aligned as the view model says. An image with a link (an action, a
    /// window, a dialog, a plug-in) runs the link when clicked.
    /// </summary>
    internal sealed class ImageView : ContentControl, IDisposable
    {
        private readonly IImageViewModel _viewModel;

        public ImageView(IImageViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Focusable = false;

            // Stretch None shows the image at its own size.
            var image = new Image { Stretch = System.Windows.Media.Stretch.None };
            // The fallback is the ImageSource value read once at construction. Later changes to it
            // are not picked up.
            image.SetBinding(Image.SourceProperty, new Binding(nameof(IImageViewModel.AnimatedImageSource))
            {
                TargetNullValue = viewModel.ImageSource,
                FallbackValue = viewModel.ImageSource
            });
            Content = image;

            SetBinding(HorizontalContentAlignmentProperty, nameof(IImageViewModel.ImageAlignment));
            SetBinding(VisibilityProperty, nameof(IContentViewModelBase.Visibility));

            var toolTip = new CustomToolTip();
            toolTip.SetBinding(ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(this, toolTip);

            // Only the cursor depends on the link type. A click still goes to ExecuteLinkCommand.
            if (viewModel.ImageLinkType != ImageLinkType.None)
            {
                Cursor = Cursors.Hand;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var command = _viewModel.ExecuteLinkCommand;
            // When the command is null or cannot run, the event stays unhandled and bubbles on.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        }

        public void Dispose()
        {
            Content = null;
            DataContext = null;
        }
    }
}
