/*
 * Base view model that hands all property-change notification to a
 * PropertyChangedNotificationProvider created for each instance; the PropertyChanged event,
 * SetProperty and both OnPropertyChanged overloads delegate to it.
 */
namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using ZenbeFen.Infrastructure.Diagnostics;
	using JetBrains.Annotations;

	public abstract class GuiViewModel : GuiServiceComponent, INotifyPropertyChanged
	{
		#region Constructors
		/// <summary>
		/// Passes a null environment to the base; the internal constructor below supplies one
		/// explicitly.
		/// </summary>
		protected GuiViewModel() : base(null)
        {
            PropertyChangedNotificationProvider = new PropertyChangedNotificationProvider(this);
        }

	    internal GuiViewModel(IGuiEnvironment env) : base(env)
		{
            PropertyChangedNotificationProvider = new PropertyChangedNotificationProvider(this);
        }
        #endregion

        #region Public Methods
        public override void Release()
		{
            // The provider is disposed before base.Release runs.
            PropertyChangedNotificationProvider.Dispose();

			base.Release();
		}
		#endregion

        #region Implementation of INotifyPropertyChanged
        private PropertyChangedNotificationProvider PropertyChangedNotificationProvider { get; }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are stored on the provider rather than on this class, so events are raised
            // from there too.
            add { PropertyChangedNotificationProvider.PropertyChanged += value; }
            remove { PropertyChangedNotificationProvider.PropertyChanged -= value; }
        }
        #endregion

        protected bool SetProperty<T>(Expression<Func<T>> property, T value)
        {
            // Returns whatever result the provider reports.
            return PropertyChangedNotificationProvider.SetProperty(property, value);
        }

        [JetBrains.Annotations.NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedNotificationProvider.OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChangedNotificationProvider.OnPropertyChanged(property);
        }
    }
}
