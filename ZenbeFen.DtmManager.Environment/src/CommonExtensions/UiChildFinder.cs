/*
 * Depth-first search of the visual tree below an element for the first descendant of exactly the
 * given type, optionally also matching its Name; a null start returns null.
 */
using System.Windows;
using System.Windows.Media;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	public static class UiChildFinder
	{
		public static DependencyObject FindChild(this DependencyObject reference, string childName, System.Type childType)
		{
			DependencyObject foundChild = null;

			if( reference == null )
				return null;

			var childrenCount	= VisualTreeHelper.GetChildrenCount( reference );

			for( var i = 0; i < childrenCount; i++ )
			{
				var child = VisualTreeHelper.GetChild( reference, i );

				// Types are compared exactly, so subclasses don't match, and a child of the right
				// type but the wrong name is skipped without searching its own children.
				if( child.GetType() != childType )
				{
					// recursively drill down the tree
					foundChild = FindChild( child, childName, childType );

					if( foundChild != null )
						break;
				}
				else
				{
					if( !string.IsNullOrEmpty( childName ) )
					{
						if( !( child is FrameworkElement frameworkElement ) || frameworkElement.Name != childName )
							continue;

						foundChild = child;
						break;
					}

					foundChild = child;
					break;
				}
			}

			return foundChild;
		}
	}
}
