/*
 * Adapts catalog requests that arrive as untyped object arrays into typed calls on a
 * CatalogManager, reached through the IDtmInformation and IDtmInformation2 interfaces it
 * implements. Each method unpacks the array by position and returns the manager's result
 * unchanged.
 */
using Fdt100Interface = Jigfdt.Fdt100;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal sealed class CatalogManagerTypeProxy
    {
        #region Private data

        private readonly CatalogManager _CatalogManager;

        #endregion Private data

        #region Public properties

        /// <summary>
        /// Both properties return the same manager, only viewed through a different interface.
        /// </summary>
        public Fdt100Interface.IDtmInformation DtmInformation { get { return _CatalogManager; } }
        public Fdt100Interface.IDtmInformation2 DtmInformation2 { get { return _CatalogManager; } }

        #endregion Public properties

        #region Public methods

        public CatalogManagerTypeProxy(CatalogManager catalogManager)
        {
            _CatalogManager = catalogManager;
        }

        public object GetInformation(object[] parameters)
        {
            // The parameter array is not read here.
            return DtmInformation.GetInformation();
        }

        public object GetDeviceIdentificationInformation(object[] parameters)
        {
            // Slot 0 is the manufacturer id and slot 1 the device id; a non-string element throws
            // InvalidCastException, while a null element passes through as null.
            var manufacturerId = (string)parameters[0];
            var deviceId = (string)parameters[1];

            return DtmInformation2.GetDeviceIdentificationInformation(manufacturerId, deviceId);
        }
        #endregion Public methods
    }
}
