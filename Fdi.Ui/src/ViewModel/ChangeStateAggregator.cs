using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// Aggregates the change states of the items of a layout (parameters, nested layouts) into
	/// one state: the most severe of them, in the order NotModified &lt; Modified &lt; Warning &lt;
	/// Error.
	/// </summary>
	/// <remarks>
	/// An aggregator made with a parent registers itself as a child of that parent, so a change
	/// deep down reaches every ancestor. It is itself an item with a change state (its
	/// aggregated state) and raises both "AggregatedChangeState" and "ChangeState".
	/// </remarks>
	internal sealed class ChangeStateAggregator : IItemWithChangeState, IDisposable
	{
		private readonly ChangeStateAggregator _parent;
		private readonly List<IItemWithChangeState> _children = new List<IItemWithChangeState>();
		private ChangeState _aggregatedChangeState = ChangeState.NotModified;
		private bool _disposed;

		internal ChangeStateAggregator(ChangeStateAggregator parent)
		{
			_parent = parent;
			_parent?.RegisterChild(this);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The most severe change state of the registered items.
		/// </summary>
		public ChangeState AggregatedChangeState => _aggregatedChangeState;

		ChangeState IItemWithChangeState.ChangeState => _aggregatedChangeState;

		internal void RegisterChild(IItemWithChangeState child)
		{
			if (child == null || _children.Contains(child))
			{
				return;
			}

			_children.Add(child);
			child.PropertyChanged += OnChildPropertyChanged;
			Recalculate();
		}

		internal void UnregisterChild(IItemWithChangeState child)
		{
			if (child == null || !_children.Remove(child))
			{
				return;
			}

			child.PropertyChanged -= OnChildPropertyChanged;
			Recalculate();
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			foreach (var child in _children)
			{
				child.PropertyChanged -= OnChildPropertyChanged;
			}
			_children.Clear();
			_parent?.UnregisterChild(this);
		}

		private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IItemWithChangeState.ChangeState))
			{
				Recalculate();
			}
		}

		private void Recalculate()
		{
			var aggregated = ChangeState.NotModified;
			foreach (var child in _children)
			{
				if (child.ChangeState > aggregated)
				{
					aggregated = child.ChangeState;
				}
			}

			if (aggregated == _aggregatedChangeState)
			{
				return;
			}

			_aggregatedChangeState = aggregated;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AggregatedChangeState)));
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IItemWithChangeState.ChangeState)));
		}
	}
}
