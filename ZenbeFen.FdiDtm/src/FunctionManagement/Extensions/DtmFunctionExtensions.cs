/*
 * Builds a UiFunction from a DtmFunctionInfo's id, label and tooltip plus the given enabled,
 * visibility and application-id settings.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Extensions
{
	using System;

	using Fdt;
	using Fdt.Dtm.Functions;
	using ApplicationId = Fdt.ApplicationId;
	
	public static class DtmFunctionExtensions
	{

		public static UiFunction ToUiFunction( this DtmFunctionInfo function, bool enabled = true, bool visible = true, ApplicationId? applicationId = null )
		{
			// The fourth argument takes the inverse of visible, so the default visible = true
			// passes false.
			UiFunction uiFunction = new UiFunction(function.Id, function.Label, enabled, !visible);
			uiFunction.Descriptor = function.ToolTip;
			uiFunction.ApplicationId = applicationId;

			return uiFunction;
		}
	}
}
