/*
 * Builds and checks proxy protocol packets: a header struct with the "EXSP" marker, a sequence
 * number, terminal serial, device type, direction, error code and data length, then the data, then
 * an end struct holding a 4-byte MAC and "SPXE". CreateSendCmd and CheckPack share MakeMac, which
 * runs 3DES in CBC mode over every byte except the last 8 and keeps the last 4 bytes of the
 * result. The sequence counter is static and shared by all callers, guarded by a lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using BelreTra.Util;

namespace BelreTra.UsbProtocol.Protocol.Proxy
{
    /// <summary>
    /// 代理协议：Package_Header + 数据域 + Package_End(MAC + "SPXE")
    /// </summary>
    public static class ProxyBusiness
    {
        /// <summary>
        /// MAC密钥
        /// </summary>
        private const string MAC_KEY = "41424344454647483230313230323135";

        /// <summary>
        /// Serialises updates to reqSeqNo so that concurrent senders never get the same sequence
        /// number.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// 包序列号，从1开始，回绕至1
        /// </summary>
        private static UInt64 reqSeqNo = 0;

        /// <summary>
        /// 组代理协议包
        /// </summary>
        public static void CreateSendCmd(byte[] data, int length, string devSn, byte devType, byte direction, int errCode, ref byte[] packet)
        {
            Package_Header header = new Package_Header();
            header.rgHead = Encoding.ASCII.GetBytes("EXSP");
            lock (_lock)
            {
                // The first call yields 1; at UInt64.MaxValue the counter restarts at 1, so 0 is
                // never sent.
                reqSeqNo = (reqSeqNo == UInt64.MaxValue) ? 1 : reqSeqNo + 1;
                header.rgReqSeqNo = reqSeqNo;
            }
            header.rgTermSN = ConvertHelper.HexStringToByte(devSn, 16);
            header.uDevType = devType;
            header.uDirection = direction;
            // Both casts keep only the low 16 bits, e.g. a length of 70000 would be written as
            // 4464.
            header.wErrCode = (ushort)errCode;
            header.wLength = (ushort)length;
            byte[] head = ConvertObject.StructToBytes(header);

            // The trailer area is still all zeros when the MAC is computed; MakeMac leaves out the
            // last 8 bytes, so those zeros do not affect it.
            packet = new byte[head.Length + length + Marshal.SizeOf(typeof(Package_End))];
            Array.Copy(head, packet, head.Length);
            if (length > 0)
            {
                Array.Copy(data, 0, packet, head.Length, length);
            }

            Package_End end = new Package_End();
            end.rgMAC = MakeMac(packet);
            end.rgEnd = Encoding.ASCII.GetBytes("SPXE");
            byte[] tail = ConvertObject.StructToBytes(end);
            // The trailer is written last, over the reserved bytes at the very end of the packet.
            Array.Copy(tail, 0, packet, packet.Length - tail.Length, tail.Length);
        }

        /// <summary>
        /// 检查代理协议包：长度、包头包尾标志和MAC
        /// </summary>
        public static bool CheckPack(byte[] bytes, ref Package_Header header, ref Package_End end)
        {
            int endLen = Marshal.SizeOf(typeof(Package_End));
            // Rejects null or short buffers before the struct conversions read the header and
            // trailer.
            if (bytes == null || bytes.Length < Marshal.SizeOf(typeof(Package_Header)) + endLen)
            {
                return false;
            }
            header = (Package_Header)ConvertObject.BytesToStruct(bytes, typeof(Package_Header));
            // The trailer is always taken from the last endLen bytes, whatever the header's length
            // field says.
            end = (Package_End)ConvertObject.BytesToStruct(bytes, bytes.Length - endLen, typeof(Package_End));
            if (Encoding.ASCII.GetString(header.rgHead) != "EXSP" || Encoding.ASCII.GetString(end.rgEnd) != "SPXE")
            {
                return false;
            }
            // Only the first 4 bytes are compared, matching the 4-byte MAC that MakeMac produces.
            return CommonHelper.MemoryCompare(end.rgMAC, MakeMac(bytes), 4) == 0;
        }

        /// <summary>
        /// 3DES MAC：对去掉包尾8字节的整包计算，取最后4字节
        /// </summary>
        private static byte[] MakeMac(byte[] packet)
        {
            // The result is a string; its last 8 characters are turned into 4 bytes, which are the
            // final 4 bytes of the last cipher block.
            string strMac = DESEncrypt.Encrypt(packet, packet.Length - 8, MAC_KEY, CipherMode.CBC, "3230313230323135");
            if (strMac.Length > 0)
            {
                strMac = strMac.Substring(strMac.Length - 8, 8);
            }
            return ConvertHelper.HexStringToByte(strMac, 4);
        }
    }
}
