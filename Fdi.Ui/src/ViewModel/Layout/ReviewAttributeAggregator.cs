using System;
using System.ComponentModel;

namespace Fdi.Ui.ViewModel.Layout
{
	/// <summary>
	/// Helper class for the review attribute aggregation.
	/// </summary>
	/// <remarks>
	/// Each layout aggregator has an AggregatedReview property that is true when the the Review
	/// property is true, or when the parent aggregator's AggregatedReview is true.
	/// For the root element, i.e. a menu without a parent, the Review value always equals the
	/// AggregatedReview value.
	/// </remarks>
	internal class ReviewAttributeAggregator : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// A child subscribes to its parent's PropertyChanged so that a parent AggregatedReview
		/// change can be forwarded when the child's own Review is false.
		/// </summary>
		internal ReviewAttributeAggregator(ReviewAttributeAggregator parent = null)
		{
			_parent = parent;
			if (parent != null)
			{
				_parent.PropertyChanged += OnParentPropertyChanged;
			}
		}

		void IDisposable.Dispose()
		{
			// Only instances with a parent hold a subscription, so a root has nothing to detach;
			// the flag makes repeated Dispose calls harmless.
			if (_disposed || _parent == null)
			{
				return;
			}

			_disposed = true;
			_parent.PropertyChanged -= OnParentPropertyChanged;
		}

		/// <summary>
		/// Gets or sets the raw value of the corresponding review attribute.
		/// </summary>
		public bool Review
		{
			get
			{
				return _review;
			}

			set
			{
				if (value == _review)
				{
					return;
				}

				_review = value;
				OnPropertyChanged("Review");

				// Only fire a change notification for the AggregatedReview when the new value for Review leads
				// to a change in the AggregatedReview flag, i.e. when there is no parent or
				// _parent.AggregatedReview is false.
				if (_parent == null || !_parent.AggregatedReview)
				{
					OnPropertyChanged("AggregatedReview");
				}
			}
		}

		/// <summary>
		/// Gets the aggregated value of the corresponding review attribute.
		/// </summary>
		public bool AggregatedReview
		{
			get
			{
				// Example: Review false with parent AggregatedReview true gives true; both false
				// gives false.
				return _parent == null ? _review : _review || _parent.AggregatedReview;
			}
		}

		/// <summary>
		/// Notifications cascade down the chain, because each child re-raises AggregatedReview,
		/// which its own children then handle in turn.
		/// </summary>
		private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			// When the own Review is true, AggregatedReview stays true whatever the parent does,
			// so no notification is raised.
			if (eventArgs.PropertyName != "AggregatedReview" || _review)
			{
				return;
			}

			OnPropertyChanged("AggregatedReview");
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		[System.Diagnostics.Conditional("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		private void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,
			// public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;
				// Fail silently
			}
		}

		#endregion INotifyPropertyChanged Members

		private readonly ReviewAttributeAggregator _parent;
		private bool _disposed = false;
		private bool _review = false;
	}
}
