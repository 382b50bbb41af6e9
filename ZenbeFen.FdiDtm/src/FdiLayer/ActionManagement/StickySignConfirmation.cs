/*
 * Declares callback delegates for action requests and warning dialogs, plus a contract for
 * reporting action completion.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
	internal delegate void HandleActionRequest(object sender, BuiltinArgs args);
	internal delegate void WarningMessageDialog(string messageText, string details);

	internal interface INotifyComplete
	{
		void NotifyComplete(ActionResponse response);
	}
}
