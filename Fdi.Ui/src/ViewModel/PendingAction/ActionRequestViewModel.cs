using System;
using System.Collections.Generic;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.PendingAction
{
	/// <summary>
	/// Base of the view models of one request of a running action (method): the prompt, the
	/// buttons shown for it, and the UID response that answers it.
	/// </summary>
	public abstract class ActionRequestViewModel : ViewModelBase
	{
		private string _prompt;
		private IEnumerable<ButtonViewModel> _buttons;

		internal ActionRequestViewModel(IUidRendererState rendererState)
			: base(rendererState)
		{
		}

		/// <summary>
		/// The text the device shows for the request.
		/// </summary>
		public string Prompt
		{
			get => _prompt;
			set
			{
				if (_prompt == value)
				{
					return;
				}
				_prompt = value;
				OnPropertyChanged(nameof(Prompt));
			}
		}

		/// <summary>
		/// The buttons shown for the request.
		/// </summary>
		public IEnumerable<ButtonViewModel> Buttons
		{
			get => _buttons;
			protected set
			{
				_buttons = value;
				OnPropertyChanged(nameof(Buttons));
			}
		}

		/// <summary>
		/// Prepares the request (e.g. subscribes the parameter it shows); the continuation gets
		/// null on success. Requests that need nothing complete at once.
		/// </summary>
		internal virtual void Initialize(Action<UiEngineException> continuation)
		{
			continuation(null);
		}

		/// <summary>
		/// Builds the UID response document that answers the request.
		/// </summary>
		internal abstract string CreateResponseUidXml();

		/// <summary>
		/// Wraps the response data into an action response of the given type and serializes it.
		/// </summary>
		internal static string CreateResponseUidXmlHelper(ActionResponseType responseType, object responseData)
		{
			var uidLayoutInformation = new UidLayoutInformation
			{
				Item = new ActionResponseT { Item = responseData, ItemElementName = responseType }
			};
			return UidXmlSerializer.Serialize(uidLayoutInformation);
		}
	}
}
