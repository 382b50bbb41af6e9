// Client side of the web backend for HTML5 UIP pages (served embedded by the backend).
// uipBackend.request(verb, route, body, methodName) calls a uip/... route;
// uipBackend.connect() opens the /jsonrpc WebSocket (JSON-RPC 2.0 both ways):
// register(name, handler) answers the host's calls and notifications, call/notify reach the host.
// Each request and the socket carry a new one-time transactionId that the host registers (window.external of its browser control).
var uipBackend = (function () {
    var socket = null, lastId = 0, pending = {}, handlers = {};

    function request(verb, route, body, methodName) {
        return fetch("/" + route, {
            method: verb,
            headers: { "content-type": "application/json", "transactionId": window.external.NewTransactionId(), "methodName": methodName },
            body: body === undefined ? undefined : JSON.stringify(body)
        }).then(function (response) { return response.json(); });
    }

    function send(message) {
        message.jsonrpc = "2.0";
        socket.send(JSON.stringify(message));
    }

    function onMessage(event) {
        var message = JSON.parse(event.data);
        if (message.method !== undefined) {
            var handler = handlers[message.method];
            Promise.resolve(handler ? handler.apply(null, message.params || []) : undefined).then(function (result) {
                if (message.id !== undefined) {
                    send(handler ? { id: message.id, result: result === undefined ? null : result }
                        : { id: message.id, error: { code: -32601, message: "Method not found: " + message.method } });
                }
            });
        } else if (pending[message.id]) {
            var call = pending[message.id];
            delete pending[message.id];
            if (message.error) { call.reject(message.error); } else { call.resolve(message.result); }
        }
    }

    function connect() {
        return new Promise(function (resolve, reject) {
            socket = new WebSocket("ws://" + location.host + "/jsonrpc?methodName=jsonrpc&transactionId=" + window.external.NewTransactionId());
            socket.onmessage = onMessage;
            socket.onopen = function () { resolve(); };
            socket.onerror = reject;
        });
    }

    return {
        request: request,
        connect: connect,
        register: function (name, handler) { handlers[name] = handler; },
        notify: function (method, params) { send({ method: method, params: params }); },
        call: function (method, params) {
            var id = ++lastId;
            return new Promise(function (resolve, reject) {
                pending[id] = { resolve: resolve, reject: reject };
                send({ id: id, method: method, params: params });
            });
        }
    };
})();
