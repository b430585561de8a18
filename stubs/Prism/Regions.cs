// Stand-in for Prism (Prism.Regions): named ContentControl regions, navigation to views
// registered by name (a region keeps the views it has shown and shows one again when it is
// still a navigation target), and view discovery.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public class NavigationContext
    {
        public string Uri { get; }
        public NavigationContext(string uri) { Uri = uri; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, RegionNameChanged));

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        private static readonly Dictionary<string, ContentControl> Regions = new Dictionary<string, ContentControl>();
        private static readonly Dictionary<string, List<object>> Views = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, List<Action<ContentControl>>> Pending = new Dictionary<string, List<Action<ContentControl>>>();

        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container) { _container = container; }

        private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl becomes a region; Prism also adapts ItemsControl and Selector
            // hosts.
            if (!(d is ContentControl host) || !(e.NewValue is string name)) return;
            Regions[name] = host;
            if (Pending.TryGetValue(name, out var actions))
            {
                Pending.Remove(name);
                actions.ForEach(a => a(host));
            }
        }

        private static void WhenRegion(string regionName, Action<ContentControl> action)
        {
            if (Regions.TryGetValue(regionName, out var host)) { action(host); return; }
            if (!Pending.TryGetValue(regionName, out var actions)) Pending[regionName] = actions = new List<Action<ContentControl>>();
            actions.Add(action);
        }

        /// <summary>
        /// Unlike Prism, which reports a failed navigation when the region is not yet known, this
        /// stub queues the request and runs it once a host with that name appears.
        /// </summary>
        public void RequestNavigate(string regionName, string source)
        {
            WhenRegion(regionName, host =>
            {
                var context = new NavigationContext(source);
                if (host.Content is FrameworkElement old)
                {
                    (old as INavigationAware)?.OnNavigatedFrom(context);
                    (old.DataContext as INavigationAware)?.OnNavigatedFrom(context);
                }
                if (!Views.TryGetValue(regionName, out var views)) Views[regionName] = views = new List<object>();
                var view = views.Find(v => v.GetType().Name == source && IsNavigationTarget(v, context));
                if (view == null)
                {
                    // Views of this name that declined are dropped here, while Prism keeps them in
                    // the region beside the new view.
                    views.RemoveAll(v => v.GetType().Name == source);
                    views.Add(view = _container.Resolve(typeof(object), source));
                }
                host.Content = view;
                (view as INavigationAware)?.OnNavigatedTo(context);
                ((view as FrameworkElement)?.DataContext as INavigationAware)?.OnNavigatedTo(context);
            });
        }

        /// <summary>A view is shown again unless it or its DataContext declines the navigation.</summary>
        private static bool IsNavigationTarget(object view, NavigationContext context) =>
            (view as INavigationAware)?.IsNavigationTarget(context) != false
            && ((view as FrameworkElement)?.DataContext as INavigationAware)?.IsNavigationTarget(context) != false;

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            WhenRegion(regionName, host => host.Content = _container.Resolve(viewType));
            return this;
        }
    }
}
