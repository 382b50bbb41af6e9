/*
 * Reads identification data from a PROFIBUS PA device over DPV1 through a communication provider,
 * as queued operations. The directory object is read by a chain of transactions, each started from
 * the previous one's callback, and the result or failure is stored in fields. The manufacturer id
 * read then takes the physical block's slot and index from that stored directory object. It
 * therefore succeeds only after a successful directory object read on the same instance; both
 * operations share one synchronous execution group.
 */
using System;
using System.Linq;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Interfaces;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.ProtocolSupport;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Profibus;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.PA
{
    internal sealed class PaDevice : DtmService
    {
        /// <summary>
        /// Added to the physical block's index to address the manufacturer id read.
        /// </summary>
        public const byte ManufacturerIdOffset = 10;

        #region Fields

        // Synchronous: the manufacturer id read needs the directory object read before it to have finished.
        private static readonly DtmOperationExecutionGroup ExgProfibusProtocolProvider = 
            new DtmOperationExecutionGroup("ProfibusProtocolProvider", 
                DtmOperationExecutionType.Synchronous,
                DtmOperationThreadType.Background);

        private readonly ICommunicationProvider _CommunicationProvider;

        /// <summary>
        /// Set only when the directory object read finishes; the manufacturer id operation depends
        /// on it.
        /// </summary>
        private DirectoryObject _DirectoryObject;

        /// <summary>
        /// Keeps the last directory object read failure, so the manufacturer id read can report a
        /// connection abort as such.
        /// </summary>
        private Exception _DirectoryObjectReadException;

        #endregion

        #region Constructors and Destructors

        public PaDevice(IDtmServiceEnvironment env, ICommunicationProvider communicationProvider)
            : base(env)
        {
            _CommunicationProvider = communicationProvider;
            _DirectoryObject = null;
            _DirectoryObjectReadException = null;
        }

        #endregion

        public DtmOperation EnqueueReadDirectoryObject()
        {
            // A fresh reader per call keeps each read's progress separate; the callbacks capture
            // it for the whole transaction chain.
            var directoryObjectReader = new DirectoryObjectReader();
            
            return StartManual("ReadDirectoryObject", ExgProfibusProtocolProvider, (operation, cancellationToken) =>
            {
                DoNextTransaction(operation, directoryObjectReader, cancellationToken);
            });
        }

        public DtmOperation<ushort> EnqueueReadManufacturerId()
        {
            return StartManual<ushort>("ReadManufacturerId", ExgProfibusProtocolProvider, (operation, cancellationToken) =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new FdtOperationCancelledException();
                }

                // Covers both a failed directory object read and one that was never run.
                if (_DirectoryObject == null)
                {
                    if (_DirectoryObjectReadException is FdtConnectionAbortedException)
                    {
                        // Rethrown as a connection abort with the stored exception as inner, so
                        // callers can tell a lost connection from other failures.
                        throw new FdtConnectionAbortedException("The directory object was not read successfully.", _DirectoryObjectReadException);
                    }

                    throw new FdtOperationFailedException("The directory object was not read successfully.");
                }

                // The operation completes from the callback, which sets either the result or the
                // exception.
                BeginReadValue(_DirectoryObject.PhysicalBlockEntry.Slot,
                    (byte) (_DirectoryObject.PhysicalBlockEntry.Index + ManufacturerIdOffset),
                    (ar) =>
                    {
                        try
                        {
                            var manufacturerId = EndReadValue(BytesConverter.ToUShort, ar);
                            operation.SetResult(manufacturerId);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(this, ex, "An unexpected error occurred while reading the manufacturerId from the physical block.");
                            operation.SetException(ex);
                        }
                    });
            });
        }

        /// <summary>
        /// Perform the next transaction within the directory object reader process
        /// </summary>
        private void DoNextTransaction(ManualDtmOperation readDirectoryObjectOperation, DirectoryObjectReader directoryObjectReader, DtmOperationCancellationToken cancellationToken)
        {
            _CommunicationProvider.BeginTransaction("ReadDirectoryObject", directoryObjectReader.GetNextTransaction(), ar =>
           {
               try
               {
                   // On cancellation EndTransaction is not called, and the operation fails through
                   // the catch below.
                   if (cancellationToken.IsCancellationRequested)
                   {
                       throw new FdtOperationCancelledException();
                   }

                   var transactionResponses = _CommunicationProvider.EndTransaction(ar);
                   directoryObjectReader.SetResponses(transactionResponses);

                   // Reading stops once the reader has finished (or failed); earlier states chain another
                   // transaction from inside this callback.
                   if (directoryObjectReader.CurrentState >= DirectoryObjectReader.State.Finished)
                   {
                       // The field is set before completion, so a manufacturer id read queued
                       // after this one sees it.
                       _DirectoryObject = directoryObjectReader.DirectoryObject;
                       readDirectoryObjectOperation.SetCompletedWithStateWorkaround();
                   }
                   else
                   {
                        // Do the next transaction
                        DoNextTransaction(readDirectoryObjectOperation, directoryObjectReader, cancellationToken);
                   }
               }
               catch (Exception ex)
               {
                   Logger.LogError(this, ex, "An exception occurred while reading the Directory Object.");
                   // Stored before the operation fails; _DirectoryObject is left unchanged.
                   _DirectoryObjectReadException = ex;

                   readDirectoryObjectOperation.SetException(ex);
               }
           }, null);
        }

        /// <summary>
        /// Sends a single DPV1 read for one slot and index; the callback must pass its handle to
        /// EndReadValue.
        /// </summary>
        private void BeginReadValue(byte slot, byte index, AsyncCallback callback, object asyncState = null)
        {
            var transactions = new FdtList<TransactionRequest>
            {
                new Dpv1ReadRequest(slot, index)
            };
            _CommunicationProvider.BeginTransaction("ReadIdentData", transactions, callback, asyncState);
        }

        private T EndReadValue<T>(Func<byte[], T> conversionFunc, IAsyncResult handle)
        {
            var transactionResponses = _CommunicationProvider.EndTransaction(handle);
            // Only the first response is used, matching the single request that BeginReadValue
            // sends.
            var response = CheckResponse(transactionResponses[0]);
            return conversionFunc(response.CommunicationData);
        }

        /// <summary>
        /// Throws unless the response is a DPV1 read response whose error bytes are all zero; a
        /// null ErrorCode counts as success.
        /// </summary>
        public static Dpv1ReadResponse CheckResponse(TransactionResponse response)
        {
            var dpv1ReadResponse = response as Dpv1ReadResponse;

            if (dpv1ReadResponse == null)
            {
                throw new FdtCommunicationErrorException("Unexpected type of response");
            }

            if (dpv1ReadResponse.ErrorCode != null)
            {
                var containsError = dpv1ReadResponse.ErrorCode.Any(error => error != 0);

                if (containsError)
                {
                    throw new FdtCommunicationErrorException("An error occurred while reading the Directory Object");
                }
            }
            return dpv1ReadResponse;
        }
    }

}
