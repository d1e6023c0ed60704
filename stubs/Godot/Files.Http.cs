// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): HTTPRequest (a node that really sends its request with
// System.Net.Http on a background task and raises request_completed on the main thread), HTTPClient's Method enum,
// and the PacketPeer/WebSocketPeer types the game names (inert).
// Written from the game's calls; no engine code runs here.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Godot
{
    public partial class HttpRequest : Node
    {
        public new class MethodName : Node.MethodName { }
        public new class PropertyName : Node.PropertyName { }

        public new partial class SignalName : Node.SignalName
        {
            public static readonly StringName RequestCompleted = "request_completed";
        }

        public enum Result : long
        {
            Success = 0, ChunkedBodySizeMismatch = 1, CantConnect = 2, CantResolve = 3, ConnectionError = 4,
            TlsHandshakeError = 5, NoResponse = 6, BodySizeLimitExceeded = 7, BodyDecompressFailed = 8, RequestFailed = 9,
            DownloadFileCantOpen = 10, DownloadFileWriteError = 11, RedirectLimitReached = 12, Timeout = 13
        }

        public delegate void RequestCompletedEventHandler(long result, long responseCode, string[] headers, byte[] body);

        /// <summary>Raised on the main thread (through DeferredCalls) when a request ends, failed ones included.</summary>
        public event RequestCompletedEventHandler RequestCompleted
        {
            add => AddSignalHandler(SignalName.RequestCompleted, value);
            remove => RemoveSignalHandler(SignalName.RequestCompleted, value);
        }

        private static readonly System.Net.Http.HttpClient Client = new() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private CancellationTokenSource _cancel;
        private int _requestId;

        /// <summary>Seconds before the request fails with Result.Timeout; 0 waits forever.</summary>
        public double Timeout { get; set; }

        /// <summary>
        /// Starts the request in the background. Busy while another one runs; InvalidParameter for a URL
        /// that is not http(s).
        /// </summary>
        public Error Request(string url, string[] customHeaders = null, HttpClient.Method method = HttpClient.Method.Get, string requestData = "")
        {
            if (_cancel != null)
            {
                GD.PrintErr("ERROR: HTTPRequest is processing a request. Wait for completion or cancel it before attempting another one.");
                return Error.Busy;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                GD.PrintErr($"ERROR: Invalid URL: {url}");
                return Error.InvalidParameter;
            }

            var message = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method.ToString().ToUpperInvariant()), uri);
            string contentType = null;
            foreach (var header in customHeaders ?? System.Array.Empty<string>())
            {
                int colon = header.IndexOf(':');
                if (colon <= 0) continue;
                string name = header.Substring(0, colon).Trim(), value = header.Substring(colon + 1).Trim();
                if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
                else message.Headers.TryAddWithoutValidation(name, value);
            }
            if (!string.IsNullOrEmpty(requestData) || method is HttpClient.Method.Post or HttpClient.Method.Put or HttpClient.Method.Patch)
            {
                message.Content = new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(requestData ?? ""));
                if (contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }

            var cancel = new CancellationTokenSource();
            if (Timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(Timeout));
            _cancel = cancel;
            int id = ++_requestId;
            Task.Run(() => Send(message, cancel, id));
            return Error.Ok;
        }

        /// <summary>Stops the running request; it then reports nothing.</summary>
        public void CancelRequest()
        {
            var c = _cancel;
            _cancel = null;
            _requestId++;
            c?.Cancel();
        }

        private async Task Send(System.Net.Http.HttpRequestMessage message, CancellationTokenSource cancel, int id)
        {
            Result result;
            long code = 0;
            string[] headers = System.Array.Empty<string>();
            byte[] body = System.Array.Empty<byte>();
            try
            {
                using var response = await Client.SendAsync(message, cancel.Token).ConfigureAwait(false);
                code = (long)response.StatusCode;
                headers = response.Headers.Concat(response.Content.Headers)
                    .SelectMany(h => h.Value.Select(v => $"{h.Key}: {v}")).ToArray();
                body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                result = Result.Success;
            }
            catch (OperationCanceledException)
            {
                result = Result.Timeout;
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                var socket = e.InnerException as SocketException ?? e.InnerException?.InnerException as SocketException;
                result = socket?.SocketErrorCode switch
                {
                    SocketError.HostNotFound or SocketError.NoData or SocketError.TryAgain => Result.CantResolve,
                    SocketError.ConnectionRefused or SocketError.NetworkUnreachable or SocketError.HostUnreachable
                        or SocketError.TimedOut => Result.CantConnect,
                    null when e.InnerException is System.Security.Authentication.AuthenticationException => Result.TlsHandshakeError,
                    null => Result.CantConnect,
                    _ => Result.ConnectionError,
                };
                code = 0;
            }
            catch (Exception)
            {
                result = Result.RequestFailed;
                code = 0;
            }
            finally
            {
                message.Dispose();
            }

            DeferredCalls.Enqueue(() =>
            {
                if (id != _requestId || IsFreed) return;
                _cancel = null;
                cancel.Dispose();
                Emit(SignalName.RequestCompleted, (long)result, code, headers, body);
            });
        }
    }

    public partial class HttpClient : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }

        public enum Method : long { Get = 0, Head = 1, Post = 2, Put = 3, Delete = 4, Options = 5, Trace = 6, Connect = 7, Patch = 8, Max = 9 }
    }

    public partial class PacketPeer : RefCounted
    {
        public new class MethodName : RefCounted.MethodName { }
        public new class PropertyName : RefCounted.PropertyName { }
        public new partial class SignalName : RefCounted.SignalName { }
    }

    public partial class WebSocketPeer : PacketPeer
    {
        public new class MethodName : PacketPeer.MethodName { }
        public new class PropertyName : PacketPeer.PropertyName { }
        public new partial class SignalName : PacketPeer.SignalName { }
    }
}
