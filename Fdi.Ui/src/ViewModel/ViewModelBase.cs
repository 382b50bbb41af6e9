using Fdi.Frame;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Threading;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Content;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.Common;
using System.Xml;
using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Base type of all view models.
	/// Contains some default behaviours of all view models such as:
	/// - Raising a <c>PropertyChanged</c> event
	/// - Access to cleanup functionality of overriding class via <see cref="IDisposable"/>
	/// </summary>
	/// <remarks>
	/// This abstract class should:
	/// - Provide behavior that is common to all viewmodels
	/// 
	/// It should NOT:
	/// - Implement any specific view logic
	/// - Atomic; functionally complete.
	/// </remarks>
	/// <remarks>
	/// Cannot be an interface due to possible type cast and realtime overrides interactions. 
	/// </remarks>
	public abstract class ViewModelBase : IViewModelBase
	{
		private readonly IUidRendererState _rendererState;
		private readonly bool _isAccessRestricted;

		private object _tag;

		private bool _isDisposed;

		private string _label = string.Empty;
		private string _help = string.Empty;

		internal ViewModelBase(IUidRendererState rendererState)
		{
			_rendererState = rendererState;
			// Read once here, so a later change to the settings does not affect this view model.
			_isAccessRestricted = rendererState.UidSettings.IsAccessRestricted;
		}

		#region Disposing

		/// <summary>
		/// Cannot be virtual due to type cast; when caller has a view model instance, it cannot call virtual method <see cref="Dispose(bool)"/>
		/// unless it was of type <see cref="IDisposable"/> explicitly.
		/// </summary>
		public void Dispose()
		{
			// A failure in a derived cleanup is traced and swallowed, so the finalizer is still
			// suppressed and Disposed still fires.
			try
			{
				Dispose(true);
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Failed to dispose view model {0}. Exception {1}", this, e);
			}

			GC.SuppressFinalize(this);

			// Disposed is raised after cleanup, including when Dispose(bool) threw.
			if (Disposed != null)
			{
				Disposed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Dispose internal objects. Can be overridden, but should only be called internally.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Once this is set, UpdateLayoutAndRaiseLayoutUpdatedEvent ignores any further
			// layouts.
			_isDisposed = true;
		}

		public event EventHandler Disposed;
		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;

			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		[Conditional("DEBUG"), DebuggerStepThrough]
		private void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,  
			// public, instance property on this object. 
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(this)[propertyName];
		}
		#endregion

		#region ILayoutUpdateViewModel

		/// <summary>
		/// UID user-visible Label, from <see cref="LabelT"/>.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set
			{
				// The event is raised only on a real change, so assigning the same text again
				// never triggers a rebinding.
				if (_label == value)
				{
					return;
				}
				_label = value;
				OnPropertyChanged("Label");
			}
		}
		
		/// <summary>
		/// Updatable user-visible help.
		/// </summary>
		public string Help
		{
			get { return _help; }
			set
			{
				// Empty or whitespace-only help is stored as null, so "" and "  " count as the
				// same value and raise no event when help is already null.
				if (string.IsNullOrWhiteSpace(value))
				{
					value = null;
				}

				if (_help != value)
				{
					_help = value;
					OnPropertyChanged("Help");
				}
			}
		}

		public CultureInfo CurrentCulture
		{
			get { return _rendererState.CurrentCulture; }
		}

		public RegionInfo CurrentCountry
		{
			get { return _rendererState.CurrentCountry; }
		}

		public LocalizedResources LocalizedResources
		{
			get { return _rendererState.LocalizedResources; }
		}

		public UidLayoutSettings LayoutSettings
		{
			get { return _rendererState.LayoutSettings; }
		}
		#endregion

		#region IUpdatableViewModel

		/// <summary>
		/// This event is raised whenever a new XML layout has been received.
		/// </summary>
		public event EventHandler LayoutUpdated;

		/// <summary>
		/// Updates the object int view model from new XML layout , if the layout has been changed. Then 
		/// raises a <c>LayoutUpdated</c> event.
		/// </summary>
		/// <param name="updatedLayout">New layout XML object</param>
		public void UpdateLayoutAndRaiseLayoutUpdatedEvent(object updatedLayout)
		{
			// Layouts arriving after disposal are dropped without raising LayoutUpdated.
			if (_isDisposed)
			{
				return;
			}

			Update(updatedLayout);
			RaiseLayoutUpdatedEvent();
		}

		protected virtual void RaiseLayoutUpdatedEvent()
		{
			if(LayoutUpdated != null)
			{
				LayoutUpdated(this, EventArgs.Empty);
			}
		}

		internal virtual void Update(object updatedLayout)
		{
			// Common updates on UID layout item types should be handled here. 
			// e.g. Most of the DataViewModelBase updates Label and Help .

			var commonLayoutLabelsHelps = updatedLayout as LabelT;
			this.Label = commonLayoutLabelsHelps == null ? string.Empty : commonLayoutLabelsHelps.Label;

			var commonLayoutHelps = updatedLayout as LabelHelpT;
			// Help is cleared the same way, and the Help setter turns the empty string into null.
			this.Help = commonLayoutHelps == null ? string.Empty : commonLayoutHelps.Help;
		}

		public Dispatcher OwnerThread
		{
			get { return _rendererState.Dispatcher; }
		}

		#endregion

		#region Utility Methods

		public void Trace(Fdi.Frame.TraceEventTypes eventType, string formatString, params object[] args)
		{
			if (_rendererState.Trace == null)
			{
				return;
			}

			// With no arguments the text is traced as it is, so braces in a plain message are not
			// parsed as format items.
			if (args == null || args.Length == 0)
			{
				this._rendererState.Trace.TraceEvent(eventType, String.Empty, formatString);
				return;
			}

			// Unlike GetLocalizedString, a format string that does not match args throws
			// FormatException to the caller here.
			string formattedString = string.Format(formatString, args);
			_rendererState.Trace.TraceEvent(eventType, String.Empty, formattedString);
		}

		/// <summary>
		/// Objects that are not IDisposable are ignored, and a failing Dispose is traced rather
		/// than rethrown.
		/// </summary>
		public void DisposeObject(object objectToDispose)
		{
			var disposable = objectToDispose as IDisposable;

			if (disposable == null)
			{
				return;
			}

			try
			{
				disposable.Dispose();
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Failed to dispose object {0}. Exception {1}", disposable, e);
			}
		}

		public object Tag
		{
			get { return _tag; }
			set
			{
				// Raised on every assignment, even when the same value is assigned again.
				_tag = value;
				OnPropertyChanged("Tag");
			}
		}

		public bool IsAccessRestricted
		{
			get { return _isAccessRestricted; }
		}

		internal void AsyncInitializeObject(IAsyncInitialization asyncInitialization, Action<Exception> continuation)
		{
			try
			{
				// The continuation runs exactly once on either path: through the completion
				// callback, or directly when Initialize throws synchronously.
				asyncInitialization.Initialize(exception => AsyncInitializeCompleted(asyncInitialization, exception, continuation));
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Exception in async initializion of object {0}. Exception {1}", asyncInitialization, e);
				// A throw from this continuation is not caught here and reaches the caller.
				continuation(e);
			}
		}

		private void AsyncInitializeCompleted(object objectToDispose, Exception exception, Action<Exception> continuation)
		{
			try
			{
				// Exceptions from the continuation are traced and stop here, so they never reach
				// the initializer that invoked the callback.
				continuation(exception);
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Exception in contiuation for async initialization of object {0}. Exception {1}", objectToDispose, e);
			}
		}

		internal void AsyncUninitializeObject(IAsyncUninitialization asyncUninitialization, Action<Exception> continuation)
		{
			try
			{
				asyncUninitialization.Uninitialize(exception => AsyncUninitializeCompleted(asyncUninitialization, exception, continuation));
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Exception in async Uninitialize call of object {0}. Exception {1}", asyncUninitialization, e);
				// As in AsyncInitializeObject, a synchronous failure is passed to the continuation
				// instead of being rethrown.
				continuation(e);
			}
		}

		private void AsyncUninitializeCompleted(object objectToDispose, Exception exception, Action<Exception> continuation)
		{
			try
			{
				continuation(exception);
			}
			catch (Exception e)
			{
				Trace(TraceEventTypes.Error, "Exception in contiuation for async uninitialization of object {0}. Exception {1}", objectToDispose, e);
			}
		}

		/// <summary>
		/// Refer T4 Generated Classes for 
		/// 1) Conversion reference for VariantT to UID primitive types
		/// 2) Bounds validation reference for UID primitive 
		/// </summary>
		/// <param name="variant"> VariantT Object</param>
		/// <returns>convert to double</returns>
		protected double Variant2Double(VariantT variant)
		{
			try
			{
				// A missing variant and any conversion failure both give 0, so callers cannot tell
				// them apart from a real zero.
				if(variant == null)
					return 0;

				// The item is formatted invariantly and then parsed with XmlConvert, so for
				// example 1.5 becomes "1.5" whatever the UI culture, and "INF" becomes infinity.
				return XmlConvert.ToDouble(Convert.ToString(variant.Item, CultureInfo.InvariantCulture));
			}
			catch(Exception ex)
			{
				Trace(TraceEventTypes.Warning, "{0}", "Failed to convert variant to double" + ex.Message);
				return 0;
			}
		}

		internal static string GetLocalizedString(LocalizedResources localizedResources, IUidRendererState rendererState, ResourceKey resourceKey, params object[] args)
		{
			var formatString = localizedResources[resourceKey] as string;

			if (String.IsNullOrEmpty(formatString))
			{
				// A missing or empty resource shows the key name itself, so the screen always has
				// some text.
				return resourceKey.ToString();
			}

			if (args == null || args.Length == 0)
			{
				return formatString;
			}

			try
			{
				return String.Format(formatString, args);
			}
			catch (Exception e)
			{
				var trace = rendererState.Trace;

				if (trace != null)
				{
					trace.TraceEvent(TraceEventTypes.Error, String.Empty, string.Format("Failed to format resource string. Key={0}, Exception={1}", resourceKey, e));
				}

				// When formatting fails, the unformatted resource text is shown and the error is
				// only traced.
				return formatString;
			}
		}

		/// <summary>
		/// Gets a given string value from localized resources for the view display, possibly Arguments formatted & replaced.
		/// </summary>
		/// <remarks>
		/// For example, we might retrieve the resource key "DEVICE_CHANGE_INDICATOR" 
		/// which returns the string  "Process variables changed on device". Then we might
		/// format that resource string as: 
		/// return GetLocalizedString( String.Format("{0} {1}", resourceString, ex.Message) );
		/// 
		/// where the ex.Message would be some secondary information.
		/// See also DeviceConfigurationViewModel.DelayedMessageOnDeviceConfigurationChange()
		/// </remarks>
		/// <param name="resourceKey">A resource string ID</param>
		/// <param name="args">Optional parameters used for writing resource into string format</param>
		/// <returns>Resource String</returns>
		internal string GetLocalizedString(ResourceKey resourceKey, params object[] args)
		{
			return GetLocalizedString(LocalizedResources, _rendererState, resourceKey, args);
		}

		/// <summary>
		/// The order of the checks matters only if a layout type derives from another type in this
		/// list; null or an unknown type gives null.
		/// </summary>
		internal static ContentType? GetContentType(object content)
		{
			if (content is ParameterT)
			{
				return ContentType.Variable;
			}
			else if (content is ChartT)
			{
				return ContentType.Chart;
			}
			else if (content is GraphT)
			{
				return ContentType.Graph;
			}
			else if (content is GridT)
			{
				return ContentType.Grid;
			}
			else if (content is ImageT)
			{
				return ContentType.Image;
			}
			else if (content is ActionT)
			{
				return ContentType.Method;
			}
			else if (content is PluginT)
			{
				return ContentType.Plugin;
			}
			else if (content is String)
			{
				return ContentType.StaticText;
			}
			else if (content is RowBreakT)
			{
				return ContentType.Rowbreak;
			}
			else if (content is ColumnBreakT)
			{
				return ContentType.Columnbreak;
			}
			return null;
		}
		#endregion
	}
}
