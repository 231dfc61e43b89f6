using System;
using System.Runtime.InteropServices;

namespace BelreTra.UsbProtocol.Protocol.UsbDev.TelveZo
{
    #region COMM UNIT

    /// <summary>
    /// PC请求包：数据头
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FC_ReqHeader
    {
        /// <summary>
        /// 包头标志
        /// </summary>
        public UInt16 Head;

        /// <summary>
        /// 包数据区长度
        /// </summary>
        public UInt16 Length;

        /// <summary>
        /// 命令代码
        /// 见0命令代码列表
        /// </summary>
        public UInt16 Command;
    };

    /// <summary>
    /// 读卡器响应包：数据头
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FC_RespHeader
    {
        /// <summary>
        /// 包头标志
        /// </summary>
        public UInt16 Head;

        /// <summary>
        /// 包数据区长度
        /// </summary>
        public UInt16 Length;

        /// <summary>
        /// 响应代码 
        /// 见0操作响应代码
        /// </summary>
        public UInt16 Response;
    };

    /// <summary>
    /// 命令/响应包：尾部
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FC_End
    {
        /// <summary>
        /// 校验（包头+包数据区的校验和）
        /// 包头+包数据区长度：
        /// 从包头包数据区指定数据包括包头和数据区，
        /// 即：命令包：FC_REQUEST_HEADER大小+RequestLength，响应包：FC_RESPONSE_HEADER大小+ResponseLength
        /// 校验：包头和数据区加和后取补码(附录2)
        /// </summary>
        public Byte CheckSum;

        /// <summary>
        /// 包尾标志
        /// </summary>
        public UInt16 End;
    }
    #endregion
}
