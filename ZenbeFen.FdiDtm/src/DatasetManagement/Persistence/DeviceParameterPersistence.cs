namespace ZenbeFen.FdiDtm.DatasetManagement.Persistence
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Fdi.DeviceModelServices.Managed;
    using ZenbeFen.FdiDtm.Common;

    /// <summary>One offline parameter value of the device model as kept in the dataset: its node path and its value as text.</summary>
    [DataContract(Namespace = CurrentPersistence.Namespace)]
    internal sealed class DeviceParameterPersistence
    {
        public DeviceParameterPersistence(string path, string data)
        {
            Path = path;
            Data = data;
        }

        [DataMember]
        public string Data { get; set; }

        [DataMember]
        public string DataType { get; set; }

        [DataMember]
        public string Path { get; set; }

        public Parameter ToParameter() => new Parameter(Path, Data);
    }

    /// <summary>The offline parameter values of an instance (subset "iDTM.FDI.DeviceSettings.Persistence").</summary>
    [CollectionDataContract(Namespace = CurrentPersistence.Namespace)]
    internal sealed class DeviceParameterPersistenceCollection : List<DeviceParameterPersistence>
    {
        public DeviceParameterPersistenceCollection()
        {
        }

        public DeviceParameterPersistenceCollection(IEnumerable<DeviceParameterPersistence> items) : base(items)
        {
        }
    }

    /// <summary>A setting a UIP stores for itself.</summary>
    [DataContract(Namespace = CurrentPersistence.Namespace)]
    internal sealed class UserSettingPersistence
    {
        public UserSettingPersistence(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    /// <summary>The settings of one UIP (subset per UIP id).</summary>
    [CollectionDataContract(Namespace = CurrentPersistence.Namespace)]
    internal sealed class UserSettingPersistenceCollection : List<UserSettingPersistence>
    {
        public UserSettingPersistenceCollection()
        {
        }

        public UserSettingPersistenceCollection(IEnumerable<UserSettingPersistence> items) : base(items)
        {
        }
    }

    /// <summary>Brings values into the data contracts the dataset stores.</summary>
    internal static class PersistenceDataContractExtensions
    {
        public static DeviceParameterPersistenceCollection ToDataContract(this IEnumerable<Parameter> parameters)
            => new DeviceParameterPersistenceCollection(parameters.Select(p => new DeviceParameterPersistence(p.NodePath, p.Value)));

        public static UserSettingPersistenceCollection ToDataContract(this IEnumerable<UserSettingPersistence> settings)
            => new UserSettingPersistenceCollection(settings);
    }
}
