// Stand-in for the HP-Socket-style socket library the service was written against;
// only the members the service calls are here.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetSocket = System.Net.Sockets.Socket;

namespace BelreTra.Socket
{
    public delegate HandleResult UdpConnectEventHandler(UdpClient sender);

    public delegate HandleResult UdpReceiveEventHandler(UdpClient sender, byte[] bytes);

    public delegate HandleResult UdpCloseEventHandler(UdpClient sender, SocketOperation enOperation, int errorCode);

    public class UdpClient
    {
        private readonly object sync = new object();
        private NetSocket socket;

        public event UdpConnectEventHandler OnConnect;
        public event UdpReceiveEventHandler OnReceive;
        public event UdpCloseEventHandler OnClose;

        // OnConnect is raised from the receive thread, so Connect returns at once either way.
        public bool Connect(string address, ushort port, bool async)
        {
            NetSocket old;
            lock (sync)
            {
                old = socket;
                socket = null;
            }
            if (old != null)
            {
                old.Close();
            }

            NetSocket s = null;
            try
            {
                IPAddress ip;
                if (!IPAddress.TryParse(address, out ip))
                {
                    ip = Dns.GetHostAddresses(address)[0];
                }
                s = new NetSocket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                s.Connect(new IPEndPoint(ip, port));
            }
            catch (Exception)
            {
                if (s != null)
                {
                    s.Close();
                }
                return false;
            }

            lock (sync)
            {
                socket = s;
            }
            Thread thread = new Thread(() => ReceiveLoop(s));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        public bool Send(byte[] buffer, int length)
        {
            NetSocket s;
            lock (sync)
            {
                s = socket;
            }
            if (s == null)
            {
                return false;
            }
            try
            {
                s.Send(buffer, 0, length, SocketFlags.None);
                return true;
            }
            catch (SocketException ex)
            {
                Fail(s, SocketOperation.Send, ex.ErrorCode);
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        // Closes the link and raises OnClose, as a close from the other side does.
        public bool Stop()
        {
            NetSocket s;
            lock (sync)
            {
                s = socket;
            }
            if (s == null)
            {
                return false;
            }
            Fail(s, SocketOperation.Close, 0);
            return true;
        }

        private bool IsCurrent(NetSocket s)
        {
            lock (sync)
            {
                return socket == s;
            }
        }

        private void ReceiveLoop(NetSocket s)
        {
            if (!IsCurrent(s))
            {
                return;
            }
            UdpConnectEventHandler connected = OnConnect;
            if (connected != null)
            {
                connected(this);
            }

            byte[] buffer = new byte[65536];
            while (true)
            {
                int count;
                try
                {
                    count = s.Receive(buffer);
                }
                catch (SocketException ex)
                {
                    Fail(s, SocketOperation.Receive, ex.ErrorCode);
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (!IsCurrent(s))
                {
                    return;
                }

                byte[] bytes = new byte[count];
                Array.Copy(buffer, bytes, count);
                UdpReceiveEventHandler received = OnReceive;
                if (received != null)
                {
                    received(this, bytes);
                }
            }
        }

        private void Fail(NetSocket s, SocketOperation operation, int errorCode)
        {
            lock (sync)
            {
                if (socket != s)
                {
                    return;
                }
                socket = null;
            }
            s.Close();
            UdpCloseEventHandler closed = OnClose;
            if (closed != null)
            {
                closed(this, operation, errorCode);
            }
        }
    }
}
