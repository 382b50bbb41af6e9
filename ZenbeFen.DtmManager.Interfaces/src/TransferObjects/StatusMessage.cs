/*
 * Status entry with caption, type and message lines; Messages starts empty, and ShowDetailsAction
 * holds an optional callback for details.
 */
using System;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class StatusMessage
	{
		public string Caption
		{
			get;
			set;
		}

		public StatusMessageType MessageType
		{
			get;
			set;
		}

		public List<string> Messages
		{
			get;
			set;
		} = new List<string>();

		public bool CanShowDetails
		{
			get;
			set;
		}

		public Action ShowDetailsAction
		{
			get;
			set;
		}
	}
}
