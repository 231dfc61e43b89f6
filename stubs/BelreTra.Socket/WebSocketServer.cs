// Stand-in for the HP-Socket-style socket library the service was written against;
// only the members the service calls are here. The WebSocket protocol is left to websocket-sharp.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;
using WsServer = WebSocketSharp.Server.WebSocketServer;

namespace BelreTra.Socket
{
    public delegate HandleResult WSMessageHeaderEventHandler(IntPtr connId, bool final, byte reserved, byte operationCode, byte[] mask, ulong bodyLength);

    public delegate HandleResult WSMessageBodyEventHandler(IntPtr connId, byte[] data);

    public delegate HandleResult WSMessageCompleteEventHandler(IntPtr connId);

    public class WebSocketServer
    {
        private readonly object sync = new object();
        private readonly Dictionary<IntPtr, Session> sessions = new Dictionary<IntPtr, Session>();
        private WsServer server;
        private int lastConnId;

        public string IpAddress { get; set; } = "0.0.0.0";
        public ushort Port { get; set; }
        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; } = "";

        public event WSMessageHeaderEventHandler OnWSMessageHeader;
        public event WSMessageBodyEventHandler OnWSMessageBody;
        public event WSMessageCompleteEventHandler OnWSMessageComplete;

        public bool Start()
        {
            lock (sync)
            {
                if (server != null)
                {
                    SetError(-1, "server is already started");
                    return false;
                }
                try
                {
                    WsServer s = new WsServer(IPAddress.Parse(IpAddress), Port, false);
                    s.AddWebSocketService<Session>("/", session => session.Owner = this);
                    s.Start();
                    server = s;
                    SetError(0, "");
                    return true;
                }
                catch (Exception ex)
                {
                    SetError(ex);
                    return false;
                }
            }
        }

        public bool Stop()
        {
            WsServer s;
            lock (sync)
            {
                s = server;
                server = null;
            }
            if (s == null)
            {
                SetError(-1, "server is not started");
                return false;
            }
            try
            {
                s.Stop();
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex);
                return false;
            }
            finally
            {
                lock (sync)
                {
                    sessions.Clear();
                }
            }
        }

        public WSMessageState GetWSMessageState(IntPtr connId)
        {
            Session session = Find(connId);
            return session == null ? null : session.Message;
        }

        public bool SendWSMessage(IntPtr connId, WSMessageState state, byte[] data)
        {
            Session session = Find(connId);
            if (session == null)
            {
                return false;
            }
            WebSocket ws = session.Context.WebSocket;
            try
            {
                // Only a Text opcode is read from state here. Final is ignored, and every other
                // opcode, Close included, is sent as one binary message, whereas HP-Socket sends a
                // frame with the state's own final flag and opcode.
                if (state != null && state.OperationCode == WSOpcode.Text)
                {
                    ws.Send(Encoding.UTF8.GetString(data));
                }
                else
                {
                    ws.Send(data);
                }
                return ws.ReadyState == WebSocketState.Open;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Disconnect(IntPtr connId, bool force)
        {
            Session session = Find(connId);
            if (session == null)
            {
                return false;
            }
            // force is ignored: websocket-sharp's close handshake always starts in the background,
            // whereas in HP-Socket force chooses whether the connection is cut forcibly.
            session.Context.WebSocket.CloseAsync();
            return true;
        }

        private Session Find(IntPtr connId)
        {
            lock (sync)
            {
                Session session;
                sessions.TryGetValue(connId, out session);
                return session;
            }
        }

        private IntPtr Add(Session session)
        {
            IntPtr connId = new IntPtr(Interlocked.Increment(ref lastConnId));
            lock (sync)
            {
                sessions[connId] = session;
            }
            return connId;
        }

        private void Remove(IntPtr connId)
        {
            lock (sync)
            {
                sessions.Remove(connId);
            }
        }

        private void Dispatch(Session session, MessageEventArgs e)
        {
            // Close frames raise no events in this stub, unlike HP-Socket, whose handlers see
            // them. websocket-sharp has already joined any fragments, so each message gives one
            // header, one body and one complete event, with reserved 0 and no mask.
            if (!e.IsText && !e.IsBinary)
            {
                return;
            }
            byte[] payload = e.RawData;
            WSMessageState state = new WSMessageState();
            state.Final = true;
            state.OperationCode = e.IsText ? WSOpcode.Text : WSOpcode.Binary;
            state.BodyLength = (ulong)payload.Length;
            session.Message = state;

            WSMessageHeaderEventHandler header = OnWSMessageHeader;
            if (header != null)
            {
                header(session.ConnId, state.Final, 0, (byte)state.OperationCode, null, state.BodyLength);
            }
            WSMessageBodyEventHandler body = OnWSMessageBody;
            if (body != null)
            {
                body(session.ConnId, payload);
            }
            WSMessageCompleteEventHandler complete = OnWSMessageComplete;
            if (complete != null)
            {
                complete(session.ConnId);
            }
        }

        private void SetError(int code, string message)
        {
            ErrorCode = code;
            ErrorMessage = message;
        }

        private void SetError(Exception ex)
        {
            SocketException socketError = (ex as SocketException) ?? (ex.InnerException as SocketException);
            ErrorCode = socketError != null ? socketError.ErrorCode : -1;
            ErrorMessage = socketError != null ? ex.Message + " " + socketError.Message : ex.Message;
        }

        private class Session : WebSocketBehavior
        {
            public WebSocketServer Owner;
            public IntPtr ConnId;
            public WSMessageState Message;

            protected override void OnOpen()
            {
                ConnId = Owner.Add(this);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                Owner.Dispatch(this, e);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                Owner.Remove(ConnId);
            }
        }
    }
}
