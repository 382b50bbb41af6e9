/*
 * Asynchronous teardown that reports completion through a callback taking an Exception.
 */
using System;

namespace Fdi.Ui.Common
{
    internal interface IAsyncUninitialization
    {
        void Uninitialize( Action<Exception> continuation );
    }
}
