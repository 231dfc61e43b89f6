// Stand-in for the central card server, which commands the site PC over UDP and can't be had here.
// Listens on 127.0.0.1:PORT, prints every proxy packet it gets, and sends what is typed on stdin to the last sender.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelreTra.UsbProtocol.Protocol;
using BelreTra.UsbProtocol.Protocol.Proxy;
using BelreTra.Util;

namespace BelreTra.CentralServer
{
    class Program
    {
        static IPEndPoint lastSender;
        static string lastSn = "";

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14444;
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Console.WriteLine("central server on 127.0.0.1:" + port + "; type: pos <json> | mj <json> | fc <hex FC request>");
            new Thread(() => Receive(udp)) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
                if (parts.Length < 2 || lastSender == null)
                {
                    Console.WriteLine("no PC yet, or usage: pos <json> | mj <json> | fc <hex>");
                    continue;
                }
                byte devType;
                byte[] data;
                switch (parts[0])
                {
                    case "pos": devType = DefineTermType.MSG_POS_REAL; data = Encoding.UTF8.GetBytes(parts[1]); break;
                    case "mj": devType = DefineTermType.MSG_MJ_REAL; data = Encoding.UTF8.GetBytes(parts[1]); break;
                    case "fc": devType = 1; data = ConvertHelper.HexStringToBytes(parts[1].Replace(" ", "")); break;
                    default: Console.WriteLine("usage: pos <json> | mj <json> | fc <hex>"); continue;
                }
                if (data == null)
                {
                    Console.WriteLine("bad hex");
                    continue;
                }
                byte[] packet = null;
                ProxyBusiness.CreateSendCmd(data, data.Length, lastSn, devType, 1, 0, ref packet);
                udp.Send(packet, packet.Length, lastSender);
            }
        }

        static void Receive(UdpClient udp)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] bytes;
                try
                {
                    bytes = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                Package_Header header = default(Package_Header);
                Package_End end = default(Package_End);
                if (!ProxyBusiness.CheckPack(bytes, ref header, ref end))
                {
                    Console.WriteLine("bad packet from " + from + ": " + ConvertHelper.BytesToHexString(bytes));
                    continue;
                }
                lastSender = from;
                lastSn = ConvertHelper.BytesToHexString(header.rgTermSN);
                int start = bytes.Length - 8 - header.wLength;
                Console.WriteLine(string.Format("{0} devType={1} direction={2} errCode={3} seq={4} sn={5} payload={6}",
                    from, header.uDevType, header.uDirection, header.wErrCode, header.rgReqSeqNo, lastSn,
                    ConvertHelper.BytesToHexString(bytes, start, start + header.wLength)));
            }
        }
    }
}
