/*
 * Converts between EditContext and EditContextReference by copying the identifier and type across
 * in each direction, and tests whether a reference has the online type.
 */
using System;

namespace ZenbeFen.FdiDtm.FdiLayer.Extensions
{
    using Fdi.DeviceModelServices.Managed;

    public static class EditContextReferenceExtensions
    {
        public static EditContextReference ToEditContextReference(this EditContext editContext)
        {
            return new EditContextReference(editContext.Id, editContext.Type);
        }

        public static EditContext ToEditContext(this EditContextReference editContextReference)
        {
            return new EditContext(editContextReference.Identifier, editContextReference.EditContextType);
        }

        /// <summary>
        /// Any edit context type other than EditContextType.Online yields false.
        /// </summary>
        public static bool IsOnline(this EditContextReference editContextReference)
        {
            return editContextReference.EditContextType == EditContextType.Online;
        }
    }
}
