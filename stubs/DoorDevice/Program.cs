// Stand-in for a LAN door controller: answers search (0x2F0), network setup (0x2F1) and
// init (0x2F2) on UDP port 14440 the way SerchDeviceHelp expects (Pack=1, little-endian).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DoorDevice
{
    class Program
    {
        const int ReqHeadLen = 41, RespHeadLen = 43, LanParamLen = 132;
        const int SearchRespLen = 188, ShortRespLen = 51, ConfigReqLen = 228, ConfigLanOffset = 88;
        const uint FirmwareVersion = 0x00010203;

        static byte[] sn = HexToBytes("2024000000000001");
        static byte termType = 21, doors = 4;
        static byte[] lan = new byte[LanParamLen];

        static int Main(string[] args)
        {
            Encoding gbk = Encoding.GetEncoding(936);
            string ip = "192.168.77.2", mask = "255.255.255.0", gw = "192.168.77.1", serIp = "192.168.77.1";
            string wifi = "", wifiPwd = "";
            uint termId = 1;
            ushort serPort = 14444;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--sn": sn = v.Length == 16 ? HexToBytes(v) : new byte[0]; break;
                    case "--type": termType = byte.Parse(v); break;
                    case "--doors": doors = byte.Parse(v); break;
                    case "--termid": termId = uint.Parse(v); break;
                    case "--ip": ip = v; break;
                    case "--mask": mask = v; break;
                    case "--gw": gw = v; break;
                    case "--serip": serIp = v; break;
                    case "--serport": serPort = ushort.Parse(v); break;
                    case "--wifi": wifi = v; break;
                    case "--wifipwd": wifiPwd = v; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            if (sn.Length != 8)
            {
                Console.Error.WriteLine("--sn needs 16 hex digits");
                return 2;
            }
            PutU32(lan, 0, termId);
            Array.Copy(IPAddress.Parse(ip).GetAddressBytes(), 0, lan, 6, 4);
            Array.Copy(IPAddress.Parse(mask).GetAddressBytes(), 0, lan, 10, 4);
            Array.Copy(IPAddress.Parse(gw).GetAddressBytes(), 0, lan, 14, 4);
            Array.Copy(IPAddress.Parse(serIp).GetAddressBytes(), 0, lan, 18, 4);
            PutU16(lan, 22, serPort);
            byte[] text = gbk.GetBytes(wifi);
            Array.Copy(text, 0, lan, 31, Math.Min(text.Length, 50));
            text = gbk.GetBytes(wifiPwd);
            Array.Copy(text, 0, lan, 81, Math.Min(text.Length, 50));

            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 14440));
            Console.WriteLine("DoorDevice " + BitConverter.ToString(sn).Replace("-", "") + " listening on UDP 14440");
            Console.Out.Flush();
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] req = udp.Receive(ref from);
                if (req.Length < ReqHeadLen)
                {
                    continue;
                }
                ushort code = BitConverter.ToUInt16(req, 6);
                bool mine = SameSn(req);
                byte[] resp = null;
                string note = "";
                if (code == 0x2F0)
                {
                    resp = MakeResp(req, SearchRespLen);
                    PutU32(resp, 43, FirmwareVersion);
                    resp[47] = doors;
                    Array.Copy(lan, 0, resp, 48, LanParamLen);
                }
                else if (code == 0x2F1 && mine && req.Length >= ConfigReqLen)
                {
                    byte[] n = new byte[LanParamLen];
                    Array.Copy(req, ConfigLanOffset, n, 0, LanParamLen);
                    Array.Copy(n, 0, lan, 0, 24);                // term id .. server port
                    Array.Copy(n, 31, lan, 31, 101);             // Wi-Fi name, password, GPRS
                    resp = MakeResp(req, ShortRespLen);
                    note = " new ip " + new IPAddress(new byte[] { lan[6], lan[7], lan[8], lan[9] });
                }
                else if (code == 0x2F2 && mine)
                {
                    resp = MakeResp(req, ShortRespLen);
                }
                if (resp == null)
                {
                    continue;
                }
                udp.Send(resp, resp.Length, from);
                Console.WriteLine("0x" + code.ToString("X3") + " from " + from + " answered 0" + note);
                Console.Out.Flush();
            }
        }

        // Response header: request header copied (head, app code, company, seq), then our own
        // length, type, serial, term id, BCD time and wRespCode 0; rgEnd "JREC" at the end.
        static byte[] MakeResp(byte[] req, int len)
        {
            byte[] r = new byte[len];
            Array.Copy(req, 0, r, 0, ReqHeadLen);
            PutU16(r, 4, (ushort)len);
            r[12] = termType;
            Array.Copy(sn, 0, r, 13, 8);
            Array.Copy(lan, 0, r, 21, 4);
            DateTime t = DateTime.Now;
            int[] parts = { 20, t.Year - 2000, t.Month, t.Day, t.Hour, t.Minute, t.Second };
            for (int i = 0; i < 7; i++)
            {
                r[34 + i] = (byte)(parts[i] / 10 * 16 + parts[i] % 10);
            }
            PutU16(r, 41, 0);
            Encoding.ASCII.GetBytes("JREC", 0, 4, r, len - 4);
            return r;
        }

        static bool SameSn(byte[] req)
        {
            for (int i = 0; i < 8; i++)
            {
                if (req[13 + i] != sn[i])
                {
                    return false;
                }
            }
            return true;
        }

        static byte[] HexToBytes(string hex)
        {
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return b;
        }

        static void PutU16(byte[] b, int at, ushort v)
        {
            b[at] = (byte)v;
            b[at + 1] = (byte)(v >> 8);
        }

        static void PutU32(byte[] b, int at, uint v)
        {
            for (int i = 0; i < 4; i++)
            {
                b[at + i] = (byte)(v >> (8 * i));
            }
        }
    }
}
