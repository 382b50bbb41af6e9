/*
 * Maps UIP info to a window type and gives a localized display name for each window type.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Extensions
{
	using System;

	using ZenbeFen.FdiDtm.Common;
	using ZenbeFen.FdiDtm.Core;
	using ZenbeFen.FdiDtm.Core.Extensions;
	using ZenbeFen.FdiDtm.FdiLayer;

	internal static class FdiUipInfoExtension
	{
		public static UiEngineWindowType GetWindowType( this FdiUipInfo uipInfo )
		{
			// A null uipInfo yields UipDialog; otherwise Dialog style yields UipDialog and any
			// other style yields UipWindow.
			if ( uipInfo != null )
			{
				return uipInfo.Style == UipStyle.Dialog ? UiEngineWindowType.UipDialog : UiEngineWindowType.UipWindow;
			}

			return UiEngineWindowType.UipDialog;
		}

		public static string WindowTypeLoc( this UiEngineWindowType windowType, ILocalizer alize )
		{
			switch (windowType)
			{
				case UiEngineWindowType.Window:
					return "Window".Loc( alize );
				case UiEngineWindowType.Dialog:
					return "Dialog".Loc( alize );
				// Method and Action share the same localized text.
				case UiEngineWindowType.Method:
				case UiEngineWindowType.Action:
					return "Method".Loc( alize );
				case UiEngineWindowType.UipWindow:
					return "UIP Window".Loc( alize );
				case UiEngineWindowType.UipDialog:
					return "UIP Dialog".Loc( alize );
				case UiEngineWindowType.UipMessageBox:
					return "UIP Message".Loc( alize );
				default:
					// Any value without a case, including one cast from an undefined number,
					// throws here with that value attached.
					throw new ArgumentOutOfRangeException( "windowType", windowType, null );
			}
		}
	}
}
