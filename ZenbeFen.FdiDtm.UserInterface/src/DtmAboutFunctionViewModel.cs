using System.Diagnostics;
using System.Windows.Input;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using Fdt;
using Fdt.Deployment;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Ui;
using Fdi.Ui.Common;

namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// View model for the DTM about dialog.
    /// </summary>
    /// <seealso cref="ZenbeFen.FdiDtm.UserInterface.ViewModel.GuiFunctionViewModel" />
    [DtmUserInterfaceFunction(1)]
    [DtmUserInterfaceFunctionControl(UiControlType.DocumentTarget)]
    public sealed class DtmAboutFunctionViewModel : GuiFunctionViewModel
    {
        /// <summary>
        /// Gets or sets the label device type information.
        /// </summary>
        /// <value>
        /// The label device type information.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDeviceTypeInformation { get; set; }

        /// <summary>
        /// Gets or sets the label manufacturer.
        /// </summary>
        /// <value>
        /// The label manufacturer.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelManufacturer { get; set; }

        /// <summary>
        /// Gets or sets the label device.
        /// </summary>
        /// <value>
        /// The label device.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDevice { get; set; }

        /// <summary>
        /// Gets or sets the label manufacturer contact.
        /// </summary>
        /// <value>
        /// The label manufacturer contact.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelManufacturerContact { get; set; }

        /// <summary>
        /// Gets or sets the label manufacturer URL.
        /// </summary>
        /// <value>
        /// The label manufacturer URL.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelManufacturerUrl { get; set; }

        /// <summary>
        /// Gets or sets the label FDI technology version of device description.
        /// </summary>
        /// <value>
        /// The label FDI technology version package.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelFdiPackageVersion { get; set; }

        /// <summary>
        /// Gets or sets the label FDI technology version package.
        /// </summary>
        /// <value>
        /// The label FDI technology version package.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelFdiTechnologyVersionPackage { get; set; }

        /// <summary>
        /// Gets or sets the label license.
        /// </summary>
        /// <value>
        /// The label license.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelLicense { get; set; }

        /// <summary>
        /// Gets or sets the label DTM information.
        /// </summary>
        /// <value>
        /// The label DTM information.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDtmInformation { get; set; }

        /// <summary>
        /// Gets or sets the label DTM product version.
        /// </summary>
        /// <value>
        /// The label DTM product version.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDtmProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the DTM product version.
        /// </summary>
        /// <value>
        /// The DTM product version.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string DtmProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the label DTM platform version.
        /// </summary>
        /// <value>
        /// The label DTM platform version.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDtmPlatformVersion { get; set; }

        /// <summary>
        /// Gets or sets the DTM platform version.
        /// </summary>
        /// <value>
        /// The DTM platform version.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string DtmPlatformVersion { get; set; }

        /// <summary>
        /// Gets or sets the label host FDI technology version.
        /// </summary>
        /// <value>
        /// The label host FDI technology version.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelFdiTechnologyVersionHost { get; set; }

        /// <summary>
        /// Gets or sets the FDI technology version host.
        /// </summary>
        /// <value>
        /// The FDI technology version host.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string FdiTechnologyVersionHost { get; set; }

        /// <summary>
        /// Gets or sets the label DTM website.
        /// </summary>
        /// <value>
        /// The label DTM website.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string LabelDtmWebsite { get; set; }

        /// <summary>
        /// Gets or sets the DTM website URL.
        /// </summary>
        /// <value>The DTM website URL.</value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string DtmWebsiteUrl { get; set; }

        /// <summary>
        /// Gets or sets the DTM powered by.
        /// </summary>
        /// <value>The DTM powered by.</value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string DtmPoweredBy { get; set; }

        /// <summary>
        /// Gets or sets the DTM compile year.
        /// </summary>
        /// <value>The DTM compile year.</value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string DtmCompileYear { get; set; }

        /// <summary>
        /// Gets or sets the navigate to hyperlink command.
        /// </summary>
        /// <value>
        /// The navigate to hyperlink command.
        /// </value>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ICommand NavigateToHyperlinkCommand { get; set; }

        /// <summary>
        /// Creates UI control that will be presented to the user.
        /// </summary>
        /// <returns>
        /// Created UI control.
        /// </returns>
        protected override IGuiFunctionView CreateControl()
        {
            return new DtmAboutFunctionView
            {
                DataContext = this
            };
        }

        /// <summary>
        /// Gets a value indicating whether DTM UI function detects provides its content to the user in online or offline mode.
        /// </summary>
        /// <value>
        /// DTM UI function operation mode.
        /// </value>
        public override UiOperationMode OperationMode
        {
            get
            {
                // display the about-box even in device offline
                return UiOperationMode.OfflineOnlyForDeviceConcern;
            }
        }

        /// <summary>
        /// Initializes the display mode of DTM's UI content.
        /// </summary>
        /// <param name="context">Calling context of type <see cref="ManualDtmOperation"/>.</param>
        protected override void InitializeOfflineContent(ManualDtmOperation context)
        {
            SetupCloseStandardAction();

            var content = IoC.GetInstance<AboutBoxContent>();

            SetProperty(() => DtmProductVersion, content.GetDtmProductVersion(Env.DtmDataPath));
            SetProperty(() => DtmPlatformVersion, content.DtmPlatformVersion);

            UpdateLabels();

            SetProperty(() => NavigateToHyperlinkCommand,
                new DelegateCommand(ExecuteNavigateToHyperlinkCommand, o => PrivateDialogEnabled));

            context.SetCompletedWithStateWorkaround();
        }

        /// <summary>
        /// Updates the DTM state information.
        /// </summary>
        /// <param name="dtmStateInformation">The DTM state information.</param>
        /// <param name="initializing">if set to <c>true</c> [initializing].</param>
        internal protected override void UpdateDtmStateInformation(IDtmStateInformation dtmStateInformation, bool initializing = false)
        {
            var language = Env.DtmLanguage;
            base.UpdateDtmStateInformation(dtmStateInformation, initializing);

            // check if language has changed (captions update)
            if (language != Env.DtmLanguage)
            {
                UpdateLabels();
            }
        }

        private void UpdateLabels()
        {
            var content = IoC.GetInstance<AboutBoxContent>();

            SetProperty(() => LabelDeviceTypeInformation, content.LabelDeviceTypeInformation);
            SetProperty(() => LabelManufacturer, content.LabelManufacturer);
            SetProperty(() => LabelDevice, content.LabelDevice);
            SetProperty(() => LabelManufacturerContact, content.LabelManufacturerContact);
            SetProperty(() => LabelManufacturerUrl, content.LabelManufacturerUrl);
            SetProperty(() => LabelFdiTechnologyVersionPackage, content.LabelFdiTechnologyVersionPackage);
            SetProperty(() => LabelLicense, content.LabelLicense);
            SetProperty(() => LabelDtmInformation, content.LabelDtmInformation);
            SetProperty(() => LabelDtmPlatformVersion, content.LabelDtmPlatformVersion);
            SetProperty(() => LabelDtmProductVersion, content.LabelDtmProductVersion);
            SetProperty(() => LabelFdiTechnologyVersionHost, content.LabelFdiTechnologyVersionHost);
            SetProperty(() => LabelFdiPackageVersion, content.LabelFdiPackageVersion);
            SetProperty(() => FdiTechnologyVersionHost, content.FdiTechnologyVersionHost);

            SetProperty(() => LabelDtmWebsite, content.LabelDtmWebsite);
            SetProperty(() => DtmWebsiteUrl, content.DtmWebsiteUrl);
            SetProperty(() => DtmPoweredBy, content.DtmPoweredBy);
            SetProperty(() => DtmCompileYear, content.DtmCompileYear);
        }

        /// <summary>
        /// Executes the navigate to hyperlink command.
        /// </summary>
        /// <param name="hyperlinkUri">The hyperlink URI.</param>
        private void ExecuteNavigateToHyperlinkCommand(object hyperlinkUri)
        {
            Process.Start(hyperlinkUri as string);
        }

        /// <summary>
        /// Releases memory resources allocated by instance.
        /// </summary>
        public override void Release()
        {
            base.Release();
            NavigateToHyperlinkCommand = null;
        }
    }
}
