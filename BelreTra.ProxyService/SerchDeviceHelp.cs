/*
 * Finds, configures and resets networked devices by exchanging fixed-layout binary packets over
 * UDP port 14440. Each request is a Pack=1 sequential struct. SetPutReqFirst fills its header and
 * the body fields are set next. SetPutReqFinal then computes a MAC over every byte except the
 * 8-byte trailer, so it must run last, and StructToBytes turns the struct into the datagram.
 * SerchNetDevice broadcasts and collects distinct replies for 3 seconds, SetNetDevice broadcasts a
 * configuration and returns the first reply's code, and InitNetDevice sends to one device's IP.
 * All three reuse the udpClient field, binding local port 14440 anew and closing it before they
 * return, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Net;
using BelreTra.Util;
using BelreTra.Loger;

namespace BelreTra.ProxyService
{
    public class SerchDeviceHelp
    {
        /// <summary>
        /// Shared socket: each public method creates it bound to local port 14440 and closes it
        /// when its receive loop ends, so only one of those methods can hold the port at a time.
        /// </summary>
        UdpClient udpClient;
        /// <summary>
        /// Written into wAppCode by SetPutReqFirst; each public method passes the one matching its
        /// request struct.
        /// </summary>
        const ushort CODE_MJSerchDevice = 0x2F0;   //设备搜索
        const ushort CODE_MJConfigDevice = 0x2F1;//设备配置
        const ushort CODE_MJInitDevice = 0x2F2;//设备初始化

        /// <summary>
        /// Request header in wire order; Pack=1 removes padding, so Marshal.SizeOf gives
        /// 4+2+2+4+1+8+4+9+7 = 41 bytes, with each fixed array taking its SizeConst bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        struct ReqPackage_Header
        {
            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgHead;

            /// WORD->unsigned short
            public ushort wLength;

            /// WORD->unsigned short
            public ushort wAppCode;

            /// DWORD->unsigned int
            public uint dwCompanyID;

            /// BYTE->unsigned char
            public byte uTermType;

            /// BYTE[8]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgTermSN;

            /// DWORD->unsigned int
            public uint dwTermID;

            /// BYTE[9]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgReqSeqNo;

            /// BYTE[7]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgReqDateTime;
        }

        /// <summary>
        /// Response header: the request layout with a 2-byte wRespCode appended, 43 bytes in all;
        /// SetNetDevice and InitNetDevice return that code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct RespPackage_Header
        {
            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgHead;

            /// WORD->unsigned short
            public ushort wLength;

            /// WORD->unsigned short
            public ushort wAppCode;

            /// DWORD->unsigned int
            public uint dwCompanyID;

            /// BYTE->unsigned char
            public byte uTermType;

            /// BYTE[8]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgTermSN;

            /// DWORD->unsigned int
            public uint dwTermID;

            /// BYTE[9]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgReqSeqNo;

            /// BYTE[7]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgRespDateTime;

            /// WORD->unsigned short
            public ushort wRespCode;
        }

        /// <summary>
        /// 8-byte trailer that ends every packet, the 4-byte MAC followed by the 4-byte end marker;
        /// SetPutReqFinal leaves exactly these 8 bytes out of the MAC input.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct Package_End
        {
            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgMAC;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgEnd;
        }


        /// <summary>
        /// Search request, 41 + 6 + 8 = 55 bytes; SerchNetDevice gives rgSerchPwd a fresh 6-byte
        /// array.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct ReqSerchDevicePack
        {
            /// REQ_PACKAGE_HEADER
            public ReqPackage_Header head;

            /// BYTE[6]->unsigned char[6]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgSerchPwd;

            /// PACKAGE_END
            public Package_End end;
        }

        /// <summary>
        /// Communication parameters carried in the configuration request, 16+16+1+1+1 = 35 bytes;
        /// SetNetDevice sets the sign key and the three single-byte values.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct MJ_COMM_PAR
        {
            /// BYTE[16]->unsigned char[16]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgCommSignKey;

            /// BYTE[16]->unsigned char[16]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgCommMainKey;

            /// BYTE->unsigned char
            public byte uHeartInterval;

            /// BYTE->unsigned char
            public byte uCommRtyCnt;

            /// BYTE->unsigned char
            public byte uCommOverTime;
        }

        /// <summary>
        /// Network settings, 132 bytes with Pack=1, read from search replies and written into
        /// configuration requests. Address fields hold one octet per byte in dotted order. The two
        /// 50-byte text fields are NUL padded by SetNetDevice and trimmed by SerchNetDevice.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct MJ_LAN_COMM_PARAM
        {

            /// DWORD->unsigned int
            public uint dwTermID;

            /// BYTE->unsigned char
            public byte uOnlineWay;

            public byte uEnableDhcp;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgIPAddress;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgSubnetAddress;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgDefaultGateway;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgSerIP;

            /// WORD->unsigned short
            public ushort wSerPort;

            /// BYTE->unsigned char
            public byte uEnableReal;

            /// BYTE[4]->unsigned char[4]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgRSerIP;

            /// WORD->unsigned short
            public ushort wRSerPort;

            /// BYTE[50]->unsigned char[50]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgWifiName;

            /// BYTE[50]->unsigned char[50]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgWifiPWD;

            /// BYTE->unsigned char
            public byte uEnableGprsNet;
        }

        /// <summary>
        /// Search reply, 43 + 4 + 1 + 132 + 8 = 188 bytes; SerchNetDevice copies its serial,
        /// terminal type, door type and network settings into a NetDevice and does not read
        /// dwFirmWareVer.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct RespSerchDevicePack
        {
            /// RESP_PACKAGE_HEADER
            public RespPackage_Header head;

            /// DWORD->unsigned int
            public uint dwFirmWareVer;

            /// BYTE->unsigned char
            public byte uDoorType;

            /// MJ_LAN_COMM_PARAM
            public MJ_LAN_COMM_PARAM sCommParam;

            /// PACKAGE_END
            public Package_End end;
        }


        /// <summary>
        /// Configuration request, 41 + 6 + 6 + 35 + 132 + 8 = 228 bytes, so its MAC covers the
        /// first 220.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct ReqConfigDevicePack
        {
            /// REQ_PACKAGE_HEADER
            public ReqPackage_Header head;

            /// BYTE[6]->unsigned char[6]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgOldSerchPwd;

            /// BYTE[6]->unsigned char[6]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            public byte[] rgNewSerchPwd;

            /// MJ_COMM_PAR
            public MJ_COMM_PAR sCpCommPar;

            /// MJ_LAN_COMM_PARAM
            public MJ_LAN_COMM_PARAM sLaCommPar;

            /// PACKAGE_END
            public Package_End end;
        }

        /// <summary>
        /// Configuration reply of header plus trailer, 43 + 8 = 51 bytes; only head.wRespCode is
        /// read.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct RespConfigDevicePack
        {
            /// RESP_PACKAGE_HEADER
            public RespPackage_Header head;

            /// PACKAGE_END
            public Package_End end;
        }


        /// <summary>
        /// Initialization request with no body, 41 + 8 = 49 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct ReqInitDevicePack
        {
            /// REQ_PACKAGE_HEADER
            public ReqPackage_Header head;

            /// PACKAGE_END
            public Package_End end;
        }

        /// <summary>
        /// Initialization reply, 51 bytes, laid out like RespConfigDevicePack.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        private struct RespInitDevicePack
        {
            /// RESP_PACKAGE_HEADER
            public RespPackage_Header head;

            /// PACKAGE_END
            public Package_End end;
        }
     
        /// <summary>
        /// Fills the common request header. Callers pass the full packet size from Marshal.SizeOf
        /// as dwLen, so wLength counts header, body and trailer (55 for a search). It must run
        /// before SetPutReqFinal, because the MAC is computed over these header bytes.
        /// </summary>
        private void SetPutReqFirst(ref ReqPackage_Header req_head, ushort dwLen, uint dwCompanyID, byte uTermType, ushort wAppCode, byte[] rgTermSN)
        {
            // Fixed 4-byte start marker; the trailer carries the upper-case form.
            req_head.rgHead = System.Text.Encoding.ASCII.GetBytes("jrec");
            req_head.wLength = dwLen;
            req_head.wAppCode = wAppCode;
            req_head.dwCompanyID = dwCompanyID;
            req_head.uTermType = uTermType;
            req_head.rgTermSN = rgTermSN;
            // Header terminal ID is always 0 here; SetNetDevice puts the target's ID in sLaCommPar
            // instead.
            req_head.dwTermID = 0;
            // The transaction number from CommonHelper is turned into a string and passed to
            // HexStringToBytes to fill the 9-byte rgReqSeqNo.
            req_head.rgReqSeqNo = ConvertHelper.HexStringToBytes(CommonHelper.GetTranSeqNo().ToString());
            // Current time in BCD for the 7-byte rgReqDateTime field.
            req_head.rgReqDateTime = ConvertHelper.GetCurDateTimeBCD();
        }

        /// <summary>
        /// Computes the packet MAC. DESEncrypt.Encrypt runs over the first len bytes of buff in CBC
        /// mode with the given key and a constant string argument. Only the last 8 characters of
        /// its result are kept, and SetPutReqFinal converts them for the 4-byte rgMAC.
        /// </summary>
        private string Make3DESComm_MAC(string key, byte[] buff, int len)
        {
            string strMac =DESEncrypt.Encrypt(buff, len, key, CipherMode.CBC, "3230313230323135");

            // An empty result is returned as is instead of being cut.
            if (strMac.Length > 0)
            {
                strMac = strMac.Substring(strMac.Length - 8, 8);
            }
            return strMac;
        }

        /// <summary>
        /// Seals a request: serialises req, takes the MAC over its first dwLen - 8 bytes
        /// (everything but the trailer) and writes the MAC and the "JREC" end marker into req_end.
        /// The struct is boxed when passed as req, so it is a copy made before req_end is written;
        /// this is why the trailer must stay outside the MAC input. Example: a 55-byte search
        /// request is MACed over its first 47 bytes.
        /// </summary>
        private void SetPutReqFinal(ref Package_End req_end, string key, object req, ushort dwLen)
        {
            byte[] bufRecord = ConvertObject.StructToBytes(req);
            req_end.rgEnd = System.Text.Encoding.ASCII.GetBytes("JREC");
            string strMac = Make3DESComm_MAC(key, bufRecord, dwLen - 8);
            req_end.rgMAC = ConvertHelper.HexStringToBytes(strMac);
        }

        /// <summary>
        /// 根据ip地址获取4个字节数组
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private byte[] IPToByte(string ip)
        {
            string ipString = ip;
            string[] ipByteArray;
            byte[] ipBytes;

            ipByteArray = ipString.Split('.');

            ipBytes = new byte[ipByteArray.Length];

            for (int i = 0; i < ipByteArray.Length; i++)
            {
                ipBytes[i] = Convert.ToByte(Convert.ToInt32(ipByteArray[i]));
            }

            return ipBytes;
        }

        /// <summary>  
        /// 根据传入的ip和本机的ip进行比较  
        /// </summary>  
        /// <param name="remoteIp"></param>  
        /// <returns></returns>  
        bool isLocalIp(string remoteIp)
        {
            // Resolves this machine's own addresses through DNS on every call and compares their
            // text forms. The search and configuration loops use it to skip datagrams from this
            // machine, such as their own broadcast arriving back on the bound port.
            string hostName = Dns.GetHostName();
            IPHostEntry iPHost = Dns.GetHostEntry(hostName);

            foreach (IPAddress ipaddr in iPHost.AddressList)
            {
                if (ipaddr.ToString() == remoteIp)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Broadcasts a search request and listens for 3 seconds, returning one NetDevice per
        /// distinct serial that answered; an empty list means no usable reply arrived.
        /// </summary>
        public List<NetDevice> SerchNetDevice()
        {
            List<NetDevice> devList = new List<NetDevice>();


            LogHelper.WriteLogInfo("SerchNetDevice");
            // Serial field filled with 0xFF bytes; terminal type is also passed as 0xFF and
            // company ID as 0.
            byte[] rgTermSN = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            ReqSerchDevicePack reqPack = new ReqSerchDevicePack();
            // wLength is read from the struct type, 55 bytes, before any body field is set.
            SetPutReqFirst(ref reqPack.head, (ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()), 0, 0xFF, CODE_MJSerchDevice, rgTermSN);

            reqPack.rgSerchPwd = new byte[6];

            // Sealing comes after rgSerchPwd is assigned, so the MAC covers it.
            SetPutReqFinal(ref reqPack.end, "41424344454647483230313230323135", reqPack, (ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()));

            byte[] buffer = ConvertObject.StructToBytes(reqPack);

            IPEndPoint server = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 14440);

            // Binding local port 14440 makes the request leave from that port and lets replies
            // sent to it be received; the constructor throws SocketException if the port is
            // already in use.
            udpClient = new UdpClient(14440);

            // tick2 marks the last send for the resend timer; tick1 below marks the start of the
            // 3-second window.
            int tick2 = Environment.TickCount;

            udpClient.Send(buffer, buffer.Length, server);
            // A 500 ms receive timeout makes Receive throw into the empty catch when nothing
            // arrives, so the loop regains control to resend and to check the deadline.
            udpClient.Client.ReceiveTimeout = 500;

            int tick1 = Environment.TickCount;
            IPEndPoint point = new IPEndPoint(IPAddress.Any, 0);
            while (Environment.TickCount - tick1 < 3 * 1000)
            {
                try
                {
                    // Resends once more than a second has passed since the last send, so at most
                    // three requests go out in the window: at 0 ms, after 1000 ms and after 2000
                    // ms.
                    if (Environment.TickCount - tick2 > 1000)
                    {
                        udpClient.Send(buffer, buffer.Length, server);
                        tick2 = Environment.TickCount;
                    }
                    byte[] buff = udpClient.Receive(ref point);
                    if (buff == null || isLocalIp(point.Address.ToString()))
                        continue;

                    LogHelper.WriteLogInfo("搜索数据: " + point.Address + " " + ConvertHelper.BytesToHexString(buff));
                    // The datagram is mapped onto the 188-byte reply layout; if this throws, the
                    // catch drops the datagram and listening goes on.
                    var respPack = (RespSerchDevicePack)ConvertObject.BytesToStruct(buff, typeof(RespSerchDevicePack));
                    NetDevice dev = new NetDevice();
                    // F_DevId is the hex text of the 8-byte serial. It is the key for the
                    // duplicate check and is parsed back by HexStringToBytes in SetNetDevice and
                    // InitNetDevice.
                    dev.F_DevId = ConvertHelper.BytesToHexString(respPack.head.rgTermSN);
                    dev.F_TermType = respPack.head.uTermType;
                    dev.F_DoorType = respPack.uDoorType;
                    dev.F_TermId = (int)respPack.sCommParam.dwTermID;
                    dev.F_OnlineWay = respPack.sCommParam.uOnlineWay;
                    dev.F_EnableDhcp = respPack.sCommParam.uEnableDhcp;
                    dev.F_IP = respPack.sCommParam.rgIPAddress[0] + "." + respPack.sCommParam.rgIPAddress[1] + "." + respPack.sCommParam.rgIPAddress[2] + "." + respPack.sCommParam.rgIPAddress[3]; ;
                    dev.F_Subnet = respPack.sCommParam.rgSubnetAddress[0] + "." + respPack.sCommParam.rgSubnetAddress[1] + "." + respPack.sCommParam.rgSubnetAddress[2] + "." + respPack.sCommParam.rgSubnetAddress[3];
                    dev.F_Gateway = respPack.sCommParam.rgDefaultGateway[0] + "." + respPack.sCommParam.rgDefaultGateway[1] + "." + respPack.sCommParam.rgDefaultGateway[2] + "." + respPack.sCommParam.rgDefaultGateway[3];
                    dev.F_SerIP = respPack.sCommParam.rgSerIP[0] + "." + respPack.sCommParam.rgSerIP[1] + "." + respPack.sCommParam.rgSerIP[2] + "." + respPack.sCommParam.rgSerIP[3];
                    dev.F_SerPort = respPack.sCommParam.wSerPort;
                    // The 50-byte text fields are decoded with the system default code page and
                    // trailing NULs are trimmed, matching the zero padding SetNetDevice writes.
                    dev.F_WifiName = System.Text.Encoding.Default.GetString(respPack.sCommParam.rgWifiName).TrimEnd(new char[] { '\0' });
                    dev.F_WifiPWD = System.Text.Encoding.Default.GetString(respPack.sCommParam.rgWifiPWD).TrimEnd(new char[] { '\0' });
                    dev.F_EnableGprsNet = respPack.sCommParam.uEnableGprsNet;

                    // The same device may answer several sends, so replies are deduplicated by
                    // F_DevId and only the first reply from each serial is kept.
                    bool isExsit = false;
                    foreach (NetDevice t in devList)
                    {
                        if (t.F_DevId == dev.F_DevId)
                        {
                            isExsit = true;
                            break;
                        }
                    }

                    if (!isExsit)
                    {
                        devList.Add(dev);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            udpClient.Close();
            LogHelper.WriteLogInfo("搜索完成" + devList.Count);
            return devList;
        }
        /// <summary>
        /// Broadcasts a configuration for the device whose serial is param.F_DevId and waits up to
        /// 1 second. Returns the wRespCode of the first parsed reply from a non-local address, or
        /// 0xFF if none arrived.
        /// </summary>
        public int SetNetDevice(NetDevice param)
        {
            int RespCode = 0xFF;
            LogHelper.WriteLogInfo("SetNetDevice "+param.F_CompanyId);
            // The target's serial goes into the header, while the packet itself is broadcast.
            byte[] rgTermSN = ConvertHelper.HexStringToBytes(param.F_DevId);
            ReqConfigDevicePack reqPack = new ReqConfigDevicePack();
            SetPutReqFirst(ref reqPack.head, (ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()), 0, 0xFF, CODE_MJConfigDevice, rgTermSN);

            reqPack.rgOldSerchPwd = new byte[6];
            reqPack.rgNewSerchPwd = new byte[6];

            // Company ID overwrites the 0 passed to SetPutReqFirst; like every body field below,
            // it must be set before SetPutReqFinal so the MAC covers it.
            reqPack.head.dwCompanyID = (uint)param.F_CompanyId;
            reqPack.sCpCommPar.rgCommSignKey = ConvertHelper.HexStringToBytes(param.F_CommSignKey);
            // Heartbeat, retry count and timeout are sent as fixed 10, 3 and 5 whatever param
            // holds.
            reqPack.sCpCommPar.uHeartInterval = 10;
            reqPack.sCpCommPar.uCommRtyCnt = 3;
            reqPack.sCpCommPar.uCommOverTime = 5;
            reqPack.sLaCommPar.dwTermID = (uint)param.F_TermId;
            // Each address becomes one byte per octet through IPToByte, which throws on malformed
            // text before any socket is opened.
            reqPack.sLaCommPar.rgIPAddress = IPToByte(param.F_IP);
            reqPack.sLaCommPar.rgDefaultGateway = IPToByte(param.F_Gateway);
            reqPack.sLaCommPar.rgSubnetAddress = IPToByte(param.F_Subnet);
            reqPack.sLaCommPar.rgSerIP = IPToByte(param.F_SerIP);
            reqPack.sLaCommPar.wSerPort = (ushort)param.F_SerPort;
            reqPack.sLaCommPar.uEnableReal = 0;
            // Text is copied into fresh zero-filled 50-byte buffers. Longer values are cut at 50
            // bytes and shorter ones keep trailing zeros. A null F_WifiName or F_WifiPWD makes
            // GetBytes throw ArgumentNullException.
            reqPack.sLaCommPar.rgWifiName = new byte[50];
            byte[] arr = System.Text.Encoding.Default.GetBytes(param.F_WifiName);
            Array.Copy(arr, reqPack.sLaCommPar.rgWifiName, Math.Min(arr.Length, reqPack.sLaCommPar.rgWifiName.Length));
            reqPack.sLaCommPar.rgWifiPWD = new byte[50];
            byte[] pwdArr = System.Text.Encoding.Default.GetBytes(param.F_WifiPWD);
            Array.Copy(pwdArr, reqPack.sLaCommPar.rgWifiPWD, Math.Min(pwdArr.Length, reqPack.sLaCommPar.rgWifiPWD.Length));
            reqPack.sLaCommPar.uOnlineWay = (byte)param.F_OnlineWay;
            // uEnableGprsNet is always sent as 1 and uEnableReal as 0, regardless of param.
            reqPack.sLaCommPar.uEnableGprsNet = 1;
            reqPack.sLaCommPar.uEnableDhcp = (byte)param.F_EnableDhcp;
            // Sealed with the same fixed key as the search request; the 228-byte packet is MACed
            // over its first 220 bytes.
            SetPutReqFinal(ref reqPack.end, "41424344454647483230313230323135", reqPack,(ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()));

            byte[] buffer = ConvertObject.StructToBytes(reqPack);

            IPEndPoint server = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 14440);

            udpClient = new UdpClient(14440);
           
            udpClient.Send(buffer, buffer.Length, server);
            // With a 100 ms receive timeout, the loop polls about ten times in its 1-second
            // window.
            udpClient.Client.ReceiveTimeout = 100;
            int tick1 = Environment.TickCount;
            IPEndPoint point = new IPEndPoint(IPAddress.Any, 0);
            while (Environment.TickCount - tick1 < 1 * 1000)
            {
                try
                {
                    byte[] buff = udpClient.Receive(ref point);
                    if (buff == null || isLocalIp(point.Address.ToString()))
                        continue;

                    LogHelper.WriteLogInfo("配置设备: " + point.Address + " " + ConvertHelper.BytesToHexString(buff));
                    RespConfigDevicePack respPack = (RespConfigDevicePack)ConvertObject.BytesToStruct(buff, typeof(RespConfigDevicePack));
                    // Only the response code is taken, and the first parsed reply ends the wait.
                    RespCode = respPack.head.wRespCode;
                    break;
                }
                catch (System.Exception)
                {
                }
            }
            udpClient.Close();
            LogHelper.WriteLogInfo("配置设备:" + RespCode);
            return RespCode;
        }

        /// <summary>
        /// Sends an initialization request straight to param.F_IP instead of broadcasting it.
        /// Returns the first parsed reply's wRespCode, or 0xFF if nothing arrives within 1 second.
        /// Unlike the other two, it seals with the device's own F_CommSignKey rather than the fixed
        /// key, and it does not skip local addresses.
        /// </summary>
        public int InitNetDevice(NetDevice param)
        {
            int RespCode = 0xFF;
            LogHelper.WriteLogInfo("InitNetDevice");
            byte[] rgTermSN = ConvertHelper.HexStringToBytes(param.F_DevId);
            ReqInitDevicePack reqPack = new ReqInitDevicePack();
            SetPutReqFirst(ref reqPack.head, (ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()), 0, 0xFF, CODE_MJInitDevice, rgTermSN);
            // With no body, the MAC covers only the 41-byte header (49 - 8).
            SetPutReqFinal(ref reqPack.end, param.F_CommSignKey, reqPack, (ushort)System.Runtime.InteropServices.Marshal.SizeOf(reqPack.GetType()));

            byte[] buffer = ConvertObject.StructToBytes(reqPack);

            // IPAddress.Parse throws FormatException on malformed F_IP, before the socket is
            // bound.
            IPEndPoint server = new IPEndPoint(IPAddress.Parse(param.F_IP), 14440);

            udpClient = new UdpClient(14440);

            udpClient.Send(buffer, buffer.Length, server);
            udpClient.Client.ReceiveTimeout = 100;
            int tick1 = Environment.TickCount;
            IPEndPoint point = new IPEndPoint(IPAddress.Any, 0);
            while (Environment.TickCount - tick1 < 1 * 1000)
            {
                try
                {
                    byte[] buff = udpClient.Receive(ref point);
                    if (buff == null)
                        continue;

                    LogHelper.WriteLogInfo("初始化设备: " + point.Address + " " + ConvertHelper.BytesToHexString(buff));
                    RespInitDevicePack respPack = (RespInitDevicePack)ConvertObject.BytesToStruct(buff, typeof(RespInitDevicePack));
                    RespCode = respPack.head.wRespCode;
                    break;
                }
                catch (System.Exception)
                {
                }
            }
            udpClient.Close();
            LogHelper.WriteLogInfo("初始化完成");
            return RespCode;
        }
    }
}
