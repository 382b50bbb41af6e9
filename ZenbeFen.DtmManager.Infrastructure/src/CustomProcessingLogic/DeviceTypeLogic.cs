/*
 * Finds the package image closest in size to 80 by 80 pixels for one device type and exposes its
 * file path. Reading AppropriateImageSource runs the search when no path is held: each FovImage
 * document is resolved through the catalog locator against the deployment location, then opened
 * and measured, and the smallest size distance wins. Missing, unreadable or non-image files are
 * skipped; with none left the path is null.
 */
using System;
using System.IO;
using System.Drawing;

using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Infrastructure.CustomProcessingLogic
{
    public class DeviceTypeLogic
    {
        #region Fields
        /// <summary>
        /// Target width and height in pixels; the distance is the sum of both absolute gaps, e.g.
        /// 64×64 scores 32 and 100×80 scores 20, so 100×80 is chosen.
        /// </summary>
        private const double AppropriateImageSize = 80.0d;

        private readonly ICatalogLocator _CatalogLocator;

        private string _AppropriateImageSource;
        #endregion

        #region Properties
        public DeviceTypeObject DeviceType { get; }

        public string AppropriateImageSource
        {
            get
            {
                // A null result is not kept, so while no image qualifies every read repeats the
                // file search.
                if (String.IsNullOrEmpty(_AppropriateImageSource))
                {
                    LoadAppropriateImage();
                }

                return _AppropriateImageSource;
            }

            private set { _AppropriateImageSource = value; }
        }
        #endregion

        #region Constructor
        public DeviceTypeLogic(ICatalogLocator catalogLocator, DeviceTypeObject deviceType)
        {
            this._CatalogLocator = catalogLocator;
            this.DeviceType = deviceType;
        }
        #endregion

        #region Private methods
        private void LoadAppropriateImage()
        {
            // Starts at the largest double so any measured image replaces it; it stays there only
            // when nothing was measured.
            var appropriateImageDiff = Double.MaxValue;
            string appropriateImageLocation = null;

            foreach (var image in DeviceType.Package.Documents)
            {
                if (image.DocumentSource != DocumentSource.FovImage)
                    continue;

                var imageSource = _CatalogLocator.ResolveLocation(DeviceType.DeploymentLocation, image.DocumentFilePath);
                
                double imageDiff; 
                if (!TryGetImageDiff(imageSource, AppropriateImageSize, out imageDiff))
                    continue;

                // Strict less-than keeps the earlier of two equally close images, in the order of
                // the package documents.
                if (imageDiff < appropriateImageDiff)
                {
                    appropriateImageDiff = imageDiff;
                    appropriateImageLocation = imageSource;
                }
            }

            // last comparison is for safety purposes (when comparing double for equality)
            if (Math.Abs(appropriateImageDiff - Double.MaxValue) < 0.000001)
            {
                AppropriateImageSource = null;
                return;
            }

            AppropriateImageSource = appropriateImageLocation;
        }


        private static bool TryGetImageDiff(string imagePath, double appropriateSize, out double diff)
        {
            // An exception while reading or decoding, such as a file that is not a valid image,
            // reports failure instead of ending the search.
            try
            {
                var imageSize = GetImageSize(imagePath);
                if (imageSize == Size.Empty)
                {
                    diff = 0.0d;
                    return false;
                }

                var heightDiff = Math.Abs(appropriateSize - imageSize.Height);
                var widthDiff = Math.Abs(appropriateSize - imageSize.Width);

                diff = heightDiff + widthDiff;
            }
            catch
            {
                diff = 0.0d;
                return false;
            }

            return true;
        }


        private static Size GetImageSize(string imagePath)
        {
            if (!File.Exists(imagePath))
                return Size.Empty;
            
            // The whole file is read into memory first, so the file itself is not held open while
            // the image is decoded.
            using (var fileStream = new MemoryStream(File.ReadAllBytes(imagePath)))
            using (var image = Image.FromStream(fileStream))
            {
                return image.Size;
            }
        }
        #endregion
    }
}
