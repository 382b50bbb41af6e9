/*
 * Toggles UiFunction.Enabled; a null function is ignored, so callers need not check for null
 * first.
 */
namespace ZenbeFen.FdiDtm.FunctionManagement.Extensions
{

	using Fdt.Dtm.Functions;

	internal static class UiFunctionExtensions
	{
		public static void Disable( this UiFunction function )
		{
			if ( function != null )
			{
				function.Enabled = false;
			}
		}

		public static void Enable( this UiFunction function )
		{
			if ( function != null )
			{
				function.Enabled = true;
			}
		}
	}
}
