/*
 * Exposes the dataset manager's instance data through the IInstanceData and IData contracts
 * without creating the manager up front. The constructor only stores the injected Lazy handle. The
 * first member call reads its Value, and later calls reuse that same manager. Every method,
 * property and event accessor forwards to the object the manager returns, so the proxy keeps no
 * data or handlers of its own.
 */
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;

using Fdt.Dtm;
using Fdt.Dtm.DataAccess;
using System;

namespace ZenbeFen.FdiDtm.FdtLayer
{
	internal sealed class InstanceDataProxy : IInstanceData, IData
	{
		public InstanceDataProxy([Inject] Lazy<DatasetManager> datasetManager)
		{
			this._DatasetManager = datasetManager;
		}

		private readonly Lazy<DatasetManager> _DatasetManager;
		/// <summary>
		/// This is read again on every access rather than stored. Each call therefore reaches
		/// whatever InstanceData the manager reports at that moment.
		/// </summary>
		public IInstanceData InstanceData { get { return this._DatasetManager.Value.InstanceData; } }

		public IAsyncResult BeginGetDataInfo(Fdt.ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// IData members go through a cast to IData, while the IInstanceData members further
			// down use the property directly. The IAsyncResult returned here is the one the
			// underlying object created, and it is the token to pass back to CancelGetDataInfo or
			// EndGetDataInfo.
			return ((IData)this.InstanceData).BeginGetDataInfo(progress, callback, asyncState);
		}

		public void CancelGetDataInfo(IAsyncResult asyncResult)
		{
			((IData)this.InstanceData).CancelGetDataInfo(asyncResult);
		}

		public DataInfo EndGetDataInfo(IAsyncResult asyncResult)
		{
			return ((IData)this.InstanceData).EndGetDataInfo(asyncResult);
		}

		public IAsyncResult BeginRead(Fdt.FdtList<ReadRequest> readRequests, Fdt.ProgressCallback<Fdt.FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
		{
			return ((IData)this.InstanceData).BeginRead(readRequests, progress, callback, asyncState);
		}

		public void CancelRead(IAsyncResult asyncResult)
		{
			((IData)this.InstanceData).CancelRead(asyncResult);
		}

		public Fdt.FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult)
		{
			return ((IData)this.InstanceData).EndRead(asyncResult);
		}

		public IAsyncResult BeginWrite(Fdt.FdtList<WriteRequest> writeRequests, Fdt.ProgressCallback<Fdt.FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
		{
			return ((IData)this.InstanceData).BeginWrite(writeRequests, progress, callback, asyncState);
		}

		public void CancelWrite(IAsyncResult asyncResult)
		{
			((IData)this.InstanceData).CancelWrite(asyncResult);
		}

		public Fdt.FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult)
		{
			return ((IData)this.InstanceData).EndWrite(asyncResult);
		}

		public event DataInfoChangedEventHandler DataInfoChanged
		{
			// Handlers are attached to the underlying object, not the proxy. A removal only takes
			// effect on the object that InstanceData returns at the time it runs.
			add { ((IData)this.InstanceData).DataInfoChanged += value; }
			remove { ((IData)this.InstanceData).DataInfoChanged -= value; }
		}

		public ModificationInDtm ModifiedInDtm { get { return this.InstanceData.ModifiedInDtm; } }

		public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged
		{
			add { this.InstanceData.ModifiedInDtmChanged += value; }
			remove { this.InstanceData.ModifiedInDtmChanged -= value; }
		}

		public event DataInfoChangedEventHandler DataValueChanged
		{
			add { this.InstanceData.DataValueChanged += value; }
			remove { this.InstanceData.DataValueChanged -= value; }
		}
	}
}
