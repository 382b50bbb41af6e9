/*
 * Gives a function instance a fallback label. An instance whose function label is set passes
 * through untouched, while one with a null or empty label is copied into a new instance that
 * carries the replacement text.
 */
using ZenbeFen.FdiDtm.FunctionManagement;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement.Extensions
{
    public static class DtmFunctionInstanceExtensions
    {
        public static IDtmFunctionInstance ReplaceFunctionLabelIfEmpty(this IDtmFunctionInstance functionInstance, string labelReplacement)
        {
            if (string.IsNullOrEmpty(functionInstance.Function.Label))
            {
                // This builds new objects rather than assigning Label, so the passed instance
                // stays unchanged. For example, an empty label with replacement "Setup" yields a
                // copy with the same id, tooltip and lock level, labelled "Setup".
                return new DtmFunctionInstance
                       {
                           InstanceId = functionInstance.InstanceId,
                           Function = new DtmFunction
                                      {
                                          Id = functionInstance.Function.Id,
                                          Label = labelReplacement,
                                          ToolTip = functionInstance.Function.ToolTip,
                                          IsOnline = functionInstance.Function.IsOnline,
                                          EntityName = functionInstance.Function.EntityName
                                      },
                           IsModal = functionInstance.IsModal,
                           GuiLockLevel = functionInstance.GuiLockLevel
                       };
            }

            return functionInstance;
        }
    }
}
