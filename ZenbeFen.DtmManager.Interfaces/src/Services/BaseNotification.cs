/*
 * Notification flags are set by Handle and Cancel; only subclasses can clear them again.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
	public abstract class BaseNotification
	{
		public bool IsHandled
		{
			get;
			protected set;
		}

		public bool IsCanceled
		{
			get;
			protected set;
		}

		public void Handle()
		{
			this.IsHandled = true;
		}

		public void Cancel()
		{
			this.IsCanceled = true;
		}
	}
}
