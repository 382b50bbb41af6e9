// Client side of the web backend for HTML5 UIP pages (served embedded by the backend).
// Written for the browser control that shows the pages (Internet Explorer engine): XMLHttpRequest and callbacks done(error, result).
// uipBackend.request(verb, route, body, methodName, done) calls a uip/... route;
// uipBackend.connect(done) opens the /jsonrpc WebSocket (JSON-RPC 2.0 both ways):
// register(name, handler) answers the host's calls and notifications with the handler's return value, call/notify reach the host.
// Each request and the socket carry a new one-time transactionId that the host registers (window.external of its browser control).
var uipBackend = (function () {
    var socket = null, lastId = 0, pending = {}, handlers = {};

    function request(verb, route, body, methodName, done) {
        var xhr = new XMLHttpRequest();
        xhr.open(verb, "/" + route, true);
        xhr.setRequestHeader("content-type", "application/json");
        xhr.setRequestHeader("transactionId", window.external.NewTransactionId());
        xhr.setRequestHeader("methodName", methodName);
        xhr.onreadystatechange = function () {
            if (xhr.readyState !== 4) { return; }
            var result;
            try { result = xhr.responseText ? JSON.parse(xhr.responseText) : null; } catch (e) { done(e); return; }
            done(null, result);
        };
        xhr.send(body === undefined ? null : JSON.stringify(body));
    }

    function send(message) {
        message.jsonrpc = "2.0";
        socket.send(JSON.stringify(message));
    }

    function onMessage(event) {
        var message = JSON.parse(event.data);
        if (message.method !== undefined) {
            var handler = handlers[message.method];
            var result = handler ? handler.apply(null, message.params || []) : undefined;
            if (message.id !== undefined) {
                send(handler ? { id: message.id, result: result === undefined ? null : result }
                    : { id: message.id, error: { code: -32601, message: "Method not found: " + message.method } });
            }
        } else if (pending[message.id]) {
            var done = pending[message.id];
            delete pending[message.id];
            done(message.error || null, message.result);
        }
    }

    function connect(done) {
        socket = new WebSocket("ws://" + location.host + "/jsonrpc?methodName=jsonrpc&transactionId=" + window.external.NewTransactionId());
        socket.onmessage = onMessage;
        socket.onopen = function () { done(null); };
        socket.onerror = function (error) { done(error); };
    }

    return {
        request: request,
        connect: connect,
        register: function (name, handler) { handlers[name] = handler; },
        notify: function (method, params) { send({ method: method, params: params }); },
        call: function (method, params, done) {
            var id = ++lastId;
            pending[id] = done;
            send({ id: id, method: method, params: params });
        }
    };
})();
