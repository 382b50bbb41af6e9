using System;
using Fdi.Frame;
using Fdi.Dtm;

namespace Fdi.Frame.DefaultApplication
{
    /// <summary>
    /// OpenDefaultApplication can be used to support browser behaviour. The DTM uses it to open an external application which may read the data from a file for example to show a browser window. The external application is opened by the Host in its default environment. 
    /// The DTM may use its own (background) thread to raise this request to the Host. If the operation is cancelled, Host shall close the external application if it can, ignoring all results.
    /// </summary>
    public interface IOpenDefaultApplication
    {
        /// <summary>
        /// Inits import of a file by presenting a dialog like Windows "Save as...". The operation is cancellable.
        /// </summary>
        /// <param name="suggestedFileName">May be null or the file name.</param>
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
        IAsyncResult BeginInitOpenDefaultApplication( string suggestedFileName, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the initialization of file open operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <returns>File handle which shall be passed to subsequent calls like <see cref="Fdi.Frame.DefaultApplication.IOpenDefaultApplication.BeginWriteOpenDefaultApplication"/> and <see cref="Fdi.Frame.DefaultApplication.IOpenDefaultApplication.BeginFinishOpenDefaultApplication"/>.</returns>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        uint EndInitOpenDefaultApplication( IAsyncResult asyncResult );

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
        IAsyncResult BeginWriteOpenDefaultApplication( uint fileHandle, byte[] data, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the writing of data to the file.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        void EndWriteOpenDefaultApplication( IAsyncResult asyncResult );

        /// <summary>
        /// Finishes the read of data from the file. The Host shall process the results.
        /// </summary>
        /// <param name="fileHandle">A unique device and task specific handle for the file to be accessed.</param>
        /// <param name="doOpen">True – finished.
        /// False – Host shall cancel the wizard in device associated with the DTM. It may present a message to the user.</param>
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
        IAsyncResult BeginFinishOpenDefaultApplication( uint fileHandle, bool doOpen, AsyncCallback callback, object asyncState );

        /// <summary>
        /// Completes the finishing of open file operation.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        /// <exception cref="FdiRequestCancelledException">Thrown if the request was cancelled by the Host.</exception>
        /// <exception cref="FdiException">Thrown if any other exception occurs.</exception>
        void EndFinishOpenDefaultApplication( IAsyncResult asyncResult );
    }
}
