/*
 * Script-facing WebSocket client on top of ClientWebSocket. Lowercase members form the script API,
 * and failures surface as JavaScriptException objects that carry the original message. Each
 * connect replaces any earlier socket through Reset, and close or a failed connect also resets.
 * Sends and receives block the caller, combining an optional timeout with the execution context's
 * cancellation token. A receive that times out or is cancelled keeps its frame task in
 * pendingReceive, so the next receive resumes it instead of starting a second concurrent read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jint.Native.Object;
using Jint.Runtime;

internal sealed class WebSocketClient : SocketBase
{
    private ClientWebSocket socket;
    private Task<object> pendingReceive;

    public WebSocketClient()
    {
    }

    public int state
    {
        get
        {
            // 0 covers both no socket and WebSocketState.None; other values are the enum's
            // numbers, such as 2 for Open.
            if (socket == null)
            {
                return 0;
            }
            return (int)socket.State;
        }
    }

    public void connect(string url)
    {
        // A timeout of -1 means no limit throughout this class.
        Connect(url, -1, null);
    }

    public void connect(string url, IDictionary<string, object> options)
    {
        int timeout;
        Array subProtocols;
        ParseConnectOptions(options, out timeout, out subProtocols);
        Connect(url, timeout, subProtocols);
    }

    private void Connect(string url, int timeout, Array subProtocols)
    {
        Reset();
        socket = new ClientWebSocket();
        try
        {
            if (subProtocols != null)
            {
                foreach (object protocol in subProtocols)
                {
                    // Subprotocols must be added before ConnectAsync; each entry is converted with
                    // ToString.
                    socket.Options.AddSubProtocol(protocol.ToString());
                }
            }
            using (TimeoutScope scope = new TimeoutScope(timeout, base.GetExecutionContext().GetCancellationToken()))
            {
                TaskExtensions.WaitOrTimeout(socket.ConnectAsync(new Uri(url), scope.GetToken()), scope);
            }
        }
        catch (Exception ex)
        {
            // Disposes the half-open socket so state reads 0 after a failed connect.
            Reset();
            throw CreateScriptException(ex);
        }
    }

    public void close()
    {
        // Without arguments, close uses code 1005 and no reason.
        close(1005, null);
    }

    public void close(int code)
    {
        close(code, null);
    }

    public void close(int code, string reason)
    {
        try
        {
            // A close frame is sent only for a socket that exists and is not closed, aborted or
            // still connecting; CloseOutputAsync does not wait for the peer's reply.
            if (socket != null && socket.State != WebSocketState.Closed && socket.State != WebSocketState.Aborted && socket.State != WebSocketState.Connecting)
            {
                // The integer code is cast straight to WebSocketCloseStatus, and the send is
                // capped at 1000 ms.
                TaskExtensions.WaitAndUnwrap(TaskExtensions.WithTimeout(socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None), 1000));
            }
        }
        finally
        {
            // The finally block resets even when sending the close frame throws, so the socket is
            // always dropped.
            Reset();
        }
    }

    public void send(string text)
    {
        Send(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, -1);
    }

    public void send(string text, IDictionary<string, object> options)
    {
        int timeout;
        Encoding encoding;
        ParseMessageOptions(options, out timeout, out encoding);
        Send(encoding.GetBytes(text), WebSocketMessageType.Text, timeout);
    }

    public void send(byte[] data)
    {
        Send(data, WebSocketMessageType.Binary, -1);
    }

    public void send(byte[] data, IDictionary<string, object> options)
    {
        int timeout;
        Encoding encoding;
        ParseMessageOptions(options, out timeout, out encoding);
        Send(data, WebSocketMessageType.Binary, timeout);
    }

    private void Send(byte[] data, WebSocketMessageType messageType, int timeout)
    {
        CancellationToken token = base.GetExecutionContext().GetCancellationToken();
        try
        {
            // The whole array goes out as one message, since endOfMessage is true.
            ArraySegment<byte> segment = new ArraySegment<byte>(data);
            using (TimeoutScope scope = new TimeoutScope(timeout, token))
            {
                TaskExtensions.WaitOrTimeout(socket.SendAsync(segment, messageType, true, scope.GetToken()), scope);
            }
        }
        catch (Exception ex)
        {
            // Cancellation from the execution context rethrows the original exception so it
            // propagates, instead of becoming a script error.
            if (token.IsCancellationRequested)
            {
                throw;
            }
            throw CreateScriptException(ex);
        }
    }

    public object receive()
    {
        return Receive(-1, Encoding.UTF8);
    }

    public object receive(IDictionary<string, object> options)
    {
        int timeout;
        Encoding encoding;
        ParseMessageOptions(options, out timeout, out encoding);
        return Receive(timeout, encoding);
    }

    private object Receive(int timeout, Encoding encoding)
    {
        CancellationToken token = base.GetExecutionContext().GetCancellationToken();
        try
        {
            using (TimeoutScope scope = new TimeoutScope(timeout, token))
            {
                Task<object> task = ReceiveWithCancellationAsync(encoding, scope.GetToken());
                TaskExtensions.WaitOrTimeout(task, scope);
                // Result is read only after WaitOrTimeout returned, so the task has completed by
                // then.
                return task.Result;
            }
        }
        catch (Exception ex)
        {
            if (token.IsCancellationRequested)
            {
                throw;
            }
            throw CreateScriptException(ex);
        }
    }

    private async Task<object> ReceiveWithCancellationAsync(Encoding encoding, CancellationToken token)
    {
        // A read left from a timed-out or cancelled call is reused, so at most one ReceiveAsync
        // runs at a time.
        if (pendingReceive == null)
        {
            pendingReceive = ReceiveFrameAsync(encoding, token);
        }
        // WithCancellation lets the caller stop waiting while the read continues, because
        // ReceiveAsync gets CancellationToken.None.
        object result = await System.Threading.TaskExtensions2.WithCancellation<object>(pendingReceive, token);
        // Cleared only after a completed frame; a cancelled wait leaves the task for the next
        // receive.
        pendingReceive = null;
        return result;
    }

    private async Task<object> ReceiveFrameAsync(Encoding encoding, CancellationToken token)
    {
        // Fragments are read in 8192-byte chunks and appended until EndOfMessage, so larger
        // messages are assembled across several reads.
        ArraySegment<byte> buffer = new ArraySegment<byte>(new byte[8192]);
        WebSocketReceiveResult result = null;
        using (MemoryStream stream = new MemoryStream())
        {
            do
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                stream.Write(buffer.Array, buffer.Offset, result.Count);
            }
            while (!result.EndOfMessage);

            // Rewound so the StreamReader decodes from the first byte.
            stream.Seek(0, SeekOrigin.Begin);
            // Text frames decode with the chosen encoding, binary frames return a byte array, and
            // close or other types return null.
            switch (result.MessageType)
            {
                case WebSocketMessageType.Text:
                    using (StreamReader reader = new StreamReader(stream, encoding))
                    {
                        return reader.ReadToEnd();
                    }
                case WebSocketMessageType.Binary:
                    return stream.ToArray();
                case WebSocketMessageType.Close:
                    return null;
                default:
                    return null;
            }
        }
    }

    private JavaScriptException CreateScriptException(Exception exception)
    {
        // Builds an extensible script object with only a message property, which becomes the
        // thrown script error.
        ObjectInstance error = new ObjectInstance(ScriptEngine.Engine) { Extensible = true };
        error.Put("message", exception.Message, false);
        return new JavaScriptException(error);
    }

    private void Reset()
    {
        // Dropping pendingReceive stops a later receive from awaiting a read on the disposed
        // socket; dispose errors are swallowed.
        pendingReceive = null;
        if (socket != null)
        {
            try
            {
                socket.Dispose();
            }
            catch
            {
            }
            socket = null;
        }
    }

    private void ParseConnectOptions(IDictionary<string, object> options, out int timeout, out Array subProtocols)
    {
        subProtocols = null;
        timeout = -1;
        if (options != null)
        {
            foreach (KeyValuePair<string, object> option in options)
            {
                switch (option.Key)
                {
                    case "timeout":
                        timeout = Convert.ToInt32(option.Value);
                        // A timeout of 0 becomes -1, so it also means no limit; unknown option
                        // keys are ignored.
                        if (timeout == 0)
                        {
                            timeout = -1;
                        }
                        break;
                    case "subprotocols":
                        // A non-array value becomes null through as, so no subprotocols are added.
                        subProtocols = option.Value as Array;
                        break;
                }
            }
        }
    }

    private void ParseMessageOptions(IDictionary<string, object> options, out int timeout, out Encoding encoding)
    {
        encoding = Encoding.UTF8;
        timeout = -1;
        if (options != null)
        {
            foreach (KeyValuePair<string, object> option in options)
            {
                switch (option.Key)
                {
                    case "timeout":
                        timeout = Convert.ToInt32(option.Value);
                        if (timeout == 0)
                        {
                            timeout = -1;
                        }
                        break;
                    case "encoding":
                        if (option.Value == null)
                        {
                            encoding = null;
                        }
                        else
                        {
                            // GetEncoding looks the encoding up by name and throws for an unknown
                            // name, outside the send and receive try blocks.
                            encoding = Encoding.GetEncoding((string)option.Value);
                        }
                        break;
                }
            }
        }
    }
}
