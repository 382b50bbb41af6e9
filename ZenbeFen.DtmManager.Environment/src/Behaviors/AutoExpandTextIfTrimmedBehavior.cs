/*
 * Widens a TextBlock whenever it reports trimmed text, checking once on load and again after each
 * size change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using ZenbeFen.DtmManager.Environment.Helpers;

namespace ZenbeFen.DtmManager.Environment.Behaviors
{
	public class AutoExpandTextIfTrimmedBehavior : Behavior<TextBlock>
	{
		private const int WidthOffset = 10;

		protected override void OnAttached()
		{
			AssociatedObject.SizeChanged += OnSizeChanged;
			AssociatedObject.Loaded += OnLoaded;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.SizeChanged -= OnSizeChanged;
			AssociatedObject.Loaded -= OnLoaded;
		}

		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			ExpandMessageBlock( sender as TextBlock );
		}

		private void OnSizeChanged( object sender, SizeChangedEventArgs e )
		{
			ExpandMessageBlock( sender as TextBlock );
		}

		private static void ExpandMessageBlock( TextBlock textBlock )
		{
			// An unset (NaN) Width falls back to the rendered ActualWidth, and each pass adds 10,
			// so 200 becomes 210. The resulting size change runs the check again, widening step by
			// step while the text stays trimmed.
			if( textBlock.IsTextTrimmed() )
				textBlock.Width = ( double.IsNaN( textBlock.Width ) ? textBlock.ActualWidth : textBlock.Width ) + WidthOffset;
		}
	}
}
