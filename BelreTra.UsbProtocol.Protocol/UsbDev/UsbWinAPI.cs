/*
 * Declares the managed layouts of the SetupAPI enumeration and SCSI pass-through structures used
 * by UsbProtocol. Field order and packing decide the bytes that are marshalled to the native
 * calls, so changing them changes what the driver reads.
 */
using System;
using System.Runtime.InteropServices;

namespace BelreTra.UsbProtocol.Protocol.UsbDev
{
    /// <summary>
    /// UDisk_FindDevice sets cbSize from Marshal.SizeOf of this struct before each enumeration
    /// call.
    /// </summary>
    public struct DEVICE_INTERFACE_DATA
    {
        public int cbSize;
        public Guid interfaceClassGuid;
        public int flags;
        public IntPtr reserved;
    }
    
    /// <summary>
    /// Pack = 2 keeps Marshal.SizeOf at 6, the value UDisk_FindDevice writes into cbSize in a
    /// 32-bit process (8 in a 64-bit one).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2 /* for .Net 1.1 */ )]
    public struct DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;
        public short snDevicePath;
    }

    /// <summary>
    /// SP_DEVINFO_DATA; a class, so it is passed as a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class DEVINFO_DATA
    {
        public int cbSize;
        public Guid classGuid;
        public int devInst;
        public IntPtr reserved;
    }

    /// <summary>
    /// UDisk_FindDevice combines PRESENT and DEVICEINTERFACE, so only attached devices that expose
    /// the given interface class are listed.
    /// </summary>
    public enum DIGCF
    {
        DIGCF_DEFAULT = 0x00000001,
        DIGCF_PRESENT = 0x00000002,
        DIGCF_ALLCLASSES = 0x00000004,
        DIGCF_PROFILE = 0x00000008,
        DIGCF_DEVICEINTERFACE = 0x00000010
    }

    /// <summary>
    /// Each caller must assign a 16-byte byCdb array before marshalling, and puts the opcode in its
    /// first byte.
    /// </summary>
    public struct SCSI_PASS_THROUGH_DIRECT
    {
        public Int16 snLength;
        public Byte ScsiStatus;
        public Byte PathId;
        public Byte TargetId;
        public Byte Lun;
        public Byte CdbLength;
        public Byte SenseInfoLength;
        public Byte DataIn;

        public Int32 DataTransferLength;
        public Int32 TimeOutValue;
        public IntPtr DataBuffer;
        public Int32 SenseInfoOffset;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] byCdb;
    }

    /// <summary>
    /// The whole struct is passed as the DeviceIoControl buffer, and its marshalled size is given
    /// for both the input and output lengths.
    /// </summary>
    public struct SCSI_PASS_THROUGH_DIRECT_WITH_BUFFER
    {
        internal SCSI_PASS_THROUGH_DIRECT sptd;
        public Int64 lFiller;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        internal Byte[] ucSenseBuf;
    }
}
