/*
 * Holds per-instance DTM environment state on top of the service environment base. NewInstance
 * resolves the environment from a container that has a fresh instance id registered. Assigning
 * DtmComponent later fills the paths, logger, operation, init data, device type and language from
 * the component's runtime information.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;

namespace ZenbeFen.FdiDtm
{
	internal sealed class DtmEnvironment: DtmServiceEnvironment, IDtmEnvironment
	{
        private IDtmComponent _DtmComponent;

		public DtmEnvironment([Inject] IServiceContainer ioc) : base(ioc)
		{
		}

		public override void Release()
		{
			_DtmComponent = null;
		    base.Release();
		}

		public static IDtmEnvironment NewInstance(object entryPoint = null)
		{
			DtmInstanceId ioc_instance_id = new DtmInstanceId();
		    
            DtmTestEnvironment.EntryPointCreated(ioc_instance_id, entryPoint);
            // A container supplied by the test environment for this id wins, and a null result
            // falls back to a fully populated new container.
            IServiceContainer ioc = DtmTestEnvironment.GetIoC(ioc_instance_id) ?? DtmServiceContainer.CreateNew();
            ioc.RegisterInstance(ioc_instance_id);
			IDtmEnvironment dtm_environment = ioc.GetInstance<IDtmEnvironment>();
			dtm_environment.DtmDataPath = DtmTestEnvironment.GetDtmDataPath(dtm_environment.InstanceId);
			return dtm_environment;
		}

        public DtmInitData DtmInitData { get; set; }

		public IDtmComponent DtmComponent
		{
			get => _DtmComponent;
			set
			{
				_DtmComponent = value;
				var runtime_information = value.RuntimeInformation;
				DtmSystemTag = runtime_information.DtmSystemTag;
				DtmRootPath = runtime_information.DtmRootPath;
				// A data path already set by NewInstance is kept, and only a null one falls back
				// to the path derived from the root path.
				DtmDataPath = DtmDataPath ?? DtmRootPath.ToDtmDataPath();
				Logger = value.Logger;
				AsyncOperation = value.DtmOperation;
				DtmInitData = DtmInitData.Parse(runtime_information.CustomSettings);
				ActiveDeviceType = (EddGuid)runtime_information.ActiveDeviceType;
				// Runs after DtmDataPath is settled so the settings load from the final folder.
				// Language detection follows and receives the filled-in environment.
				var product_settings = ProductSettings.FromFolder(DtmDataPath);
				IoC.RegisterInstance(product_settings);
				DtmLanguage = DtmLocalization.DetectDtmLanguage(this);
                ActiveDeviceTypeInfo = _DtmComponent.RuntimeInformation.GetDeviceType(ActiveDeviceType);
            }
		}

		public EddGuid ActiveDeviceType { get; set; }

		public ITypeConfiguration ActiveDeviceTypeInfo { get; set; }
	}
	
}
