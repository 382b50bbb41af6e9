using System;

namespace ZenbeFen.FdiDtm.Core.Extensions
{
    /// <summary>Releasing services that may or may not be DTM services.</summary>
    public static class DtmServiceExtensions
    {
        /// <summary>Releases <paramref name="service"/> when it is an <see cref="IDtmService"/>.</summary>
        public static void ReleaseDtmService(this object service)
        {
            (service as IDtmService)?.Release();
        }

        /// <summary>Releases the value of <paramref name="lazyService"/> if it was ever created.</summary>
        public static void ReleaseDtmService<T>(this Lazy<T> lazyService)
        {
            if (lazyService != null && lazyService.IsValueCreated)
            {
                ReleaseDtmService(lazyService.Value);
            }
        }
    }
}
