using System;
using Fdi.DeviceAccess;
using Fdi.Ui;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
	/// <summary>
	/// A "structure" to hold information about an ActionRequest, for mapping responses to requests
	/// </summary>
	public class InvokeActionInfo : IEquatable<InvokeActionInfo>
	{
		/// <summary>
		/// Creates a new instance of the InvokeActionInfo class
		/// </summary>
		public InvokeActionInfo(NodeSpecifier node, IPendingAction pendingAction, int functionId)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			if (String.IsNullOrEmpty(node.NodePath))
			{
				throw new InvalidOperationException("node.NodePath");
			}

			if (pendingAction == null)
			{
				throw new ArgumentNullException("pendingAction");
			}

			FunctionId = functionId;
			_Node = node;
			_PendingAction = pendingAction;

			// Each instance gets a new id, so two requests built from the same node, action and
			// function id never compare equal.
			_InvokeId = Guid.NewGuid();
		}

		private readonly NodeSpecifier _Node;
		private readonly IPendingAction _PendingAction;
		private readonly Guid _InvokeId;

		public int FunctionId { get; }

		/// <summary>
		/// Irrespective of the references all this stuff is immutable
		/// </summary>
		public Guid InvokeId
		{
			get { return _InvokeId; }
		}

		/// <summary>
		/// Irrespective of the references all this stuff is immutable
		/// </summary>
		public IPendingAction PendingAction
		{
			get { return _PendingAction; }
		}

		/// <summary>
		/// Irrespective of the references all this stuff is immutable
		/// </summary>
		public NodeSpecifier Node
		{
			get { return _Node; }
		}

		// WP 184, needed to free up DMS while dialog is showing
		public ManualDtmOperation Context { get; set; }

		public override string ToString()
		{
			return String.Format("InvokeActionId={0}; Node={1}", _InvokeId, _Node.NodePath);
		}

		#region IEquatable<InvokeActionInfo> Members

		public bool Equals(InvokeActionInfo other)
		{
			// natural null case
			if (other == null)
			{
				return false;
			}

			// stupid or utterly certain
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Only the invoke id counts; Node, PendingAction, FunctionId and Context are ignored.
			return InvokeId.Equals(other.InvokeId);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Requires the exact same runtime type, so a derived instance never equals a base one
			// here.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((InvokeActionInfo)obj);
		}

		public override int GetHashCode()
		{
			// Hashes only the id to match Equals, so setting Context leaves the hash code
			// unchanged.
			return InvokeId.GetHashCode();
		}

		public static bool operator ==(InvokeActionInfo left, InvokeActionInfo right)
		{
			// object.Equals is true for two nulls, false for one null, and otherwise calls the
			// virtual Equals.
			return Equals(left, right);
		}

		public static bool operator !=(InvokeActionInfo left, InvokeActionInfo right)
		{
			return !Equals(left, right);
		}

		#endregion IEquatable<InvokeActionInfo> Members
	}
}
