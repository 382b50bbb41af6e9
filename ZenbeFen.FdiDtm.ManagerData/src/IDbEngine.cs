/*
 * Declares the database reads that DbEngine implements for device types, translations, Uip records
 * and options; DbLocalizer depends only on this contract.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;
using System;
using System.Collections.Generic;


namespace ZenbeFen.FdiDtm.ManagerData
{
    internal interface IDbEngine
    {
        DbDeviceType GetDeviceType(Guid identifier);

        IEnumerable<DbDeviceType> GetDeviceTypes();

        IEnumerable<DbTranslation> GetTranslations(string key, string language = null);

        DbUipInformation GetUipInformation(Guid uipId);

        Dictionary<string, string> GetOptions();
    }
}
