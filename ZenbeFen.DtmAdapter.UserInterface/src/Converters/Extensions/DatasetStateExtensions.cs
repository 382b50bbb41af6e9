/*
 * Picks an image URI for a nullable dataset state. Null gives no image, and so does every state
 * except the four not-equal variants. Those four share one image name, which is resolved through
 * ToResourceUri.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions
{
    using System;

    using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;

    internal static class DatasetStateExtensions
    {
        /// <summary>
        /// The only image name this mapping produces. All four not-equal cases use it.
        /// </summary>
        private const string ValueNotEqual = "DatasetUnequalDevice.gif";

        public static Uri ToUri(this DatasetState? state)
        {
            if (!state.HasValue)
            {
                return null;
            }

            string resourceName;

            switch (state)
            {
                case DatasetState.NotEquals:
                case DatasetState.NotEqualsCached:
                case DatasetState.NotEqualsFindProject:
                case DatasetState.NotEqualsReadProject:
                    resourceName = ValueNotEqual;
                    break;

                // All other states, equal ones included, return null so that no image is shown.
                default:
                    return null;
            }

            return GuiResourceExtensions.ToResourceUri(resourceName);
        }
    }
}
