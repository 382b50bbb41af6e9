namespace ZenbeFen.FdiDtm
{
    internal partial class FunctionManager
    {
        private sealed partial class FunctionInfoController
        {
            /// <summary>True when the device model has the menu a function stands for (e.g. "/diagnostic_root_menu").</summary>
            private bool DeviceMenuExist(string entityName)
            {
                return FunctionManager.DeviceModelManager.DeviceMenuExist(entityName);
            }
        }
    }
}
