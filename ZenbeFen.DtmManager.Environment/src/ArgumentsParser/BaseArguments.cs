/*
 * Base class for argument sets that ArgumentsParser fills in. It carries the usage text, the raw
 * arguments, a built-in help flag, the notifications collected while parsing, and an abstract
 * Validate hook that runs after parsing.
 */
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Environment.ArgumentsParser
{
	public abstract class BaseArguments
	{
		private string[] _RawArguments;

		public string[] RawArguments
		{
			protected get => _RawArguments;
			// Keeps a copy, so later changes to the caller's array don't show here.
			set => _RawArguments = value.Clone() as string[];
		}

		public string Usage { get; set; }
		public bool HasNotifications => Notifications.Count > 0;

		[ArgumentDetails( "-?|-Help", "Display help" )]
		public bool ShowHelp { get; set; }

		public abstract void Validate();

		public readonly List<string> Notifications = new List<string>();
	}
}
