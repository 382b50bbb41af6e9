/*
 * Moves a dialog to a location tied to a parent type, or resets it.
 */
using System;

namespace ZenbeFen.DtmManager.View.Interfaces
{
    public interface IDialogView
    {
        void SetDialogLocationTo(Type parentType);

        void ResetLocation();
    }
}
