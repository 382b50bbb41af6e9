/*
 * Settable identity data of a dataset: a language id, a device type Guid and a tag string.
 */
namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    using System;

    internal interface IDtmDataset
    {
        int LanguageId
        {
            get;
            set;
        }

        System.Guid DeviceTypeId
        {
            get;
            set;
        }

        string Tag
        {
            get;
            set;
        }
    }
}
