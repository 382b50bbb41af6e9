/*
 * Reads UIPs as UipObject collections by package row or by guid, updates them and their
 * restriction, and gets or sets UIP settings through IUipSettingsLogic.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;
    using System.Security;
    using System.Threading.Tasks;

    public interface IUipService
    {
        ICollection<UipObject> GetByPackage(Package.Columns package);

        ICollection<UipObject> GetByGuid(string guid);

        void SetRestriction(UipObject uipObject, bool isRestricted);

        Task<IUipSettingsLogic> GetSettingsAsync();

        /// <summary>
        /// Setting the settings also takes a Conflicts value alongside the settings object.
        /// </summary>
        Task SetSettingsAsync(IUipSettingsLogic settings, Conflicts conflicts);

        void Update(UipObject uipObject);

        void SetDefaultUipSettings();
    }
}
