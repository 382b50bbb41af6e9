/*
 * Predicates testing an FdtUserLevel for Observer or Operator; FdtUserInformation uses them to
 * pick the Fdt user level.
 */
namespace ZenbeFen.DtmAdapter.Core.Extensions
{
	internal static class FdtUserLevelExtensions
	{
		public static bool IsObserver(this FdtUserLevel userLevel)
		{
			return userLevel == FdtUserLevel.Observer;
		}

		public static bool IsOperator(this FdtUserLevel userLevel)
		{
			return userLevel == FdtUserLevel.Operator;
		}
	}
}
