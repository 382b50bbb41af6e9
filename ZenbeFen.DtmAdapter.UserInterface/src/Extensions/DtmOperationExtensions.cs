namespace ZenbeFen.DtmAdapter.UserInterface.Extensions
{
    using System;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Extensions = System.Windows.Forms.Application;


    /// <summary>
    /// Provides extensions for DTM operation instances.
    /// </summary>
    internal static class DtmOperationExtensions
    {
        /// <summary>
        /// Waits for the result of the operation without blocking the user interface thread.
        /// </summary>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="exception">
        /// Receives the exception of the operation.
        /// </param>
        /// <returns>
        /// <see langword="true"/> when the attempt to get the result succeeded (regardless whether the operation completed successfully or failed); otherwise, <see langword="false" />.
        /// </returns>
        public static bool TryGetResultWithDoEvents(this DtmOperation operation, out Exception exception)
        {
            // Exceptions thrown by Wait are caught and handed back through the out parameter, so
            // callers can branch on the return value instead.
            try
            {
                // Waits in 100 ms slices and pumps the message queue between them, so the UI keeps
                // painting while the operation runs on.
                while (!operation.Wait(100))
                {
                    // DoEvents can re-enter UI handlers, so code reached from here must cope with
                    // being called again before this wait returns.
                    Extensions.DoEvents();
                }

                exception = null;

                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return false;
        }


        /// <summary>
        /// Waits for the result of the operation without blocking the user interface thread.
        /// </summary>
        /// <typeparam name="TResult">
        /// The type that identifies the result of the operation.
        /// </typeparam>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="result">
        /// Receives the result of the operation.
        /// </param>
        /// <param name="exception">
        /// Receives the exception of the operation.
        /// </param>
        /// <returns>
        /// <see langword="true" /> when the attempt to get the result succeeded (regardless whether the operation completed successfully or failed); otherwise, <see langword="false" />.
        /// </returns>
        public static bool TryGetResultWithDoEvents<TResult>(this DtmOperation<TResult> operation, out TResult result, out Exception exception)
        {
            try
            {
                // Same polling loop as the non-generic overload, with the same re-entrancy concern
                // around DoEvents.
                while (!operation.Wait(100))
                {
                    Extensions.DoEvents();
                }

                exception = null;
                // GetResult is read inside the try, so a failed or cancelled operation ends up in
                // exception with result set to default.
                result = operation.GetResult();

                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                result = default(TResult);
            }

            return false;
        }
    }
}
