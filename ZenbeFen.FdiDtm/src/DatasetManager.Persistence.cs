using System.Linq;

namespace ZenbeFen.FdiDtm
{
    internal sealed partial class DatasetManager
    {
        /// <summary>
        /// Gives the device model services back the offline parameter values kept in the dataset (nothing to do
        /// when none are kept yet).
        /// </summary>
        private void RestorePersistentData()
        {
            var parameters = this.ReadDeviceParameter();
            if (parameters.Count > 0)
            {
                var restore = this.DeviceModelManager.StartDmsCall(ExG.Exec, this.Dms.StartSetOfflineParameters, parameters.AsEnumerable());
                if (!restore.TryGetResult(out System.Exception exception))
                {
                    this.Logger.LogError(this, exception, "The stored device parameters could not be restored");
                }
            }
        }
    }
}
