using System;
using System.Runtime.InteropServices;

namespace BelreTra.UsbProtocol.Protocol.Proxy
{
    /// <summary>
    /// 三. PROT与IP数据交换结构体
    /// </summary>
    /// 

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Package_Header
    {

        /// <summary>
        /// 包头标志（4 字节）
        /// “EXSP”（0x455850）
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] rgHead;            

        /// <summary>
        /// 包序列号（8 字节）
        /// 由终端发起的递增流水号，从1开始，至0xFFFFFFFFFFFFFFFF后回绕至1
        /// </summary>
        public UInt64 rgReqSeqNo;	

        /// <summary>
        /// 设备SN[12208131010,]
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] rgTermSN;		

        /// <summary>
        /// 设备类型
        /// 0-MIS，卡片服务器
        /// 1-Terminal，终端，指公交发卡机
        /// 4-ViewCard，小额卡发卡机
        /// 5-RFCard，非接触小额卡
        /// </summary>
        public byte uDevType;		

        /// <summary>
        /// 消息传输方向（1 字节）
        /// 0-None，无意义
        /// 1-Up，设备上行消息
        /// 2-Down，服务器下行消息
        /// </summary>
        public byte uDirection;			

        /// <summary>
        /// 回应码
        /// 0-请求；其他回应码详见0终端交易回应码（返回码原为2个字节）
        /// 2010- 02-06
        /// </summary>
        public ushort wErrCode;	
        /// <summary>
        /// 数据域长度
        /// </summary>
        public ushort wLength;			
    }

    /// <summary>
    /// Fixed 8-byte trailer. With Pack = 1 the MAC takes bytes 0-3 and the end marker bytes 4-7,
    /// with no padding. Both arrays must hold exactly 4 bytes when the struct is marshalled, or
    /// Marshal throws ArgumentException, so the byte count of a packet stays header plus wLength
    /// plus 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Package_End
    {
        /// <summary>
        /// MAC校验码
        /// 每个包尾部的4个字节的MAC校验码，整包加密(包括包头、数据域、MAC码和包尾部)，使用的加密密钥为基本密钥的密钥变化因子计算K1。
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] rgMAC;			

        /// <summary>
        /// 包尾标志（4 字节）
        /// “SPXE”（0x53505845），加密包尾部
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] rgEnd;			
    }

    /// <summary>
    /// 通讯错误代码枚举
    /// </summary>
    public enum COMM_ERROR
    {
        /// <summary>
        /// 成功
        /// </summary>
        ERR_OK = 0,
        /// <summary>
        /// 不在线
        /// </summary>
        ERR_NOT_ONLINE = 1,
        /// <summary>
        /// 没有设备
        /// </summary>
        ERR_NOT_DEVICE = 2
    }
}
