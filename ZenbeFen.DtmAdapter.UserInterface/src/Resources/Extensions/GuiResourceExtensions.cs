namespace ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions
{
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;


    /// <summary>
    /// Represents the resource extensions which are used by the user interface.
    /// </summary>
    internal static class GuiResourceExtensions
    {
        /// <summary>
        /// Ensures that the pack:// and application:// uri scheme is registered for this application.
        /// </summary>
        static GuiResourceExtensions()
        {
            // The static constructor runs before any member is used, so the pack scheme is in
            // place before ToResourceUri builds a pack URI.
            EnsurePackAndApplicationUriSchemeIsRegistered();
        }


        /// <summary>
        /// Converts a string value to a resource URI.
        /// </summary>
        /// <param name="resourceRelativePath">
        /// The resource relative path.
        /// </param>
        /// <returns>
        /// The URI on success; <see langword="null"/> on failure.
        /// </returns>
        public static Uri ToResourceUri(this string resourceRelativePath)
        {
            // Null or empty paths give null rather than a URI to the folder itself, and
            // ToBitmapImage passes that null through.
            if (string.IsNullOrEmpty(resourceRelativePath))
            {
                return null;
            }

            // The path is appended as given, so "Icons/Ok.png" points into Resources/Icons of this
            // assembly; a leading slash would give a double slash.
            return new Uri("pack://application:,,,/ZenbeFen.DtmAdapter.UserInterface;component/Resources/" + resourceRelativePath, UriKind.Absolute);
        }


        /// <summary>
        /// Converts a resource URI to a bitmap image.
        /// </summary>
        /// <param name="resourceUri">
        /// The URI.
        /// </param>
        /// <returns>
        /// The bitmap image on success; <see langword="null"/> on failure.
        /// </returns>
        public static BitmapImage ToBitmapImage(this Uri resourceUri)
        {
            if (resourceUri == null)
            {
                return null;
            }

            // The result of CheckAccess is discarded, so this call never throws and never changes
            // the flow.
            Dispatcher.CurrentDispatcher.CheckAccess();

            var result = new BitmapImage();

            result.BeginInit();
            result.UriSource = resourceUri;
            // OnLoad reads the whole image during EndInit, so the resource stream is not held open
            // afterwards.
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.EndInit();
            // Freezing makes the image usable from threads other than the one that created it,
            // which bindings may need.
            result.Freeze();

            return result;
        }


        private static void EnsurePackAndApplicationUriSchemeIsRegistered()
        {
            // Reading Application.Current loads the WPF application type, whose static setup
            // registers the pack scheme; the value itself is thrown away.
            _ = Application.Current;
        }
    }
}
