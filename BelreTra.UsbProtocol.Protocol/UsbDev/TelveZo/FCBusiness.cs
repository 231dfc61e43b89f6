/*
 * Card reader commands built on FCProtocol. FC_UsbInit finds the reader through the USB layer and
 * returns a handle, which FC_Ring and FC_Card must receive and FC_UsbExit closes. Each command
 * builds a request with SetPackedData and returns the result of SendPackUsbAck, where 0 is
 * success.
 */
using System;
using System.Runtime.InteropServices;

namespace BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo
{
    /// <summary>
    /// 读卡器业务：打开/关闭USB读卡器，铃声，寻卡
    /// </summary>
    public static class FCBusiness
    {
        /// <summary>
        /// 铃声命令
        /// </summary>
        public const ushort FC_CMD_RING = 0x1001;

        /// <summary>
        /// 寻卡命令
        /// </summary>
        public const ushort FC_CMD_CARD = 0x1002;

        /// <summary>
        /// 打开读卡器，返回句柄(大于0成功)
        /// </summary>
        public static int FC_UsbInit()
        {
            return UsbProtocol.UDisk_FindDevice(DefineTermType.CREAD_DEV_TYPE, UsbProtocol.DiskGuid);
        }

        /// <summary>
        /// 关闭读卡器
        /// </summary>
        public static void FC_UsbExit(int handle)
        {
            UsbProtocol.USB_Close(handle);
        }

        /// <summary>
        /// 读卡器铃声
        /// </summary>
        public static int FC_Ring(int handle, int time)
        {
            byte[] packet = null;
            byte[] response = null;
            // The ring time is sent as a 2-byte ushort in machine byte order, matching the
            // declared length of 2.
            FCProtocol.SetPackedData(FC_CMD_RING, 2, BitConverter.GetBytes((ushort)time), ref packet);
            return FCProtocol.SendPackUsbAck(handle, packet, ref response);
        }

        /// <summary>
        /// 寻卡，成功时返回卡物理序列号
        /// </summary>
        public static int FC_Card(int handle, byte mode, ref uint serialNo)
        {
            byte[] packet = null;
            byte[] response = null;
            // Sends the search mode as a single data byte.
            FCProtocol.SetPackedData(FC_CMD_CARD, 1, new byte[] { mode }, ref packet);
            int ret = FCProtocol.SendPackUsbAck(handle, packet, ref response);
            if (ret == 0)
            {
                // The 4-byte serial starts right after the response header. It is read only on
                // success, so serialNo is left unchanged on any error.
                serialNo = BitConverter.ToUInt32(response, Marshal.SizeOf(typeof(FC_RespHeader)));
            }
            return ret;
        }
    }
}
