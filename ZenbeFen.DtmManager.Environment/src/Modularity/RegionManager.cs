using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Environment.Modularity
{
    /// <summary>
    /// Regions are elements marked in XAML with RegionManager.RegionName. A request shows the view of the given type
    /// (taken from the container) in the region: a ContentControl shows one view at a time, an ItemsControl or a
    /// Panel adds each view once. A request made before its region is loaded waits until the region appears.
    /// The view models (DataContext) that are INavigationAware are told when their view is shown and replaced.
    /// Requests from other threads are carried out on the application's thread.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, DependencyObject> Regions = new Dictionary<string, DependencyObject>();

        private static readonly List<KeyValuePair<string, object>> Pending = new List<KeyValuePair<string, object>>();

        private readonly IServiceFactory _ServiceFactory;

        public RegionManager(IServiceFactory serviceFactory)
        {
            _ServiceFactory = serviceFactory;
        }

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public void RequestNavigate(string regionName, Type type)
        {
            // Events may come from a worker thread (e.g. the login's authorization): views are made and shown on the
            // application's thread.
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.Invoke(() => RequestNavigate(regionName, type));
                return;
            }
            var view = _ServiceFactory.GetInstance(type);
            if (Regions.TryGetValue(regionName, out var region))
                Show(region, view);
            else
                Pending.Add(new KeyValuePair<string, object>(regionName, view));
        }

        private static void OnRegionNameChanged(DependencyObject region, DependencyPropertyChangedEventArgs e)
        {
            var name = (string)e.NewValue;
            if (name == null) return;
            Regions[name] = region;
            foreach (var request in Pending.FindAll(p => p.Key == name))
            {
                Pending.Remove(request);
                Show(region, request.Value);
            }
        }

        private static void Show(DependencyObject region, object view)
        {
            switch (region)
            {
                case ContentControl contentControl:
                    if (ReferenceEquals(contentControl.Content, view)) return;
                    var previous = contentControl.Content;
                    contentControl.Content = view;
                    (DataContextOf(previous) as INavigationAware)?.OnNavigateFrom();
                    break;
                case ItemsControl itemsControl:
                    if (itemsControl.Items.Contains(view)) return;
                    itemsControl.Items.Add(view);
                    break;
                case Panel panel:
                    if (panel.Children.Contains((UIElement)view)) return;
                    panel.Children.Add((UIElement)view);
                    break;
                default:
                    throw new InvalidOperationException("A region must be a ContentControl, an ItemsControl or a Panel: " + region.GetType());
            }
            (DataContextOf(view) as INavigationAware)?.OnNavigateTo(null);
        }

        private static object DataContextOf(object view)
        {
            return (view as FrameworkElement)?.DataContext;
        }
    }
}
