/*
 * Finds a card reader that shows up as a disk device and exchanges raw packets with it through
 * SCSI pass-through requests. USBConnect gives the disk interface class to UDisk_FindDevice, which
 * walks the present devices, opens each one whose path holds the wanted type written as "d.d", and
 * keeps the first one that answers the 0x87 check in UDisk_CheckDevice. The handle it returns is
 * then passed, widened to Int64, to UDisk_SendData (opcode 0x86, host to device) and
 * UDisk_ReadData (opcode 0x85, device to host), and finally to USB_Close. Each transfer builds its
 * own request block and allocates and frees its own unmanaged data buffer, so the methods share no
 * state.
 */
using System;
using System.Runtime.InteropServices;
using BelreTra.Util;

namespace BelreTra.UsbProtocol.Protocol.UsbDev
{
    /// <summary>
    /// 猫卡USB通信类.
    /// 主要用于产生USB数据包和发送USB数据包到读卡器
    /// </summary>
    internal static class UsbProtocol
    {
        #region Windows API DllImport Statement

        [DllImport("hid.dll")]
        public static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, UInt32 Enumerator, IntPtr HwndParent, DIGCF Flags);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Boolean SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData,
            ref Guid interfaceClassGuid, UInt32 memberIndex, ref DEVICE_INTERFACE_DATA deviceInterfaceData);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Boolean SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet,
            ref DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr deviceInterfaceDetailData, int deviceInterfaceDetailDataSize,
            ref int requiredSize, DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern Boolean SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Int32 CloseHandle(Int32 hObject);

        /// <summary>
        /// The same request struct is passed as both input and output, so the status the driver
        /// writes comes back into the caller's struct. The payload itself travels through the
        /// unmanaged block that DataBuffer points to, not through the struct.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Int32 DeviceIoControl(IntPtr hDevice, UInt32 dwIoControlCode,
                                             ref SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER lpInBuffer,
                                             Int32 nInBufferSize,
                                             ref SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER lpOutbuffer,
                                             Int32 nOutBufferSize,
                                             ref Int32 lpByteReturned,
                                             IntPtr lpOverlapped);

        /// <summary>
        /// The handle comes back as Int32. Callers treat a negative value (INVALID_HANDLE_VALUE,
        /// -1) as failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Int32 CreateFile(String lpFileName, UInt32 dwDesiredAccess,
                                     UInt32 dwShareMode, Int32 lpSecurityAttributes,
                                     Int32 dwCreationDisposition, Int32 dwFlagsAndAttributes, Int32 hTemplateFile);

        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern Boolean ReadFile(IntPtr hFile, Byte[] lpBuffer, UInt32 nNumberOfBytesToRead, ref UInt32 lpNumberOfBytesRead, IntPtr lpOverlapped);

        #endregion

        #region Defined Constant

        private const Int32 DIGCF_PRESENT = 0x00000002;
        private const Int32 DIGCF_DEVICEINTERFACE = 0x00000010;
        private const Int32 FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        private const UInt32 GENERIC_READ = 0x80000000;
        private const UInt32 GENERIC_WRITE = 0x40000000;
        private const UInt32 FILE_SHARE_READ = 0x00000001;
        private const UInt32 FILE_SHARE_WRITE = 0x00000002;
        private const Int32 OPEN_EXISTING = 3;
        private const Int32 INVALID_HANDLE_VALUE = -1;
        private const Int32 FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const Int32 FILE_FLAG_DELETE_ON_CLOSE = 0x04000000;
        private const Int32 FILE_FLAG_OVERLAPPED = 0x40000000;

        private const Int32 CDB10GENERIC_LENGTH = 10;
        /// <summary>
        /// This is the control code used by all three transfer methods: UDisk_CheckDevice,
        /// UDisk_SendData and UDisk_ReadData.
        /// </summary>
        private const Int32 IOCTL_SCSI_PASS_THROUGH_DIRECT = 0x0004D014;

        private const Int32 FSCTL_LOCK_VOLUME = 0x00090018;

        private const Int32 SCSI_IOCTL_DATA_IN = 1;
        private const Int32 SCSI_IOCTL_DATA_OUT = 0;

        private const Int32 PURGE_TXABORT = 0x0001;
        private const Int32 PURGE_RXABORT = 0x0002;
        private const Int32 PURGE_TXCLEAR = 0x0004;
        private const Int32 PURGE_RXCLEAR = 0x0008;

        /// <summary>
        /// 磁盘设备接口类(GUID_DEVINTERFACE_DISK)
        /// </summary>
        internal static readonly Guid DiskGuid = new Guid(0x53F56307, 0xB6BF, 0x11D0, 0x94, 0xF2, 0x00, 0xA0, 0xC9, 0x1E, 0xFB, 0x8B);

        #endregion

        /// <summary>
        /// 测试标准猫卡设备
        /// </summary>
        /// <param name="lDeviceType"></param>
        /// <param name="HidGuid"></param>
        /// <returns></returns>
        internal static Int32 UDisk_FindDevice(Int64 lDeviceType, Guid HidGuid)
        {
            Int32 iDevice = 0;

            IntPtr oDeviceInfoSet = SetupDiGetClassDevs(ref HidGuid, 0, IntPtr.Zero, DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);

            UInt32 iDeviceIndex = 0;
            Int32 iBufferSize = 0;
            Boolean bFound = false;

            DEVICE_INTERFACE_DATA oInterface = new DEVICE_INTERFACE_DATA();
            DEVINFO_DATA tDevinfoData = new DEVINFO_DATA();
            DEVICE_INTERFACE_DETAIL_DATA tDeviceInterfaceDetailData = new DEVICE_INTERFACE_DETAIL_DATA();

            // The loop ends only in two ways: break on the first device that passes
            // UDisk_CheckDevice, or the return of -1 once enumeration runs out of interfaces.
            while (!bFound)
            {
                // cbSize has to be set before every enumeration call, because the API checks it
                // against its own struct size.
                oInterface.cbSize = Marshal.SizeOf(oInterface);

                if (!SetupDiEnumDeviceInterfaces(oDeviceInfoSet, IntPtr.Zero, ref HidGuid, iDeviceIndex, ref oInterface))
                {
                    //没有更多的USB
                    SetupDiDestroyDeviceInfoList(oDeviceInfoSet);
                    return -1;
                }

                tDevinfoData.cbSize = Marshal.SizeOf(tDevinfoData);

                // This first call passes no buffer and a size of 0. It only fills iBufferSize with
                // the bytes needed for the detail data.
                SetupDiGetDeviceInterfaceDetail(oDeviceInfoSet, ref oInterface, IntPtr.Zero, 0, ref iBufferSize, tDevinfoData);
                IntPtr rgDetailData = Marshal.AllocHGlobal(iBufferSize);
                // The API checks this size, not the full buffer length: 6 in a 32-bit process (with
                // Pack = 2, 4-byte cbSize plus one 2-byte path character), 8 in a 64-bit one.
                tDeviceInterfaceDetailData.cbSize = (IntPtr.Size == 8) ? 8 : Marshal.SizeOf(typeof(DEVICE_INTERFACE_DETAIL_DATA));
                Marshal.StructureToPtr(tDeviceInterfaceDetailData, rgDetailData, false);

                SetupDiGetDeviceInterfaceDetail(oDeviceInfoSet, ref oInterface, rgDetailData, iBufferSize, ref iBufferSize, tDevinfoData);

                // The device path string begins right after the 4-byte cbSize field of the detail
                // data. It is read before the block is freed.
                IntPtr pDevicePathName = IntPtr.Add(rgDetailData, 4);
                String sDevicePath = Marshal.PtrToStringAuto(pDevicePathName);
                Marshal.FreeHGlobal(rgDetailData);

                // For example, lDeviceType 12 gives '1' + "." + '2', so the path must contain
                // "1.2". Only values 0–99 turn into two digit characters.
                if (sDevicePath.IndexOf(Convert.ToChar(lDeviceType / 10 + '0') + "." + Convert.ToChar(lDeviceType % 10 + '0')) != -1)
                {
                    iDevice = CreateFile(sDevicePath,
                                 GENERIC_READ | GENERIC_WRITE,
                                 FILE_SHARE_READ | FILE_SHARE_WRITE,
                                 0, OPEN_EXISTING, 0, 0);

                    // If the open fails (a negative handle), nothing is closed and the loop moves
                    // on to the next interface index.
                    if (iDevice >= 0)
                    {
                        // A device whose path matches but fails the 0x87 check has its handle
                        // closed, and the search continues.
                        if (UDisk_CheckDevice(iDevice, lDeviceType) == false)
                        {
                            bFound = false;

                            CloseHandle(iDevice);
                            iDevice = 0;

                            CloseHandle(iDevice);
                        }
                        else
                        {
                            bFound = true;
                            break;
                        }
                    }
                }

                iDeviceIndex++;
            }

            // The device info list is released on the success path as well. The handle that was
            // found stays open for the caller.
            SetupDiDestroyDeviceInfoList(oDeviceInfoSet);
            return iDevice;
        }

        /// <summary>
        /// 测试猫卡设备类型
        /// </summary>
        /// <param name="lHidDevice"></param>
        /// <param name="lDeviceType"></param>
        /// <returns></returns>
        internal static Boolean UDisk_CheckDevice(Int64 lHidDevice, Int64 lDeviceType)
        {
            // The 32 zero bytes are copied into the unmanaged buffer, so any byte the device does
            // not write reads back as 0 and cannot match the 0x55 marker.
            Byte[] TBuffer = new Byte[32];
            Int32 lDataRead = 0;

            SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER TScsiIoControl = new SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER();

            TScsiIoControl.sptd.byCdb = new Byte[16];
            TScsiIoControl.ucSenseBuf = new Byte[32];

            TScsiIoControl.sptd.snLength = (Int16)Marshal.SizeOf(typeof(SCSI_PASS_THROUGH_DIRECT));
            TScsiIoControl.sptd.TargetId = 1;
            TScsiIoControl.sptd.CdbLength = CDB10GENERIC_LENGTH;
            TScsiIoControl.sptd.DataIn = SCSI_IOCTL_DATA_IN;

            // Only 2 bytes are requested, even though the buffer holds 32.
            TScsiIoControl.sptd.DataTransferLength = 2;
            TScsiIoControl.sptd.TimeOutValue = 200;
            TScsiIoControl.sptd.DataBuffer = Marshal.AllocHGlobal(TBuffer.Length);

            Marshal.Copy(TBuffer, 0, TScsiIoControl.sptd.DataBuffer, TBuffer.Length);

            TScsiIoControl.sptd.SenseInfoOffset = 48; //16 + 16 + 4 + 4,  sizeof(SCSI_PASS_THROUGH_DIRECT) + padding to DWORD
            TScsiIoControl.sptd.byCdb[0] = 0x87;      //TEST!!

            Int32 iIoLengh = Marshal.SizeOf(TScsiIoControl);
            Int32 iRet = DeviceIoControl((IntPtr)lHidDevice, IOCTL_SCSI_PASS_THROUGH_DIRECT,
                ref TScsiIoControl, iIoLengh, ref TScsiIoControl, iIoLengh, ref lDataRead, IntPtr.Zero);

            // DeviceIoControl returns nonzero on success. On failure the buffer is freed here
            // because the later free is never reached.
            if (iRet <= 0)
            {
                Marshal.FreeHGlobal(TScsiIoControl.sptd.DataBuffer);
                return false;
            }

            Marshal.Copy(TScsiIoControl.sptd.DataBuffer, TBuffer, 0, TBuffer.Length);
            Marshal.FreeHGlobal(TScsiIoControl.sptd.DataBuffer);
            // The reply must be 0x55 followed by the low byte of the type. For example, type 12
            // needs 0x55, 0x0C. The cast drops the higher bytes, so type 268 would also match
            // 0x0C.
            if (TBuffer[0] == 0x55 && TBuffer[1] == (Byte)lDeviceType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 发送USB数据包
        /// </summary>
        /// <param name="lHidDevice"></param>
        /// <param name="reqbuf"></param>
        /// <returns></returns>
        internal static Boolean UDisk_SendData(Int64 lHidDevice, Byte[] reqbuf)
        {
            //定义USB数据包数据结构变量
            Int32 datalen = 0;
            SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER TScsiIoControl = new SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER();

            TScsiIoControl.sptd.byCdb = new Byte[16];
            TScsiIoControl.ucSenseBuf = new Byte[32];

            TScsiIoControl.sptd.snLength = (Int16)Marshal.SizeOf(typeof(SCSI_PASS_THROUGH_DIRECT));
            TScsiIoControl.sptd.TargetId = 1;
            TScsiIoControl.sptd.CdbLength = CDB10GENERIC_LENGTH;
            TScsiIoControl.sptd.DataIn = SCSI_IOCTL_DATA_OUT;

            // The transfer length comes from the array, so reqbuf must already be the complete
            // packet. A zero-length array sends no payload.
            TScsiIoControl.sptd.DataTransferLength = reqbuf.Length;
            TScsiIoControl.sptd.TimeOutValue = 2000;
            TScsiIoControl.sptd.DataBuffer = Marshal.AllocHGlobal(reqbuf.Length);

            Marshal.Copy(reqbuf, 0, TScsiIoControl.sptd.DataBuffer, reqbuf.Length);

            TScsiIoControl.sptd.SenseInfoOffset = 48;
            TScsiIoControl.sptd.byCdb[0] = 0x86;

            Int32 i_IoLengh = Marshal.SizeOf(TScsiIoControl);
            Int32 re = DeviceIoControl((IntPtr)lHidDevice, IOCTL_SCSI_PASS_THROUGH_DIRECT,
                ref TScsiIoControl, i_IoLengh, ref TScsiIoControl, i_IoLengh, ref datalen, IntPtr.Zero);
            // The buffer is freed before the result is tested, so it is released whether or not
            // the call succeeded.
            Marshal.FreeHGlobal(TScsiIoControl.sptd.DataBuffer);
            if (re == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读取USB数据
        /// </summary>
        /// <param name="lHidDevice"></param>
        /// <returns></returns>
        internal static Boolean UDisk_ReadData(Int64 lHidDevice, ref Byte[] respbuf)
        {
            // Every read asks for a fixed 1024 bytes, however long the device's reply is.
            Int32 lBufferSizeRead = 0x400;
            Int32 datalen = 0;
            SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER TScsiIoControl = new SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER();

            TScsiIoControl.sptd.byCdb = new Byte[16];
            TScsiIoControl.ucSenseBuf = new Byte[32];

            TScsiIoControl.sptd.snLength = (Int16)Marshal.SizeOf(typeof(SCSI_PASS_THROUGH_DIRECT));
            TScsiIoControl.sptd.TargetId = 1;
            TScsiIoControl.sptd.CdbLength = CDB10GENERIC_LENGTH;
            TScsiIoControl.sptd.DataIn = SCSI_IOCTL_DATA_IN;

            TScsiIoControl.sptd.DataTransferLength = lBufferSizeRead;
            TScsiIoControl.sptd.TimeOutValue = 2000;
            TScsiIoControl.sptd.DataBuffer = Marshal.AllocHGlobal(lBufferSizeRead);
            TScsiIoControl.sptd.SenseInfoOffset = 48;
            TScsiIoControl.sptd.byCdb[0] = 0x85;

            Int32 i_IoLengh = Marshal.SizeOf(TScsiIoControl);
            Int32 bo = DeviceIoControl(new IntPtr(lHidDevice), IOCTL_SCSI_PASS_THROUGH_DIRECT,
                ref TScsiIoControl, i_IoLengh, ref TScsiIoControl, i_IoLengh, ref datalen, IntPtr.Zero);

            if (bo != 0)
            {
                // On success respbuf is replaced with a new 1024-byte array holding the whole
                // buffer. On failure the caller's array is left as it was.
                respbuf = new byte[lBufferSizeRead];
                Marshal.Copy(TScsiIoControl.sptd.DataBuffer, respbuf, 0, lBufferSizeRead);
            }
            Marshal.FreeHGlobal(TScsiIoControl.sptd.DataBuffer);

            return bo != 0;
        }

        /// <summary>
        /// 关闭USB连接句柄。
        /// </summary>
        /// <param name="hUSBHandle"></param>
        internal static void USB_Close(int hUSBHandle)
        {
            // Only positive handles are closed, so 0 and -1 from a failed search are ignored.
            if (hUSBHandle > 0)
            {
                CloseHandle(hUSBHandle);
                hUSBHandle = 0;
            }
        }

        /// <summary>
        /// 建立与猫卡USB连接,主要调用了UDisk_FindDevice函数.
        /// </summary>
        /// <param name="DeviceType"></param>
        /// <param name="li_HidDevice">打开的设备句柄,供收发数据使用,用完由USB_Close关闭</param>
        /// <returns></returns>
        internal static bool USBConnect(int DeviceType, out Int32 li_HidDevice)
        {
            Guid HidGuid = DiskGuid;

            li_HidDevice = UDisk_FindDevice(DeviceType, HidGuid);

            // UDisk_FindDevice returns -1 when no device matched, so only a positive handle counts
            // as connected.
            if (li_HidDevice > 0)
            {
                return true;
            }

            return false;
        }
    }
}
