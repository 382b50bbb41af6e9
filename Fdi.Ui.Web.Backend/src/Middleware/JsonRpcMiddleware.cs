/*
 * Serves JSON-RPC over a WebSocket at /jsonrpc and passes every other path on. Each accepted
 * socket gets a Dispatcher that sends replies through SendAsync. The dispatcher is set on the
 * shared JsonRpcService while the socket runs and is set to null after close. Incoming frames are
 * joined into whole UTF-8 text messages before going to the dispatcher, and both directions are
 * traced at Verbose level.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Fdi.Frame;
using Fdi.Ui.Web.Backend.JsonRpc;
using Fdi.Ui.Web.Backend.Services;
using Microsoft.AspNetCore.Http;

namespace Fdi.Ui.Web.Backend.Middleware
{
    internal class JsonRpcMiddleware : IMiddleware
    {
        private readonly ITrace _trace;
        private readonly JsonRpcService _jsonRpcService;

        public JsonRpcMiddleware(JsonRpcService jsonRpcService, ITrace trace)
        {
            _jsonRpcService = jsonRpcService ?? throw new ArgumentNullException(nameof(jsonRpcService));
            _trace = trace ?? throw new ArgumentNullException(nameof(trace));
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            if (context.Request.Path == "/jsonrpc")
            {
                if (context.WebSockets.IsWebSocketRequest)
                {
                    WebSocket webSocket = await context.WebSockets.AcceptWebSocketAsync();
                    await RunJsonRpc(webSocket);
                }
                else
                {
                    // A plain HTTP call to /jsonrpc gets 400 and does not reach later middleware.
                    context.Response.StatusCode = 400;
                }
            }
            else
            {
                await next(context);
            }
        }

        private async Task RunJsonRpc(WebSocket webSocket)
        {
            Dispatcher dispatcher =
                new Dispatcher(_jsonRpcService.Executor, message => SendAsync(webSocket, message));

            _jsonRpcService.SetDispatcher(dispatcher);

            // Messages larger than the 4 KB buffer arrive over several receives; ms collects them
            // until EndOfMessage.
            var buffer = new byte[1024 * 4];
            var ms = new MemoryStream();
            WebSocketReceiveResult receiveResult = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer),
                System.Threading.CancellationToken.None);
            while (!receiveResult.CloseStatus.HasValue)
            {
                ms.Write(buffer, 0, receiveResult.Count);
                if (receiveResult.EndOfMessage)
                {
                    // ms.Position bounds the message because GetBuffer returns the whole backing
                    // array, which can still hold bytes from a longer earlier message.
                    var received = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int) ms.Position);
                    TraceData("Server websocket received", received);
                    dispatcher.OnMessageReceived(received);
                    // Rewinding reuses the stream for the next message without clearing it; the
                    // decode above relies on Position to ignore the stale bytes.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                }

                receiveResult = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer),
                    System.Threading.CancellationToken.None);
            }

            // Answers with the client's own close status to complete the close handshake.
            await webSocket.CloseAsync(receiveResult.CloseStatus.Value, receiveResult.CloseStatusDescription,
                System.Threading.CancellationToken.None);
            _jsonRpcService.SetDispatcher(null);
        }

        private Task SendAsync(WebSocket webSocket, string message)
        {
            TraceData("Server websocket sends", message);

            var bytes = Encoding.UTF8.GetBytes(message);
            var buffer = new ArraySegment<byte>(bytes);
            // Each reply goes out as a single text frame with endOfMessage set.
            return webSocket.SendAsync(buffer, WebSocketMessageType.Text, true,
                System.Threading.CancellationToken.None);
        }

        private void TraceData(string sendOrReceiveString, string message)
        {
            message = sendOrReceiveString + ": " + message;
            _trace.TraceEvent(TraceEventTypes.Verbose, "JSON-RPC", message);
        }
    }
}
