using System;

namespace Fdi.Ui.Common.Attributes
{
	/// <summary>
	/// Marks a parameter that must not be null (a note for callers and code analysis).
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue)]
	internal sealed class NotNullAttribute : Attribute
	{
	}
}
