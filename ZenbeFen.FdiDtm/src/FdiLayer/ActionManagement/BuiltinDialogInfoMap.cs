/*
 * Locking map from transaction Guid to the response object awaiting that transaction's completion.
 */
using ZenbeFen.FdiDtm.Core.Extensions;
using System;

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  #region class BuiltinDialogInfoMap

  internal class BuiltinDialogInfoMap : IdentifierMapSynchronized<Guid, INotifyComplete>
  {
  }

  #endregion //class BuiltinDialogInfoMap
}
