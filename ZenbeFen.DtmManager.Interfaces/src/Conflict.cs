/*
 * Three kinds of conflict share a details text. Fixable ones also carry a type, an argument and a
 * resolve state, while warning and critical ones carry only the text.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
	using ZenbeFen.DtmManager.Interfaces.Services;

	public abstract class Conflict
	{
		public string Details { get; }

		protected Conflict(string details)
		{
			this.Details = details;
		}
	}

	public class FixableConflict : Conflict
	{
		public FixableConflictType FixableConflictType { get; }
		public object Arg { get; }
		public TriState ResolveState { get; set; }

		public FixableConflict(
			string details,
			FixableConflictType fixableConflictType,
			object arg)
			: base(details)
		{
			// A new fixable conflict starts as Unknown and stays so until a caller sets
			// ResolveState.
			ResolveState = TriState.Unknown;
			FixableConflictType = fixableConflictType;
			Arg = arg;
		}
	}

	public class WarningConflict : Conflict
	{
		public WarningConflict(string details)
			: base(details)
		{
		}
	}

	public class CriticalConflict : Conflict
	{
		public CriticalConflict(string details)
			: base(details)
		{
		}
	}
}
