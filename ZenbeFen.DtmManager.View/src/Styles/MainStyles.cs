using System;
using System.Windows;

namespace ZenbeFen.DtmManager.View.Styles
{
    /// <summary>
    /// The styles of MainStyles.xaml that code sets on controls (the eye button of the password entry).
    /// </summary>
    internal static class MainStyles
    {
        private static readonly Lazy<ResourceDictionary> Resources = new Lazy<ResourceDictionary>(() =>
            new ResourceDictionary { Source = new Uri("/ZenbeFen.DtmManager.View;component/src/Styles/MainStyles.xaml", UriKind.Relative) });

        public static T GetResource<T>(string key)
        {
            return (T)Resources.Value[key];
        }
    }
}
