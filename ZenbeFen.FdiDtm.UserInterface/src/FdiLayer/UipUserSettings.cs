/*
 * Loads and saves the user settings of one UIP. Each call builds a request message carrying the
 * UIP id, passes it to BeginSignal under a name that includes that id, and then calls EndSignal on
 * the result. The load path returns the settings list that EndSignal yields.
 */
using ZenbeFen.Infrastructure.LightInject;
using Fdi;
using Fdi.Frame;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;


namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{

    /// <summary>
    /// UipUserSettings class. Provides the API IUserSettings for a UI plugin.
    /// </summary>
    internal class UipUserSettings : GuiServiceComponent, IUserSettings
    {
        #region Fields

        /// <summary>
        /// Set once at construction, so each instance serves exactly one UIP.
        /// </summary>
        private readonly System.Guid _UipId;

        #endregion Fields

        #region Constructors

        public UipUserSettings([Inject] IGuiEnvironment environment, System.Guid uipId)
            : base( environment)
        {
            _UipId = uipId;
        }

        #endregion Constructors

        #region IUserSettings Members

        public FdiList<UserSetting> LoadUserSettings()
        {
            var request = new LoadUipUserSettingsRequestMessage(_UipId);
            // The signal name embeds the id, for example FdiDeviceModel.LoadUserSettings[<uip
            // guid>].
            var result = BeginSignal<FdiList<UserSetting>>(string.Format("FdiDeviceModel.LoadUserSettings[{0}]", _UipId), ExG.Ui.Exec, request, null, null);
            return EndSignal<FdiList<UserSetting>>(result);
        }

        public void SaveUserSettings(FdiList<UserSetting> settings)
        {
            var request = new SaveUipUserSettingsRequestMessage(_UipId, settings);
            // Uses the non-generic BeginSignal and EndSignal pair because saving returns nothing
            // to the caller.
            var result = BeginSignal(string.Format("FdiDeviceModel.SaveUserSettings[{0}]", _UipId), ExG.Ui.Exec, request, null, null);
            EndSignal(result);
        }

        #endregion IUserSettings Members

    }

}
