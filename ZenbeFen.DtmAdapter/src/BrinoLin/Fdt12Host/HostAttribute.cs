using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
	/// <summary>
	/// This attribute needs to be placed on the component classes that has the IHost interface implemented.
	/// It is used to notify the COM runtime to make the component visible as the main application component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class HostAttribute : Attribute
	{
		public HostAttribute( )
		{
		}
	}
}
