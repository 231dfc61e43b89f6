/*
 * Frames reader commands and validates replies. A request is FC_ReqHeader (Head 0x55AA, Length,
 * Command), then Length data bytes, then FC_End (a one-byte checksum and 0xAA55). SendPackUsbAck
 * sends the request over USB and reads a reply. It checks the reply's head marker, that the
 * declared length fits in the buffer, the end marker and the checksum, and returns the device's
 * response code. Any transport or framing failure is returned as an FCOMM_ERROR value instead.
 */
using System;
using System.Runtime.InteropServices;
using BelreTra.Util;

namespace BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo
{
    /// <summary>
    /// 读卡器通讯协议：组请求包，经USB发送并校验读卡器的回应包
    /// </summary>
    public static class FCProtocol
    {
        /// <summary>
        /// 包头标志
        /// </summary>
        public const UInt16 FC_HEAD = 0x55AA;

        /// <summary>
        /// 包尾标志
        /// </summary>
        public const UInt16 FC_END = 0xAA55;

        /// <summary>
        /// 组请求包：FC_ReqHeader + 包数据区 + FC_End
        /// </summary>
        public static void SetPackedData(ushort command, ushort length, byte[] data, ref byte[] packet)
        {
            FC_ReqHeader header = new FC_ReqHeader();
            header.Head = FC_HEAD;
            header.Length = length;
            header.Command = command;
            byte[] head = ConvertObject.StructToBytes(header);

            packet = new byte[head.Length + length + Marshal.SizeOf(typeof(FC_End))];
            Array.Copy(head, packet, head.Length);
            if (length > 0)
            {
                // `data` must hold at least `length` bytes, or Array.Copy throws.
                Array.Copy(data, 0, packet, head.Length, length);
            }

            FC_End end = new FC_End();
            // The checksum covers the header and data only, not the trailer.
            end.CheckSum = CheckSum(packet, head.Length + length);
            end.End = FC_END;
            byte[] tail = ConvertObject.StructToBytes(end);
            Array.Copy(tail, 0, packet, head.Length + length, tail.Length);
        }

        /// <summary>
        /// 校验：包头和数据区加和后取补码
        /// </summary>
        public static byte CheckSum(byte[] buffer, int length)
        {
            byte sum = 0;
            for (int i = 0; i < length; i++)
            {
                sum += buffer[i];
            }
            // The byte sum wraps modulo 256, and the result is its two's complement. For example,
            // bytes 0x01 and 0x02 sum to 3, giving 0xFD. A sum of 0 gives 0x100, which the cast
            // turns into 0. Adding the checksum to the sum therefore always yields 0 modulo 256.
            return (byte)(0x100 - sum);
        }

        /// <summary>
        /// 发送请求包并读取回应包，返回回应码；通讯失败或回应包错误时返回对应的FCOMM_ERROR
        /// </summary>
        public static int SendPackUsbAck(int handle, byte[] packet, ref byte[] response)
        {
            int headLen = Marshal.SizeOf(typeof(FC_RespHeader));
            int endLen = Marshal.SizeOf(typeof(FC_End));
            // The minimum valid request is a header plus a trailer, with no data.
            if (packet == null || packet.Length < Marshal.SizeOf(typeof(FC_ReqHeader)) + endLen)
            {
                return (int)FCOMM_ERROR.ERR_PARM;
            }
            if (!UsbProtocol.UDisk_SendData(handle, packet))
            {
                // A send failure is reported as ERR_OPEN and a read failure as ERR_NOTRET, so
                // callers can tell the two apart.
                return (int)FCOMM_ERROR.ERR_OPEN;
            }
            if (!UsbProtocol.UDisk_ReadData(handle, ref response))
            {
                return (int)FCOMM_ERROR.ERR_NOTRET;
            }

            FC_RespHeader header = (FC_RespHeader)ConvertObject.BytesToStruct(response, typeof(FC_RespHeader));
            // len is the offset where the reply's trailer starts, taken from the reply's own
            // length field.
            int len = headLen + header.Length;
            // Checks that the trailer fits inside the received buffer before it is read at offset
            // len.
            if (header.Head != FC_HEAD || len + endLen > response.Length)
            {
                return (int)FCOMM_ERROR.ERR_DATA;
            }
            FC_End end = (FC_End)ConvertObject.BytesToStruct(response, len, typeof(FC_End));
            // The checksum is recomputed over the reply's header and data, the same span
            // SetPackedData uses for requests.
            if (end.End != FC_END || end.CheckSum != CheckSum(response, len))
            {
                return (int)FCOMM_ERROR.ERR_DATA;
            }
            return header.Response;
        }
    }
}
