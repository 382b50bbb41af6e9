/*
 * Converts between the adapter's DatasetState and the DTM library's ModificationInDtm. The mapping
 * loses information in one direction: both ValidModified and InvalidModified become
 * ModificationInDtm.ValidModified, so converting InvalidModified there and back yields
 * ValidModified.
 */
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using Fdt.Dtm.DataAccess;
using System;

namespace ZenbeFen.DtmAdapter.Extensions
{
    public static class DatasetStateExtensions
    {
        public static DatasetState ToDatasetState(
            this ModificationInDtm modificationInDtm)
        {
            switch (modificationInDtm)
            {
                case ModificationInDtm.AllDataLoaded:
                    return DatasetState.AllDataLoaded;
                case ModificationInDtm.ValidModified:
                    return DatasetState.ValidModified;
                case ModificationInDtm.Default:
                    return DatasetState.Default;
                default:
                    // Any other ModificationInDtm value, such as an integer cast to the enum,
                    // throws an ArgumentException that carries no message.
                    throw new ArgumentException();
            }
        }
        public static ModificationInDtm ToModificationInDtm(
            this DatasetState datasetState)
        {
            switch (datasetState)
            {
                case DatasetState.Default:
                    return ModificationInDtm.Default;
                case DatasetState.ValidModified:
                case DatasetState.InvalidModified:
                    return ModificationInDtm.ValidModified;
                case DatasetState.AllDataLoaded:
                    return ModificationInDtm.AllDataLoaded;
                default:
                    // An unmapped DatasetState value throws, and the message names the value it
                    // received.
                    throw new ArgumentOutOfRangeException($"{nameof(datasetState)}={datasetState} not supported");
            }
        }
    }
}
