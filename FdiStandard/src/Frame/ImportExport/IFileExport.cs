using System;
using Fdi.Frame;
using Fdi.Dtm;
using Fdi.Dtm.Ui;

namespace Fdi.Frame.ImportExport
{
    /// <summary>
    /// The interface may be used by a DTM to perform a file import into device. For example, the extensibility interface Export Command may call these operations. 
    /// The DTM may use its own (background) thread to raise this request to the Host. If the operation is cancelled, Host shall close the import operation ignoring all imported data.
    /// </summary>
    public interface IFileExport
    {
        /// <summary>
        /// Inits export of a file by presenting a dialog like Windows "Save as...". The operation is cancellable.
        /// </summary>
        /// <param name="suggestedFileName">May be null or the file name.</param>
        /// <param name="filter">The filter which the Host shall propose for the selection of the file name. May be null.</param>
        /// <param name="suggestedFilterIndex">The index of the suggested file format. It has a value between 1 and the number of filters.</param>
        /// <param name="callback">Reference to a callback method to be called when the operation is completed.
        /// May be null if this operation is synchronous.
        /// </param>
        /// <param name="asyncState">User defined object to be passed to the callback. May be null.</param>
        /// <returns>If this is an asynchronous operation, then this method shall return a non- null object that implements the System.IAsyncResult interface.
        /// If this is a synchronous operation, then this method shall return null.
        /// </returns>
        /// <exception cref="FdiCommunicationException">Thrown if there was a hardware communication error.</exception>
        /// <exception cref="FdiOutOfMemoryException">Thrown if there was not enough memory resources on the device submitted with the DTM to perform the requested operation.</exception>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        IAsyncResult BeginInitExport( string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the initialization of Export operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <returns>A structure containing the file handle, a virtually unique device and task specific handle, and the file name to be exported.</returns>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        InitExportResponse EndInitExport( IAsyncResult asyncResult );

        /// <summary>
        /// Writes the data to file.
        /// </summary>
        /// <param name="fileHandle">A unique device and task specific handle of the file to be accessed.</param>
        /// <param name="data">A byte array to be written. It shall have a maximum size of 64 kilo bytes.</param>
        /// <param name="callback">Reference to a callback method to be called when the operation is completed.
        /// May be null if this operation is synchronous.
        /// </param>
        /// <param name="asyncState">User defined object to be passed to the callback. May be null.</param>
        /// <returns>If this is an asynchronous operation, then this method shall return a non- null object that implements the System.IAsyncResult interface.
        /// If this is a synchronous operation, then this method shall return null.
        /// </returns>
        /// <exception cref="FdiCommunicationException">Thrown if there was a hardware communication error.</exception>
        /// <exception cref="FdiOutOfMemoryException">Thrown if there was not enough memory resources on the device submitted with the DTM to perform the requested operation.</exception>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        IAsyncResult BeginWriteExport( uint fileHandle, byte[] data, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the writing of data to the file.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        void EndWriteExport( IAsyncResult asyncResult );

        /// <summary>
        /// Finishes the read of data from the file. The Host shall process the results.
        /// </summary>
        /// <param name="fileHandle">A unique device and task specific handle for the file to be accessed.</param>
        /// <param name="doSave">True–Finished.
        /// False–Host shall cancel the export operation. It may present a message to the user.</param>
        /// <param name="callback">Reference to a callback method to be called when the operation is completed.
        /// May be null if this operation is synchronous.
        /// </param>
        /// <param name="asyncState">User defined object to be passed to the callback. May be null.</param>
        /// <returns>If this is an asynchronous operation, then this method shall return a non- null object that implements the System.IAsyncResult interface.
        /// If this is a synchronous operation, then this method shall return null.
        /// </returns>
        /// <exception cref="FdiCommunicationException">Thrown if there was a hardware communication error.</exception>
        /// <exception cref="FdiOutOfMemoryException">Thrown if there was not enough memory resources on the device submitted with the DTM to perform the requested operation.</exception>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        IAsyncResult BeginFinishExport( uint fileHandle, bool doSave, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the finishing of export operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        void EndFinishExport( IAsyncResult asyncResult );
    }
}
